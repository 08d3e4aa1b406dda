using System.Collections.Generic;

namespace Santorini
{
    /// <summary>
    /// The end of an online game: how long it took (seconds), its rounds, and each player's result.
    /// </summary>
    public class GameOverData
    {
        public int gamecosttime;
        public int countor;
        public List<GameResultPlayerBean> playerlist;
    }
}
