using System;
using System.Collections.Generic;
using UnityEngine;

namespace CatanIsland
{
    /// <summary>
    /// A hex of the board: its resource, its dice number and the spots at its corners. Its only
    /// child is the resource model ShowMap puts there.
    /// </summary>
    public class PiceCoontrol : MonoBehaviour
    {
        // Linked by GameControl.InitGame, not by the scene.
        [NonSerialized]
        public ChooseTagControl HightlightTagControl;
        [NonSerialized]
        public List<BuildControl> buildControls = new List<BuildControl>();
        public int resourceType;
        public int num;
        public Action<PiceCoontrol> clickBuildCallback;

        public void ClickPice()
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

        public void ResetPiceControl()
        {
            for (int i = 0, n = transform.childCount; i < n; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
            resourceType = 0;
            num = 0;
        }
    }
}
