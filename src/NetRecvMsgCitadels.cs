using UnityEngine;

/// <summary>
/// Hands Citadels' room messages to Cita_Game on Root; does nothing if the scene or component is
/// missing.
/// </summary>
public class NetRecvMsgCitadels : NetRecvMsgBase
{
	public override void RecvMessageInGame(string message, MessageBaseBean msg)
	{
		GameObject root = GameObject.Find("Root");
		if (root == null)
			return;

		Cita_Game game = root.GetComponent<Cita_Game>();
		if (game == null)
			return;

		game.ReceiveMessage(msg);
	}

	/// <summary>
	/// Sets the run mode before the scene loads: a user who is not a member of the room watches.
	/// </summary>
	public static void ResetBeforeLoadCitadels(GameMode mode)
	{
		Cita_Game.SetRunMode(ToRunMode(mode));
	}

	public static RunMode ToRunMode(GameMode mode)
	{
		if (NetManager.Instance().userData.GetCurRoomMemberData() == null)
			return RunMode.Watch;
		switch (mode)
		{
			case GameMode.Single:
				return RunMode.Single;
			case GameMode.Guide:
				return RunMode.Tutorial;
			case GameMode.History:
				return RunMode.Replay;
			default:
				return RunMode.Online;
		}
	}
}
