/*
 * Forwards network traffic for the Bricks game to the Bricks.GameControl found on the scene object
 * named Root, and copies room settings into Bricks.GameSettingControl. Each entry point looks up
 * Root and the control anew and does nothing when either is missing. Only the raw message text
 * reaches the control, so DataSync reuses the message path with a null message object.
 */
using LitJson;
using UnityEngine;

public class NetRecvMsgBricks : NetRecvMsgBase
{
    public override void RecvMessageInGame(string message, MessageBaseBean msg)
    {   
        GameObject root = GameObject.Find("Root");
        if (root == null)
            return;

        Bricks.GameControl gc = root.GetComponent<Bricks.GameControl>();
        if (gc == null)
            return;

        gc.ReceiveMessage(message);
    }

    public void RecvFlushPlayersStatu()
    {
        GameObject root = GameObject.Find("Root");
        if (root == null)
            return;

        Bricks.GameControl gc = root.GetComponent<Bricks.GameControl>();
        if (gc == null)
            return;

        gc.RefreshOnlineGamePlayers();
    }

    public override void DataSync(string message, MessageBaseBean msg, JsonData jsonData)
    {
        RecvMessageInGame(message, null);
    }

    public override void RefreshMembersInRoom()
    {
        RecvFlushPlayersStatu();
    }

    /// <summary>
    /// Gifts whose userid matches the local user play the sender animation, and all others play the
    /// Bricks receive animation. Null data is ignored.
    /// </summary>
    public override void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
        if (receiveGiftData == null)
            return;

        GameObject root = GameObject.Find("Root");
        if (root != null)
        {
            Bricks.GameControl gc = root.GetComponent<Bricks.GameControl>();
            if (gc != null)
            {
                if (receiveGiftData.userid == NetManager.Instance().userData.userid)
                {
                    gc.PlaySendGift(receiveGiftData);
                }
                else
                {
                    gc.PlayBricksGiftAnim(receiveGiftData);
                }
            }
        }
    }

    public override void GameSceneLoadComplete()
    {
    }

    /// <summary>
    /// Copies the mode and the current room's title, maximum player count and timeout into the
    /// Bricks settings singleton.
    /// </summary>
    public static void ResetBeforeLoadBricks(GameMode mode)
    {
        Bricks.GameSettingControl.Instance().mode = mode;
        Bricks.GameSettingControl.Instance().title = NetManager.Instance().userData.curRoomData.title;
        Bricks.GameSettingControl.Instance().playerNum = NetManager.Instance().userData.curRoomData.maxNum;
        Bricks.GameSettingControl.Instance().timeout = NetManager.Instance().userData.curRoomData.timeOut;
    }
}
