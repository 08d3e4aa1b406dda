using System.Collections.Generic;

/// <summary>
/// One player as the server sends him: gold, score, military, wonders, science symbols, progress
/// tokens (4xx) and era cards by colour group (1 brown, 2 grey, 3 blue, 4 green, 5 yellow, 6 red,
/// 7 guild).
/// </summary>
public class Duel_PlayerInfo
{
    public int playerId;
    public string nickname;
    public string avatarurl;
    public int forcePoint;
    public int rGold;
    public int score;
    public Dictionary<int, Duel_WonderCardBean> wonders = new Dictionary<int, Duel_WonderCardBean>();
    public Dictionary<int, int> ownScience = new Dictionary<int, int>();
    public List<int> ownDevelop = new List<int>();
    public Dictionary<int, List<int>> earCards = new Dictionary<int, List<int>>();
    /// <summary>
    /// The military tokens still on the player's side: [1] the 2-coin token, [2] the 5-coin token,
    /// 0 once taken.
    /// </summary>
    public int[] militaryGoldPunishment = new int[3];

    public bool HasDevelopCard(int developId)
    {
        return ownDevelop != null && ownDevelop.Contains(developId);
    }
}
