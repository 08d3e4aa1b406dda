using System.Collections.Generic;

/// <summary>
/// A player as the Alvara framework knows him: the hall's user data plus seat and robot flag.
/// </summary>
public class AlvaraBasePlayerBean
{
    public int playerId;
    public int seatNum;
    public bool isrobot;
    public bool offLine;
    public bool isVip;
    public string iconUrl;
    public string nickname;
    public List<string> skinUrlList;
    public int noActionCount;
}

/// <summary>
/// The room message wrapper: code, JSON body, and whether it came from the server (or the local master).
/// </summary>
public class AlvaraBaseMessageBean
{
    public int code;
    public string body;
    public bool fromserver;
}

/// <summary>
/// The common head of a reconnect snapshot (code 100).
/// </summary>
public class AlvaraBaseRecoverBean
{
    public int playerId;
    public int leftTime;
    public int currentSeatNum;
    public int currentActionState;
}

/// <summary>
/// The common head of a game-over body (code 125).
/// </summary>
public class AlvaraBaseGameOverBean
{
    public int useTime;
    public int useStep;
}

/// <summary>
/// What the server ranks a player by: score, then score1, then score2.
/// </summary>
public class AlvaraJaveOrderPlayerBean
{
    public int playerId;
    public int score;
    public int score1;
    public int score2;
}

/// <summary>
/// The server's ranking and rewards for one player at the end of a formal match.
/// </summary>
public class AlvaraJavaGameOverPlayerBean
{
    public int userid;
    public int sortnum;
    public int exp;
    public int gold;
    public int standings;
    public bool isescape;
}

public enum PlayerActionState
{
    Wait = 0,
    TimeOut = 2,
}
