using System;
using System.Collections.Generic;

namespace CatanIsland
{
    /// <summary>
    /// One hex of the map: its resource (0 = desert) and its dice number (0 = none).
    /// </summary>
    [Serializable]
    public class PiceBean
    {
        public int hexagonIndex;
        public int hexagonResource;
        public int diceResourceNum;
    }

    /// <summary>
    /// The map: the hexes by index.
    /// </summary>
    [Serializable]
    public class MapBean
    {
        public List<PiceBean> resourceAndIndex;
    }
}
