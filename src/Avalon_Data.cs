using System.Collections.Generic;

/// <summary>
/// The hidden-role game as the server last told it: mode, seats, roles, the leader, the phase and the mission history.
/// </summary>
public class Avalon_Data
{
    static Avalon_Data instance;

    public RunMode runMode;
    public int myIndex = -1;
    public int myRole;
    public int playerCount;
    public int makerId;
    public int state;
    public int round;
    public List<int> playerroles = new List<int>();
    public List<Avalon.ActionResult> actionresults = new List<Avalon.ActionResult>();

    public static Avalon_Data Instance()
    {
        if (instance == null)
            instance = new Avalon_Data();
        return instance;
    }
}

namespace Avalon
{
    /// <summary>
    /// One mission round: issucess 0 not played, 1 success, else failed; the leader's seat, the team's seats and its votes.
    /// </summary>
    public class ActionResult
    {
        public int round;
        public int issucess;
        public int makerIndex;
        public int agreeCount;
        public int disagreeCount;
        public List<int> membersIndex = new List<int>();
    }
}

/// <summary>
/// The server's commands. Their numbers are not in the code: they follow the receiver's order from 1600, and
/// GAME_OVER is the shared 125 that MillionsOfDollars, Citadels and Spice Road use.
/// </summary>
public enum NetCmd
{
    FLUSH_PLAYER = 1600,
    START,
    STARTSPEAK,
    STARTTEAMMAKE,
    STARTTEAMVOTE,
    TEAMVOTERESULT,
    STARTACTIONVOTE,
    ACTIONRESULT,
    STARTNEXTACTION,
    KILLMEILIN,
    GAMEINFO,
    GETGAMEINFO,
    GAMEMSG,
    TIMENUM,
    GAME_OVER = 125,
}

/// <summary>
/// The voice prompts of the game's phases.
/// </summary>
public enum audioType
{
    Confirm,
    TeamMake,
    TeamVote,
    TeamSuccess,
    TeamFail,
    MissionVote,
    MissionSuccess,
    MissionFail,
    AssassinStart,
    AssassionFail,
    AssassionSuccess,
}
