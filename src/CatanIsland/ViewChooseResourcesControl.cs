using System;
using System.Collections.Generic;

namespace CatanIsland
{
    /// <summary>
    /// Picks chooseMax resources, one click of Res_1..5 each: chooseType 1 the cards to discard
    /// (from the player's own), 2 the type to take from everyone (monopoly), 3 the two to get
    /// (year of plenty). Btn_Sure hands them to the callback once all are picked.
    /// </summary>
    public class ViewChooseResourcesControl : CatanViewControl
    {
        public Action<int, List<int>> sureBtnClickCallback;
        public GameControl gameControl;
        public int chooseType;
        public int chooseMax;

        List<int> chosen = new List<int>();

        public void PrepareView()
        {
            Clear();
            chosen = new List<int>();
            string[] titles = { "", "discard " + chooseMax, "take every card of 1 type", "get " + chooseMax };
            UnityEngine.UI.Text choice = AddLine("Choice", titles[chooseType] + ":");
            CatanPlayerControl playerControl = gameControl.playerControls[gameControl.meSeat];
            int[] held = { 0, playerControl.wood, playerControl.brick, playerControl.sheep, playerControl.rice, playerControl.stone };
            for (int type = 1; type <= 5; type++)
            {
                int resourceType = type;
                AddButton("Res_" + type, ResourceNames[type], () =>
                {
                    if (chosen.Count >= chooseMax || chooseType == 1 && chosen.FindAll(t => t == resourceType).Count >= held[resourceType])
                    {
                        return;
                    }
                    chosen.Add(resourceType);
                    choice.text += " " + ResourceNames[resourceType];
                });
            }
            AddButton("Btn_Sure", "ok", () =>
            {
                if (chosen.Count < chooseMax)
                {
                    return;
                }
                CloseView();
                sureBtnClickCallback(chooseType, chosen);
            });
        }
    }
}
