/*
 * Builds the bank-trade panel. Clear empties it, then it adds one Pay button for each type the
 * seat can pay, five Buy buttons, a trade button and a close button. The clicks only set payType
 * and buyType. Btn_Sure checks them and hands the trade to sureBtnClickCallback.
 */
using System;
using System.Collections.Generic;

namespace CatanIsland
{
    /// <summary>
    /// The bank: the player picks a resource he holds enough of at his rate (Pay_1..5) and the one
    /// he wants (Buy_1..5); Btn_Sure hands the wanted type and the paid cards to the callback.
    /// </summary>
    public class ViewBuyResourceControl : CatanViewControl
    {
        public Action<int, List<int>> sureBtnClickCallback;
        public GameControl gameControl;

        int payType;
        int buyType;

        public void PrepareView()
        {
            // Both choices go back to 0 on every PrepareView, so a reopened panel never keeps the
            // previous trade.
            Clear();
            payType = 0;
            buyType = 0;
            UnityEngine.UI.Text choice = AddLine("Choice", "pick what to pay and what to get");
            for (int type = 1; type <= 5; type++)
            {
                // The loop variable is copied so that each button's lambda keeps its own type, not
                // the value the loop ends with.
                int resourceType = type;
                // A result of -1 leaves out the Pay button, so a type the seat cannot pay at its
                // rate is never offered.
                int payNum = gameControl.JudgeBuyResourcePayNum(gameControl.meSeat, resourceType);
                if (payNum != -1)
                {
                    AddButton("Pay_" + type, "pay " + payNum + " " + ResourceNames[type], () =>
                    {
                        payType = resourceType;
                        choice.text = Describe();
                    });
                }
            }
            for (int type = 1; type <= 5; type++)
            {
                int resourceType = type;
                AddButton("Buy_" + type, "get 1 " + ResourceNames[type], () =>
                {
                    buyType = resourceType;
                    choice.text = Describe();
                });
            }
            AddButton("Btn_Sure", "trade", () =>
            {
                // Nothing happens until both sides are picked and they differ, so trading wood for
                // wood is ignored.
                if (payType == 0 || buyType == 0 || payType == buyType)
                {
                    return;
                }
                List<int> pay = new List<int>();
                // The amount is asked again when the player clicks, so the list holds as many
                // copies of payType as the rate at that moment. With a rate of 4 it is four
                // entries.
                for (int i = gameControl.JudgeBuyResourcePayNum(gameControl.meSeat, payType); i > 0; i--)
                {
                    pay.Add(payType);
                }
                CloseView();
                sureBtnClickCallback(buyType, pay);
            });
            AddButton("Btn_Close", "close", CloseView);
        }

        string Describe()
        {
            return "pay " + (payType == 0 ? "?" : ResourceNames[payType]) + ", get " + (buyType == 0 ? "?" : ResourceNames[buyType]);
        }
    }
}
