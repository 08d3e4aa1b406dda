/*
 * Holds one seat's game state (resources, pieces built, ports, cards, score) next to the widgets
 * of its panel, and forwards a click on the panel to clickCallback when one is set. CatanAIControl
 * reads these counts to choose moves, and ResetPlayerControl clears the game state for a new game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CatanIsland
{
    /// <summary>
    /// A seat's panel and the seat's state: resources, pieces on the board, ports, cards and score.
    /// </summary>
    public class CatanPlayerControl : MonoBehaviour
    {
        public int playerId;
        /// <summary>
        /// Same order as resource types 1..5, which CatanAIControl.Held relies on.
        /// </summary>
        public int wood, brick, sheep, rice, stone;
        /// <summary>
        /// Roads, settlements and cities built; CatanAIControl stops wanting more at 15, 5 and 4.
        /// </summary>
        public int RoadedNum, Builded1Num, Builded2Num;
        public int roadLength;
        public int riderNum;
        public int score;
        public List<int> reachPorts = new List<int>();
        [NonSerialized]
        public List<RoadControl> buildedRoadsList = new List<RoadControl>();
        public List<CardBean> cards = new List<CardBean>();
        public List<string> skinUrlList = new List<string>();
        public Action<CatanPlayerControl> clickCallback;

        public GameObject turnBg, timeView, vip, onlineFlag, speakIcon, riderFlag, roadFlag;
        public Image turnImage, headIconImage;
        public Transform flag, dice1, dice2, dices, skin;
        public Text scoreLabel, resourceLabel, roadCountLabel, riderCountLabel, nicknameLabel;

        public int ResourceCount
        {
            get { return wood + brick + sheep + rice + stone; }
        }

        /// <summary>
        /// The score on the board plus the hidden victory point cards (types above 4).
        /// </summary>
        public int allScore
        {
            // Example: score 7 with cards of types 2 and 6 gives 8.
            get { return score + cards.FindAll(card => card.cardType > 4).Count; }
        }

        public void ClickPlayer()
        {
            if (clickCallback != null)
            {
                clickCallback(this);
            }
        }

        public void ResetPlayerControl()
        {
            wood = brick = sheep = rice = stone = 0;
            RoadedNum = Builded1Num = Builded2Num = 0;
            roadLength = riderNum = score = 0;
            reachPorts.Clear();
            buildedRoadsList.Clear();
            // A new list, not Clear, so a reference taken earlier keeps the old cards; playerId,
            // skins and clickCallback survive the reset.
            cards = new List<CardBean>();
        }

        public void ChangeCardStatus(bool canUse)
        {
            // Sets every card alike, including one bought this turn.
            foreach (CardBean card in cards)
            {
                card.canUse = canUse;
            }
        }
    }
}
