using UnityEngine;

namespace CatanIsland
{
    /// <summary>
    /// Lets the player pinch and pan the map while isOpen.
    /// </summary>
    public class MapScaler : MonoBehaviour
    {
        public bool isOpen;
    }
}
