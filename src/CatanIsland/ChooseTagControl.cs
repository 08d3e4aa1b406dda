using UnityEngine;

namespace CatanIsland
{
    /// <summary>
    /// The highlight over a hex, spot or road that can be clicked now: shown while its object is
    /// active (PiceCoontrol, BuildControl and RoadControl turn it on and off).
    /// </summary>
    public class ChooseTagControl : MonoBehaviour
    {
    }
}
