using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The hall's network manager: the user and room, the room messages sent through the game server's
/// room relay, and each room message received handed on to the current game's receiver.
/// </summary>
public class NetManager
{
    // Room-level codes from the server. The server's numbers are not in the code: 100 is the data
    // sync of Cita_/Spice_MsgCode, 112 the answer to Send_CheckRoomStatus (the members by seat), 118
    // the free one among the room codes 117-120, 111 the free one beside 110.
    public const int CODE_DATA_SYNC = 100;
    public const int CODE_ROOM_MEMBERS = 112;
    public const int CODE_GIFT = 118;
    public const int CODE_LEAVE_ROOM = 111;

    static NetManager instance;

    public UserData userData = new UserData();
    public SystemConfigData systemConfigData = new SystemConfigData();
    public NetSendMessage netSendMsg = new NetSendMessage();

    Action recoverRequest;
    Action watchRequest;
    NetRecvMsgBase netRecvMsg;
    int netRecvMsgGameid;

    public static NetManager Instance()
    {
        if (instance == null)
            instance = new NetManager();
        return instance;
    }

    public void SendMsgByRoom(string json)
    {
        GameServerRelay.Send(json);
    }

    public void InitRecoverRequest(Action request)
    {
        recoverRequest = request;
    }

    public void InitWatchRequest(Action request)
    {
        watchRequest = request;
    }

    public void RecoverGame()
    {
        recoverRequest?.Invoke();
    }

    /// <summary>
    /// A spectator entering the room asks for the game's state.
    /// </summary>
    public void WatchGame()
    {
        watchRequest?.Invoke();
    }

    /// <summary>
    /// The server answers with a CODE_DATA_SYNC room message; sent in the shape of the Stones recover
    /// request, {"code":100,"body":"42"}.
    /// </summary>
    public void RequestDataSyn()
    {
        SendMsgByRoom(JsonMapper.ToJson(new Dictionary<string, object> { { "code", CODE_DATA_SYNC }, { "body", userData.userid.ToString() } }));
    }

    /// <summary>
    /// Sent in the shape of NetSendMessage's room messages: {"code":111,"body":"{\"action\":\"\",\"userid\":42}"}.
    /// </summary>
    public void RequestLeaveRoom()
    {
        JsonData jsdRoom = new JsonData();
        jsdRoom["action"] = "";
        jsdRoom["userid"] = userData.userid;
        JsonData jsdData = new JsonData();
        jsdData["code"] = CODE_LEAVE_ROOM;
        jsdData["body"] = JsonMapper.ToJson(jsdRoom);
        SendMsgByRoom(JsonMapper.ToJson(jsdData));
    }

    /// <summary>
    /// A room message {code, body, fromserver[, timestamp]} from the server, handed to the current
    /// game's receiver. A members message has the list by seat as its body, a gift a ReceiveGiftData.
    /// </summary>
    public void ReceiveRoomMessage(string raw)
    {
        MessageBaseBean msg = JsonMapper.ToObject<MessageBaseBean>(raw);
        if (netRecvMsg == null || netRecvMsgGameid != userData.gameid)
        {
            netRecvMsgGameid = userData.gameid;
            switch ((GameType)userData.gameid)
            {
                case GameType.Bricks:
                    netRecvMsg = new NetRecvMsgBricks();
                    break;
                case GameType.Avalon:
                    netRecvMsg = new NetRecvMsgAvalon();
                    break;
                case GameType.MillionsOfDollars:
                    netRecvMsg = new NetRecvMsgMillionsOfDollars();
                    break;
                case GameType.Duel:
                    netRecvMsg = new NetRecvMsgDuel();
                    break;
                case GameType.BearsPark:
                    netRecvMsg = new NetRecvMsgBearsPark();
                    break;
                case GameType.Santorini:
                    netRecvMsg = new NetRecvMsgSantorini();
                    break;
                case GameType.Citadels:
                    netRecvMsg = new NetRecvMsgCitadels();
                    break;
                case GameType.SpiceRoad:
                    netRecvMsg = new NetRecvMsgSpiceRoad();
                    break;
                case GameType.Dominion:
                    netRecvMsg = new NetRecvMsgDominion();
                    break;
                case GameType.CatanIsland:
                    netRecvMsg = new NetRecvMsgCatanIsland();
                    break;
                case GameType.Stones:
                    netRecvMsg = new NetRecvMsgStones();
                    break;
                default:
                    netRecvMsg = new NetRecvMsgBase();
                    break;
            }
        }
        switch (msg.code)
        {
            case CODE_DATA_SYNC:
                netRecvMsg.DataSync(raw, msg, JsonMapper.ToObject(raw));
                break;
            case CODE_ROOM_MEMBERS:
                userData.roomMemberDataList = JsonMapper.ToObject<List<RoomMemberData>>(msg.body);
                netRecvMsg.RefreshMembersInRoom();
                break;
            case CODE_GIFT:
                netRecvMsg.ReceiveGift(JsonMapper.ToObject<ReceiveGiftData>(msg.body));
                break;
            default:
                netRecvMsg.RecvMessageInGame(raw, msg);
                break;
        }
    }
}

/// <summary>
/// The logged-in user, the game he is in and its room.
/// </summary>
public class UserData
{
    public int userid;
    public string nickname;
    public string iconurl;
    public bool isvip;
    public int gameid;
    public bool musicSwitcher = true;
    public List<string> wearedUrlList = new List<string>();
    public List<RoomMemberData> roomMemberDataList = new List<RoomMemberData>();
    public RoomData curRoomData = new RoomData();

    /// <summary>
    /// The member's seat, or -1 when he is not in the room.
    /// </summary>
    public int GetIndexOfRoomMemberDataByUserID(int userid)
    {
        return roomMemberDataList.FindIndex(m => m.userid == userid);
    }

    /// <summary>
    /// The user's own entry in the room, or null when he only watches.
    /// </summary>
    public RoomMemberData GetCurRoomMemberData()
    {
        return roomMemberDataList.Find(m => m.userid == userid);
    }
}

public class RoomData
{
    public string title;
    public int maxNum;
    public int timeOut;
}

public class SystemConfigData
{
    public bool isOpenGame;
}
