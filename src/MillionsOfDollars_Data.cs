using System.Collections.Generic;
using MillionsOfDollars;

/// <summary>
/// The negotiation game as the server last told it: mode, round, the round's target, the players and the roles.
/// </summary>
public class MillionsOfDollars_Data
{
    static MillionsOfDollars_Data instance;

    public RunMode runMode;
    public int gameRound;
    public int playerCount;
    public int myIndex = -1;
    public int gameState;
    public RoundTargetData roundTargetData;
    public List<PlayerData> playerDataList = new List<PlayerData>();
    public List<int> randomRoles = new List<int>();
    public List<int> enableRoleList = new List<int>();

    public static MillionsOfDollars_Data Instance()
    {
        if (instance == null)
            instance = new MillionsOfDollars_Data();
        return instance;
    }
}

namespace MillionsOfDollars
{
    /// <summary>
    /// One seat: role 1 informant, 2-5 the others; playerState 2 quit, 3 insists.
    /// </summary>
    public class PlayerData
    {
        public int userid;
        public int seatNum;
        public int role;
        public int playerState;
        public int dollars;
        public int deltaDollars;
        public bool chooseRole;
        public bool isOut;
    }

    /// <summary>
    /// The round's target as the server sends it; no client code reads its fields.
    /// </summary>
    public class RoundTargetData
    {
    }
}

public enum processAudioType
{
    Start,
    StartNewRound,
    ChooseRole,
    StartSpeak,
    Deal,
    Threaten,
    EndSpeak,
    RobFail,
}

public enum bgAudioType
{
    Start,
    Win,
    Lose,
}

public enum clickAudioType
{
    Quit,
    Insisit,
}
