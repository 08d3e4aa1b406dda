/*
 * Lists the local seat's playable development cards as buttons, remembers the clicked one in
 * cardIndex, and passes it to sureBtnClickCallback when the player confirms.
 */
using System;

namespace CatanIsland
{
    /// <summary>
    /// The player's development cards that can be played now (types 1..4, not bought this turn),
    /// as Card_&lt;index in hand&gt;; Btn_Sure plays the one picked.
    /// </summary>
    public class ViewUseCardControl : CatanViewControl
    {
        public static readonly string[] CardNames = { "", "road building", "knight", "year of plenty", "monopoly" };

        public Action<int> sureBtnClickCallback;
        public GameControl gameControl;

        int cardIndex;

        public void PrepareView()
        {
            Clear();
            // -1 means no card is picked yet. Btn_Sure ignores clicks until a card button sets it.
            cardIndex = -1;
            UnityEngine.UI.Text choice = AddLine("Choice", "pick a card");
            CatanPlayerControl playerControl = gameControl.playerControls[gameControl.meSeat];
            for (int i = 0; i < playerControl.cards.Count; i++)
            {
                CardBean card = playerControl.cards[i];
                if (card.cardType < 1 || card.cardType > 4 || !card.canUse)
                {
                    continue;
                }
                // The index is copied from i before any cards are skipped, so Card_i and the value
                // sent back both point into the full hand, not into the filtered list.
                int index = i;
                AddButton("Card_" + i, CardNames[card.cardType], () =>
                {
                    cardIndex = index;
                    choice.text = "play " + CardNames[card.cardType];
                });
            }
            AddButton("Btn_Sure", "play", () =>
            {
                if (cardIndex == -1)
                {
                    return;
                }
                CloseView();
                sureBtnClickCallback(cardIndex);
            });
            AddButton("Btn_Close", "close", CloseView);
        }
    }
}
