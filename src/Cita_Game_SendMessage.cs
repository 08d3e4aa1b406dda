/*
 * Builds the Citadels player's moves and sends them to the room. Each public Send method starts a
 * body from NewBody, adds its own fields and hands it to Send with its message code. Send turns
 * the body into text, puts it next to the code and passes the whole JSON string to
 * NetManager.SendMsgByRoom. Instance returns the sender kept on NetManager's netSendMsg and
 * creates it there on first use.
 */
using LitJson;

/// <summary>
/// Citadels' sender: each message is {"code":Cita_MsgCode,"body":"{...}"} through the room, the
/// body holding the fields Cita_BodyData names. It is also the hall's sender of the recover
/// request (NetSendMsgCitadels, which NetSendMessage holds), so both are the one object.
/// </summary>
public class Cita_Game_SendMessage : NetSendMsgGame
{
	public Cita_Game_SendMessage() : base(Cita_MsgCode.CODE_DATA_SYNC_START)
	{
	}

	public static Cita_Game_SendMessage Instance()
	{
		NetSendMessage netSendMsg = NetManager.Instance().netSendMsg;
		if (netSendMsg.cita == null)
		{
			netSendMsg.cita = new NetSendMsgCitadels();
		}
		return netSendMsg.cita;
	}

	public void SendSelectHeroRoleComplete(int heroid)
	{
		JsonData body = NewBody();
		body[Cita_BodyData.heroid] = heroid;
		Send(Cita_MsgCode.CODE_SELECT_HERO_ROLE_COMPLETE, body);
	}

	public void SendPlayerActionPickCoin()
	{
		Send(Cita_MsgCode.CODE_PLAYER_ACTION_PICK_COIN, NewBody());
	}

	public void SendPlayerActionPickCardAskfor()
	{
		Send(Cita_MsgCode.CODE_PLAYER_ACTION_PICK_CARD_ASKFOR, NewBody());
	}

	public void SendPlayerActionPickCardComplete(int cardid)
	{
		JsonData body = NewBody();
		body[Cita_BodyData.cardid] = cardid;
		Send(Cita_MsgCode.CODE_PLAYER_ACTION_PICK_CARD_COMPLETE, body);
	}

	public void SendPlayerActionBuildCard(int cardid)
	{
		JsonData body = NewBody();
		body[Cita_BodyData.cardid] = cardid;
		Send(Cita_MsgCode.CODE_PLAYER_ACTION_BUILD_CARD, body);
	}

	public void SendPlayerActionComplete(int heroid)
	{
		JsonData body = NewBody();
		body[Cita_BodyData.heroid] = heroid;
		Send(Cita_MsgCode.CODE_PLAYER_ACTION_COMPLETE, body);
	}

	public void SendPlayerActionUseSkill(Cita_SkillData skillData)
	{
		JsonData body = NewBody();
		// The skill data is turned into a JsonData tree first, so it sits in the body as an object
		// rather than as a quoted string. Only the outer body is turned into text, in Send.
		body[Cita_BodyData.skilldata] = JsonMapper.ToObject(JsonMapper.ToJson(skillData));
		Send(Cita_MsgCode.CODE_PLAYER_ACTION_USE_SKILL, body);
	}

	JsonData NewBody()
	{
		JsonData body = new JsonData();
		// The master's id is read from Cita_Game each time a message is built.
		body[Cita_BodyData.userid] = Cita_Game.Instance().GetMasterUserid();
		return body;
	}

	void Send(int code, JsonData body)
	{
		JsonData data = new JsonData();
		data[Cita_BodyData.code] = code;
		// The body is stored as a string value, so a receiver parses twice: a body {"userid":3}
		// goes out as the text "{\"userid\":3}" inside the outer object.
		data[Cita_BodyData.body] = JsonMapper.ToJson(body);
		NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(data));
	}
}
