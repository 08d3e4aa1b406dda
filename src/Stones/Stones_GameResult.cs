using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Stones
{
    /// <summary>
    /// The game-over panel: the players ranked by points, fewer cards first on a tie, shown as text lines.
    /// </summary>
    public class GameResult : MonoBehaviour
    {
        public int startSeat;
        public int playerNum;
        public bool isOnlineGame;
        public bool isOnline;

        /// <summary>
        /// A game without a server: ranks the seats' own beans.
        /// </summary>
        public void showGameResult(GameObject[] players)
        {
            ShowRanking(players.Take(playerNum).Select(p => p.GetComponent<Player>().bean).ToList());
        }

        /// <summary>
        /// An online game or replay: ranks the server's list.
        /// </summary>
        public void ShowGameOver(List<PlayerBean> playerList, GameObject[] players)
        {
            foreach (PlayerBean bean in playerList)
            {
                GameObject seat = players.FirstOrDefault(p => p.GetComponent<Player>().bean.userid == bean.userid);
                if (seat != null && bean.nickname == null)
                {
                    bean.nickname = seat.GetComponent<Player>().bean.nickname;
                }
            }
            ShowRanking(playerList);
        }

        private void ShowRanking(List<PlayerBean> beans)
        {
            List<PlayerBean> ranked = beans.OrderByDescending(b => b.score).ThenBy(CardCount).ToList();
            string text = "";
            for (int i = 0; i < ranked.Count; i++)
            {
                text += (i > 0 ? "\n" : "") + (i + 1) + ". " + ranked[i].nickname + " " + ranked[i].score + " pt";
            }
            Text shown = GetComponent<Text>();
            if (shown == null)
            {
                shown = gameObject.AddComponent<Text>();
            }
            shown.text = text;
            Debug.Log("game over:\n" + text);
        }

        private static int CardCount(PlayerBean bean)
        {
            return bean.whiteCards == null ? 0 : bean.whiteCards.Count + bean.blueCards.Count + bean.greenCards.Count + bean.redCards.Count + bean.brownCards.Count;
        }
    }
}
