using UnityEngine;

/// <summary>
/// Hands Spice Road's room messages to Spice_Game on Root; does nothing if the scene or component
/// is missing.
/// </summary>
public class NetRecvMsgSpiceRoad : NetRecvMsgBase
{
	public override void RecvMessageInGame(string message, MessageBaseBean msg)
	{
		Spice_Game game = GetGame();
		if (game != null)
			game.ReceiveMessage(msg);
	}

	public override void RefreshMembersInRoom()
	{
		Spice_Game game = GetGame();
		if (game != null)
			game.RefreshOnlineGamePlayers();
	}

	static Spice_Game GetGame()
	{
		GameObject root = GameObject.Find("Root");
		return root == null ? null : root.GetComponent<Spice_Game>();
	}
}
