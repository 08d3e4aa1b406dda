/*
 * Builds JSON messages and sends each one to the current room through the NetManager singleton.
 * Init first clears the per-game sender objects. It then reads the current gameid and registers
 * two callbacks with NetManager: one that requests game state after a reconnect, and one that
 * requests state for spectating. Some games use a dedicated NetSendMsg object that is created
 * lazily. Others use private methods in this class that wrap the user id in a code/body envelope.
 * The public Send methods at the end all follow one pattern: build a body, serialize it to a
 * string, place it under "body" beside a numeric "code", serialize the whole object again, and
 * send it.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NetSendMessage {
    /// <summary>
    /// Per-game sender objects. Each stays null until one of the two Init switches needs it for the
    /// current gameid, so after Init at most the one matching the current game is non-null.
    /// </summary>
    public NetSendMsgCarcassonne ccs;
    public NetSendMsgManila manila;
    public NetSendMsgMrJack mrJack;
    public NetSendMsgDominion dominion;
    public NetSendMsgDuel duel;
    public NetSendMsgArt art;
    public NetSendMsgCitadels cita;
    public NetSendMsgAvalon avalon;
    public NetSendMsgLoveLetter loveLetter;
    public NetSendMsgUno uno;
    public NetSendMsgMillionsOfDollars millionsOfDollars;
    public NetSendMsgSpiceRoad spiceRoad;

    /// <summary>
    /// ResetAllSend must run before the two switches, so that a sender left over from an earlier
    /// game is dropped rather than reused. Both switches read userData.gameid at call time, so
    /// gameid must already hold the current game before Init is called. The recovery switch runs
    /// first and creates the sender; the null checks in the watch switch then reuse that same
    /// instance.
    /// </summary>
    public void Init() {
        ResetAllSend();

        // 初始化 斷線重連時 要傳送回復遊戲資料的委派
        InitSendRequestRecoverData();
        InitSendRequestWatchData();
    }

    /// <summary>
    /// Dropping every reference here is what makes the following switches construct fresh sender
    /// objects instead of keeping ones from a previous Init.
    /// </summary>
    private void ResetAllSend() {
        ccs = null;
        manila = null;
        mrJack = null;
        dominion = null;
        duel = null;
        art = null;
        cita = null;
        avalon = null;
        loveLetter = null;
        uno = null;
        millionsOfDollars = null;
        spiceRoad = null;
    }
    private void InitSendRequestRecoverData() {
        // The cast maps the stored integer gameid onto GameType. A gameid that matches none of the
        // cases falls through, and this method registers no recovery request.
        switch ((GameType)NetManager.Instance().userData.gameid) {
            case GameType.Carcassonne:
                if (ccs == null)
                {
                    ccs = new NetSendMsgCarcassonne();
                }
                NetManager.Instance().InitRecoverRequest(ccs.Send_RequestRecover);
                break;
            case GameType.Manila:
                if (manila == null)
                {
                    manila = new NetSendMsgManila();
                }
                NetManager.Instance().InitRecoverRequest(manila.Send_RequestRecover);
                break;
            // Stones, Bricks, CatanIsland, BearsPark, Santorini and Gizmos have no sender object
            // here. Their recovery callbacks are private methods of this class.
            case GameType.Stones:   
                NetManager.Instance().InitRecoverRequest(Stones_Send_RequestRecover);
                break;
            case GameType.Bricks:
                NetManager.Instance().InitRecoverRequest(Bricks_Send_RequestRecover);
                break;
            case GameType.CatanIsland:
                NetManager.Instance().InitRecoverRequest(Catan_Send_RequestRecover);
                break;
            case GameType.BearsPark:
                NetManager.Instance().InitRecoverRequest(BearsPark_Send_RequestRecover);
                break;
            case GameType.MrJack:
                if (mrJack == null) {
                    mrJack = new NetSendMsgMrJack();
                }
                NetManager.Instance().InitRecoverRequest(mrJack.Send_RequestRecover);
                break;
            case GameType.Duel:
                if (duel == null) {
                    duel = new NetSendMsgDuel();
                }
                NetManager.Instance().InitRecoverRequest(duel.Send_RequestRecover);
                break;
            case GameType.Dominion:
                if (dominion == null)
                {
                    dominion = new NetSendMsgDominion();
                }
                NetManager.Instance().InitRecoverRequest(dominion.Send_RequestRecover);
                break;
            case GameType.Art:
                if (art == null)
                {
                    art = new NetSendMsgArt();
                }
                NetManager.Instance().InitRecoverRequest(art.Send_RequestRecover);
                break;
            case GameType.Citadels:
                if (cita == null)
                {
                    cita = new NetSendMsgCitadels();
                }
                NetManager.Instance().InitRecoverRequest(cita.Send_RequestRecover);
                break;
            case GameType.Avalon:
                if (avalon == null) {
                    avalon = new NetSendMsgAvalon();
                }
                NetManager.Instance().InitRecoverRequest(avalon.Send_RequestRecover);
                break;
            case GameType.LoveLetter:
                if (loveLetter == null) {
                    loveLetter = new NetSendMsgLoveLetter();
                }
                NetManager.Instance().InitRecoverRequest(loveLetter.Send_RequestRecover);
                break;
            case GameType.Santorini:
                NetManager.Instance().InitRecoverRequest(Santorini_Send_RequestRecover);
                break;
            case GameType.Uno:
                if (uno == null)
                {
                    uno = new NetSendMsgUno();
                }
                NetManager.Instance().InitRecoverRequest(uno.Send_RequestRecover);
                break;
            case GameType.MillionsOfDollars:
                if (millionsOfDollars == null)
                {
                    millionsOfDollars = new NetSendMsgMillionsOfDollars();
                }
                NetManager.Instance().InitRecoverRequest(millionsOfDollars.Send_RequestRecover);
                break;
            case GameType.Gizmos:
                NetManager.Instance().InitRecoverRequest(Gizmos_Send_RequestRecover);
                break;
            case GameType.SpiceRoad:
                if (spiceRoad == null)
                {
                    spiceRoad = new NetSendMsgSpiceRoad();
                }
                NetManager.Instance().InitRecoverRequest(spiceRoad.Send_RequestRecover);
                break;
        }
    }

    private void InitSendRequestWatchData() {
        // Mirrors the recovery switch, with two differences. Carcassonne registers
        // Send_RequestObserverIn instead of its recovery method, and MrJack registers nothing.
        // Every other listed game registers the same method it uses for recovery.
        switch ((GameType)NetManager.Instance().userData.gameid) {
            case GameType.Carcassonne:
                if (ccs == null)
                {
                    ccs = new NetSendMsgCarcassonne();
                }
                NetManager.Instance().InitWatchRequest(ccs.Send_RequestObserverIn);
                break;
            case GameType.Manila:
                if (manila == null)
                {
                    manila = new NetSendMsgManila();
                }
                NetManager.Instance().InitWatchRequest(manila.Send_RequestRecover);
                break;
            case GameType.Stones:
                NetManager.Instance().InitWatchRequest(Stones_Send_RequestRecover);
                break;
            // Because this case makes no InitWatchRequest call, the mrJack sender is created only
            // by the recovery switch.
            case GameType.MrJack:   //傑克隊長 觀戰無資料
                break;
            case GameType.Bricks:
                NetManager.Instance().InitWatchRequest(Bricks_Send_RequestRecover);
                break;
            case GameType.CatanIsland:
                NetManager.Instance().InitWatchRequest(Catan_Send_RequestRecover);
                break;
            case GameType.BearsPark:
                NetManager.Instance().InitWatchRequest(BearsPark_Send_RequestRecover);
                break;
            case GameType.Duel:
                if (duel == null)
                {
                    duel = new NetSendMsgDuel();
                }
                NetManager.Instance().InitWatchRequest(duel.Send_RequestRecover);
                break;
            case GameType.Dominion:
                if (dominion == null)
                {
                    dominion = new NetSendMsgDominion();
                }
                NetManager.Instance().InitWatchRequest(dominion.Send_RequestRecover);
                break;
            case GameType.Art:
                if (art == null)
                {
                    art = new NetSendMsgArt();
                }
                NetManager.Instance().InitWatchRequest(art.Send_RequestRecover);
                break;
            case GameType.Citadels:
                if (cita == null)
                {
                    cita = new NetSendMsgCitadels();
                }
                NetManager.Instance().InitWatchRequest(cita.Send_RequestRecover);
                break;
            case GameType.Avalon:
                if (avalon == null) {
                    avalon = new NetSendMsgAvalon();
                }
                NetManager.Instance().InitWatchRequest(avalon.Send_RequestRecover);
                break;
            case GameType.Santorini:
                NetManager.Instance().InitWatchRequest(Santorini_Send_RequestRecover);
                break;
            case GameType.LoveLetter:
                if (loveLetter == null) {
                    loveLetter = new NetSendMsgLoveLetter();
                }
                NetManager.Instance().InitWatchRequest(loveLetter.Send_RequestRecover);
                break;
            case GameType.Uno:
                if (uno == null)
                {
                    uno = new NetSendMsgUno();
                }
                NetManager.Instance().InitWatchRequest(uno.Send_RequestRecover);
                break;
            case GameType.MillionsOfDollars:
                if (millionsOfDollars == null)
                {
                    millionsOfDollars = new NetSendMsgMillionsOfDollars();
                }
                NetManager.Instance().InitWatchRequest(millionsOfDollars.Send_RequestRecover);
                break;
            case GameType.Gizmos:
                NetManager.Instance().InitWatchRequest(Gizmos_Send_RequestRecover);
                break;
            case GameType.SpiceRoad:
                if (spiceRoad == null)
                {
                    spiceRoad = new NetSendMsgSpiceRoad();
                }
                NetManager.Instance().InitWatchRequest(spiceRoad.Send_RequestRecover);
                break;
        }
    }

    /// <summary>
    /// The body is the user id as a plain string. For example, userid 1234 produces
    /// {"code":99,"body":"1234"}. Santorini sends an identical message with the same code.
    /// </summary>
    private void Stones_Send_RequestRecover()
    {
        Dictionary<string, object> dicSendMsg = new Dictionary<string, object>();
        dicSendMsg.Add("code", 99);
        dicSendMsg.Add("body", NetManager.Instance().userData.userid.ToString());//玩家ID;
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dicSendMsg));
    }
    /// <summary>
    /// Unlike Stones, the body is itself a serialized JSON object, so the id is encoded twice. For
    /// example, userid 1234 produces {"code":207,"body":"{\"playerId\":1234}"}. Catan uses the same
    /// shape with code 309.
    /// </summary>
    private void Bricks_Send_RequestRecover()
    {
        Dictionary<string, object> dicSendMsg = new Dictionary<string, object>();
        dicSendMsg.Add("code", 207);
        Dictionary<string, int> PlayerId = new Dictionary<string, int>();
        PlayerId.Add("playerId", NetManager.Instance().userData.userid);
        dicSendMsg.Add("body", JsonMapper.ToJson(PlayerId));
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dicSendMsg));
    }
    private void Catan_Send_RequestRecover()
    {
        Dictionary<string, object> dicSendMsg = new Dictionary<string, object>();
        dicSendMsg.Add("code", 309);
        Dictionary<string, int> PlayerId = new Dictionary<string, int>();
        PlayerId.Add("playerId", NetManager.Instance().userData.userid);
        dicSendMsg.Add("body", JsonMapper.ToJson(PlayerId));
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dicSendMsg));
    }
    /// <summary>
    /// Same envelope shape as Stones, but with code 302.
    /// </summary>
    private void BearsPark_Send_RequestRecover()
    {
        Dictionary<string, object> dicSendMsg = new Dictionary<string, object>();
        dicSendMsg.Add("code", 302);
        // 發信息時 不用帶 房名
        dicSendMsg.Add("body", NetManager.Instance().userData.userid.ToString());//玩家ID;
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dicSendMsg));
    }
    /// <summary>
    /// Sends exactly the same message as BearsPark, code 302 with the bare id string. Only the
    /// registration in the switches distinguishes the two games.
    /// </summary>
    private void Gizmos_Send_RequestRecover()
    {
        Dictionary<string, object> dicSendMsg = new Dictionary<string, object>();
        dicSendMsg.Add("code", 302);
                                         // 發信息時 不用帶 房名
        dicSendMsg.Add("body", NetManager.Instance().userData.userid.ToString());//玩家ID;
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dicSendMsg));
    }
    /// <summary>
    /// Byte-for-byte the same message as the Stones request: code 99 and the user id as a string.
    /// </summary>
    private void Santorini_Send_RequestRecover()
    {
        Dictionary<string, object> dicSendMsg = new Dictionary<string, object>();
        dicSendMsg.Add("code", 99);
        dicSendMsg.Add("body", NetManager.Instance().userData.userid.ToString());//玩家ID;
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dicSendMsg));
    }


    //===========================================================================================

    public void Send_AlreadyInGame() {
        // Tells the room server this user is already in a game, using code 110. The body is
        // serialized to a string before it is placed under "body", so the receiver must parse the
        // body a second time.
        JsonData jsdRoom = new JsonData();
        // Every public message below sends "action" as an empty string.
        jsdRoom["action"] = "";
        jsdRoom["userid"] = NetManager.Instance().userData.userid;

        JsonData jsdData = new JsonData();
        jsdData["code"] = 110;
        jsdData["body"] = JsonMapper.ToJson(jsdRoom);

        string strSend = JsonMapper.ToJson(jsdData);
        NetManager.Instance().SendMsgByRoom(strSend);
    }

    /// <summary>
    /// Code 112 asks about the room's status. The body key here is "playerid" rather than the
    /// "userid" used by the other public messages.
    /// </summary>
    public void Send_CheckRoomStatus() {
        JsonData jsdBody = new JsonData();
        jsdBody["action"] = "";
        jsdBody["playerid"] = NetManager.Instance().userData.userid;

        JsonData jsdMainObj = new JsonData();
        jsdMainObj["code"] = 112;
        jsdMainObj["body"] = JsonMapper.ToJson(jsdBody);

        string strSend = JsonMapper.ToJson(jsdMainObj);
        NetManager.Instance().SendMsgByRoom(strSend);
    }

    /// <summary>
    /// Code 120 carries chat. The body identifies the sender by nickname rather than by user id,
    /// and strChat is placed into the body unchanged.
    /// </summary>
    public void Send_ChatMsg(string strChat) {
        JsonData jsdRoom = new JsonData();
        jsdRoom["action"] = "";
        jsdRoom["username"] = NetManager.Instance().userData.nickname;
        jsdRoom["content"] = strChat;

        JsonData jsdData = new JsonData();
        jsdData["code"] = 120;
        jsdData["body"] = JsonMapper.ToJson(jsdRoom);

        string strSend = JsonMapper.ToJson(jsdData);
        NetManager.Instance().SendMsgByRoom(strSend);
    }

    /// <summary>
    /// Code 117 reports a new voice member id for this user. The body carries both the
    /// caller-supplied memberid and the current userid.
    /// </summary>
    public void Send_VoiceMemberIDChange(int memberid) {
        JsonData jsdRoom = new JsonData();
        jsdRoom["action"] = "";
        jsdRoom["userid"] = NetManager.Instance().userData.userid;
        jsdRoom["memberid"] = memberid;

        JsonData jsdData = new JsonData();
        jsdData["code"] = 117;
        jsdData["body"] = JsonMapper.ToJson(jsdRoom);

        string strSend = JsonMapper.ToJson(jsdData);
        NetManager.Instance().SendMsgByRoom(strSend);
    }

    /// <summary>
    /// Code 119 sends only the user id, in the same double-serialized envelope as the other public
    /// messages.
    /// </summary>
    public void Send_CompetitionScore() {
        JsonData jsdRoom = new JsonData();
        jsdRoom["action"] = "";
        jsdRoom["userid"] = NetManager.Instance().userData.userid;

        JsonData jsdData = new JsonData();
        jsdData["code"] = 119;
        jsdData["body"] = JsonMapper.ToJson(jsdRoom);

        string strSend = JsonMapper.ToJson(jsdData);
        NetManager.Instance().SendMsgByRoom(strSend);
    }
}
