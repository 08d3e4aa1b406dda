using LitJson;
using System.Collections.Generic;

/// <summary>
/// The per-game senders NetSendMessage holds, with the requests called in the build. Each is sent in
/// the shape of NetSendMessage's Stones recover request: {"code":99,"body":"42"}.
/// The server's codes of these games are not in the code: 99 is taken from Stones and Santorini, 320
/// from the data-sync start of Cita_/Spice_MsgCode, and 98 (Carcassonne's observer-in) is the one
/// before the recover code.
/// </summary>
public class NetSendMsgGame
{
    readonly int recoverCode;

    public NetSendMsgGame(int recoverCode)
    {
        this.recoverCode = recoverCode;
    }

    public void Send_RequestRecover()
    {
        SendUserid(recoverCode);
    }

    protected void SendUserid(int code)
    {
        Dictionary<string, object> dicSendMsg = new Dictionary<string, object>();
        dicSendMsg.Add("code", code);
        dicSendMsg.Add("body", NetManager.Instance().userData.userid.ToString());//玩家ID;
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dicSendMsg));
    }
}

public class NetSendMsgCarcassonne : NetSendMsgGame
{
    public NetSendMsgCarcassonne() : base(99) { }

    public void Send_RequestObserverIn()
    {
        SendUserid(98);
    }
}

public class NetSendMsgManila : NetSendMsgGame { public NetSendMsgManila() : base(99) { } }
public class NetSendMsgMrJack : NetSendMsgGame { public NetSendMsgMrJack() : base(99) { } }
public class NetSendMsgDuel : NetSendMsgGame { public NetSendMsgDuel() : base(99) { } }
public class NetSendMsgArt : NetSendMsgGame { public NetSendMsgArt() : base(99) { } }
public class NetSendMsgCitadels : Cita_Game_SendMessage { }
public class NetSendMsgAvalon : NetSendMsgGame { public NetSendMsgAvalon() : base(99) { } }
public class NetSendMsgLoveLetter : NetSendMsgGame { public NetSendMsgLoveLetter() : base(99) { } }
/// <summary>
/// Uno's requests go under the codes of the server's replies that Uno_GameController receives (the server's own
/// numbers are not in the code); the body is a JSON object with the user id, as in NetManager.RequestLeaveRoom.
/// </summary>
public class NetSendMsgUno : NetSendMsgGame
{
    public NetSendMsgUno() : base(99) { }

    public void Send_ReqCast(int cardID)
    {
        JsonData jsdBody = new JsonData();
        jsdBody["userid"] = NetManager.Instance().userData.userid;
        jsdBody["cardID"] = cardID;
        SendBody(Uno_GameController.CODE_CAST, jsdBody);
    }

    public void Send_ReqChooseColor(int color, int cardID)
    {
        JsonData jsdBody = new JsonData();
        jsdBody["userid"] = NetManager.Instance().userData.userid;
        jsdBody["color"] = color;
        jsdBody["cardID"] = cardID;
        SendBody(Uno_GameController.CODE_CHOOSE_COLOR, jsdBody);
    }

    void SendBody(int code, JsonData jsdBody)
    {
        JsonData jsdData = new JsonData();
        jsdData["code"] = code;
        jsdData["body"] = JsonMapper.ToJson(jsdBody);
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(jsdData));
    }
}
public class NetSendMsgMillionsOfDollars : NetSendMsgGame { public NetSendMsgMillionsOfDollars() : base(99) { } }
public class NetSendMsgSpiceRoad : Spice_Game_SendMessage { }
