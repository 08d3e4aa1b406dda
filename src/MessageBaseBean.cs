using System.Collections.Generic;

/// <summary>
/// A room message: the code, its JSON body as a string, and whether the server sent it (a client's
/// own message comes back with fromserver false).
/// </summary>
public class MessageBaseBean
{
    public int code;
    public string body;
    public bool fromserver;
    public long timestamp;
}

/// <summary>
/// A gift: userid sent giftid to targetuserid.
/// </summary>
public class ReceiveGiftData
{
    public int userid;
    public int targetuserid;
    public int giftid;
}

/// <summary>
/// One member of the room; userData.roomMemberDataList holds them by seat.
/// </summary>
public class RoomMemberData
{
    public int userid;
    public string nickName;
    public string iconUrl;
    public List<string> skinUrlList;
    public int seatNum;
    public bool offLine;
    public bool speakStatus;
    public bool isvip;
}

/// <summary>
/// One player's line in the game-over dialog.
/// </summary>
public class PlayerGameResult
{
    public int userid;
    public int iswin;
    public int sortnum;
    public int score;
    public int addExp;
    public int addGold;
    public int addStanding;
    public string nickname;
    public string avatarUrl;
}
