using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Santorini
{
    /// <summary>
    /// A floor built on a desk: a click on it is a click on its desk, handed to clickCallback.
    /// </summary>
    public class BuildingControl : MonoBehaviour, IPointerClickHandler
    {
        // Set by the code that builds the floor, not by the prefab.
        [NonSerialized]
        public DeskControl deskControl;
        public Action<DeskControl> clickCallback;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickCallback != null)
                clickCallback(deskControl);
        }
    }
}
