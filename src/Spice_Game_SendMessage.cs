using LitJson;

/// <summary>
/// Spice Road's sender: each message is {"code":Spice_MsgCode,"body":"{...}"} through the room, the
/// body holding the fields Spice_BodyData names. It is also the hall's sender of the recover
/// request (NetSendMsgSpiceRoad, which NetSendMessage holds), so both are the one object.
/// </summary>
public class Spice_Game_SendMessage : NetSendMsgGame
{
	public Spice_Game_SendMessage() : base(Spice_MsgCode.CODE_DATA_SYNC_START)
	{
	}

	public static Spice_Game_SendMessage Instance()
	{
		NetSendMessage netSendMsg = NetManager.Instance().netSendMsg;
		if (netSendMsg.spiceRoad == null)
		{
			netSendMsg.spiceRoad = new NetSendMsgSpiceRoad();
		}
		return netSendMsg.spiceRoad;
	}

	public void SendPlayerActionComplete(Spice_ActionData actionData)
	{
		JsonData body = NewBody();
		body[Spice_BodyData.actionData] = JsonMapper.ToObject(JsonMapper.ToJson(actionData));
		Send(Spice_MsgCode.CODE_PLAYER_ACTION_COMPLETE, body);
	}

	public void SendPlayerSendbackSpiceComplete(Spice_SpiceGroup spiceGroup)
	{
		JsonData body = NewBody();
		body[Spice_BodyData.spiceGroup] = JsonMapper.ToObject(JsonMapper.ToJson(spiceGroup));
		Send(Spice_MsgCode.CODE_PLAYER_SEND_BACK_SPICE_COMPLETE, body);
	}

	public void SendSelectRobotComplete(int robotNum)
	{
		JsonData body = NewBody();
		body[Spice_BodyData.robotNum] = robotNum;
		Send(Spice_MsgCode.CODE_SELECT_ROBOT_COMPLETE, body);
	}

	JsonData NewBody()
	{
		JsonData body = new JsonData();
		body[Spice_BodyData.userid] = Spice_Game.Instance().GetMasterUserid();
		return body;
	}

	void Send(int code, JsonData body)
	{
		JsonData data = new JsonData();
		data[Spice_BodyData.code] = code;
		data[Spice_BodyData.body] = JsonMapper.ToJson(body);
		NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(data));
	}
}
