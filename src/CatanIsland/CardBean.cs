using System;

namespace CatanIsland
{
    /// <summary>
    /// A development card in a hand: 1 road building, 2 knight, 3 year of plenty, 4 monopoly,
    /// 5..9 a victory point. canUse is false in the turn it was bought.
    /// </summary>
    [Serializable]
    public class CardBean
    {
        public int cardType;
        public bool canUse;
    }
}
