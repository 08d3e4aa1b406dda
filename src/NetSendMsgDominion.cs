using System.Collections.Generic;
using LitJson;

/// <summary>
/// Dominion's requests, in the shape of NetSendMessage's room messages: {"code":N,"body":"{...}"}.
/// The server's codes are not in the code: 301-303 follow Gizmos' game codes, 99 is the recover of
/// the other games. A card played is DAPAI (a treasure) or ZHIXING (an action carried out, with its
/// choices), a card bought MAIPAI.
/// </summary>
public class NetSendMsgDominion : NetSendMsgGame
{
    public const int CODE_DAPAI = 301;
    public const int CODE_MAIPAI = 302;
    public const int CODE_ZHIXING = 303;

    public NetSendMsgDominion() : base(99) { }

    public void Send_DAPAI(int cardcode)
    {
        JsonData jd = new JsonData();
        jd["cardcode"] = cardcode;
        Send(CODE_DAPAI, jd);
    }

    public void Send_MAIPAI(int cardcode, int cardtype)
    {
        JsonData jd = new JsonData();
        jd["cardcode"] = cardcode;
        jd["cardtype"] = cardtype;
        Send(CODE_MAIPAI, jd);
    }

    public void Send_ZHIXING(JsonData jd)
    {
        Send(CODE_ZHIXING, jd);
    }

    /// <summary>
    /// The card carried out, with the cards chosen from the hand, those chosen from the revealed row,
    /// the cards gained, and the index of the chosen option (-1: none). A list left null is not sent.
    /// </summary>
    public void Send_ZHIXING(int cardcode, List<int> handcards, List<int> showcards, List<int> getcards, int index)
    {
        JsonData jd = new JsonData();
        jd["cardcode"] = cardcode;
        if (handcards != null)
            jd["handcards"] = JsonMapper.ToObject(JsonMapper.ToJson(handcards));
        if (showcards != null)
            jd["showcards"] = JsonMapper.ToObject(JsonMapper.ToJson(showcards));
        if (getcards != null)
            jd["getcards"] = JsonMapper.ToObject(JsonMapper.ToJson(getcards));
        if (index >= 0)
            jd["index"] = index;
        Send(CODE_ZHIXING, jd);
    }

    void Send(int code, JsonData body)
    {
        JsonData jsdData = new JsonData();
        jsdData["code"] = code;
        jsdData["body"] = body.ToJson();
        NetManager.Instance().SendMsgByRoom(jsdData.ToJson());
    }
}
