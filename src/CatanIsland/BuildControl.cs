using System;
using System.Collections.Generic;
using UnityEngine;

namespace CatanIsland
{
    /// <summary>
    /// A building spot: its neighbour spots, hexes and roads, the building on it (level 1
    /// settlement, 2 city, of playerSeat; -1 empty) and what a click on it does (clickType 1 build,
    /// 2 upgrade, 3 rob). Its only child is the building model.
    /// </summary>
    public class BuildControl : MonoBehaviour
    {
        // Linked by GameControl.InitGame, not by the scene.
        [NonSerialized]
        public ChooseTagControl HightlightTagControl;
        [NonSerialized]
        public List<BuildControl> buildControls = new List<BuildControl>();
        [NonSerialized]
        public List<PiceCoontrol> piceCoontrols = new List<PiceCoontrol>();
        [NonSerialized]
        public List<RoadControl> roadControls = new List<RoadControl>();
        public int level;
        public int playerSeat = -1;
        public int clickType;
        public Action<BuildControl> clickBuildCallback;

        public void ClickBuild()
        {
            if (clickBuildCallback != null)
            {
                clickBuildCallback(this);
            }
        }

        public void ShowTag(bool show)
        {
            HightlightTagControl.gameObject.SetActive(show);
        }

        public void ResetBuildControl()
        {
            for (int i = 0, n = transform.childCount; i < n; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
            level = 0;
            playerSeat = -1;
            clickType = 0;
        }
    }
}
