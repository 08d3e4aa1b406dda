using System;
using System.Collections.Generic;

namespace CatanIsland
{
    /// <summary>
    /// The end of an online game: the winner, who surrendered (0 = nobody) and the ranking.
    /// </summary>
    [Serializable]
    public class GameOverBean
    {
        public int winnerId;
        public int surrenderPlayerId;
        public List<GameOverPlayerBean> playerlist;
    }

    [Serializable]
    public class GameOverPlayerBean
    {
        public int playerId;
        public int score;
        public int addExp;
        public int addGold;
        public int addStanding;
    }

    /// <summary>
    /// The answer to a surrender asked too early: how many seconds are left before it is allowed.
    /// </summary>
    [Serializable]
    public class SurrenderBean
    {
        public int playerId;
        public int leftTime;
    }
}
