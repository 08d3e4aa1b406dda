using System;
using System.Collections.Generic;
using UnityEngine;

namespace CatanIsland
{
    /// <summary>
    /// A road place: the spots at its two ends, the roads that meet it there, its angle on the
    /// board and whose road is on it (-1 none). Its only child is the road model.
    /// </summary>
    public class RoadControl : MonoBehaviour
    {
        // Linked by GameControl.InitGame, not by the scene.
        [NonSerialized]
        public ChooseTagControl HightlightTagControl;
        [NonSerialized]
        public BuildControl leftBuildControl;
        [NonSerialized]
        public BuildControl rightBuildControl;
        [NonSerialized]
        public List<RoadControl> leftRoadControls = new List<RoadControl>();
        [NonSerialized]
        public List<RoadControl> rightRoadControls = new List<RoadControl>();
        public float rotateAngle;
        public int playerSeat = -1;
        public Action<RoadControl> clickRoadCallback;

        public void ClickRoad()
        {
            if (clickRoadCallback != null)
            {
                clickRoadCallback(this);
            }
        }

        public void ShowTag(bool show)
        {
            HightlightTagControl.gameObject.SetActive(show);
        }

        public void ResetRoadControl()
        {
            for (int i = 0, n = transform.childCount; i < n; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
            playerSeat = -1;
        }
    }
}
