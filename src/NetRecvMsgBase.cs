using LitJson;
using UnityEngine;

/// <summary>
/// Receives the room messages of the current game (NetManager picks it by userData.gameid). A game
/// with no receiver of its own gets this one, which hands everything to the game's control on
/// "Root".
/// </summary>
public class NetRecvMsgBase
{
    public virtual void RecvMessageInGame(string message, MessageBaseBean msg)
    {
        GameObject root = GameObject.Find("Root");
        if (root != null) root.SendMessage("ReceiveMessage", message);
    }

    public virtual void DataSync(string message, MessageBaseBean msg, JsonData jsonData)
    {
        RecvMessageInGame(message, msg);
    }

    public virtual void RefreshMembersInRoom()
    {
        GameObject root = GameObject.Find("Root");
        if (root != null) root.SendMessage("RefreshOnlineGamePlayers");
    }

    /// <summary>
    /// Only the sender's own animation has one name in every game; the others' differ per game.
    /// </summary>
    public virtual void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
        GameObject root = GameObject.Find("Root");
        if (root != null && receiveGiftData.userid == NetManager.Instance().userData.userid) root.SendMessage("PlaySendGift", receiveGiftData);
    }

    public virtual void GameSceneLoadComplete()
    {
    }
}
