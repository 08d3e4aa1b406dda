using System.Collections.Generic;

/// <summary>
/// The server's game-over message: the winner, how he won, and each player's rewards.
/// </summary>
public class Duel_GameOverData
{
    /// <summary>
    /// In the order of the panel's spriteWinType.
    /// </summary>
    public enum Duel_WinType
    {
        Military,
        Score,
        Surrender,
        Draw,
        Surrendered,
    }

    public class Duel_GameOverPlayerInfo
    {
        public int playerId;
        public int addExp;
        public int addGold;
        public int addStanding;
    }

    public int winner;
    public Duel_WinType winType;
    public List<Duel_GameOverPlayerInfo> playerlist = new List<Duel_GameOverPlayerInfo>();
}
