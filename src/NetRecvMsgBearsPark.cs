/*
 * Passes network traffic for the BearsPark game to the BearsPark_GameControl on the scene object
 * named Root, and copies room settings into the game's settings singleton. Game messages, data
 * sync, member refreshes and gifts each look up Root and its control, and are dropped silently
 * when either is missing. The control receives only the raw message string, so DataSync forwards
 * the sync text with a null message object.
 */
using LitJson;
using UnityEngine;


public class NetRecvMsgBearsPark : NetRecvMsgBase
{
    public override void RecvMessageInGame(string message, MessageBaseBean msg)
    {
        GameObject root = GameObject.Find("Root");
        if (root == null)
            return;

        BearsPark_GameControl gc = root.GetComponent<BearsPark_GameControl>();
        if (gc == null)
            return;
        
        gc.ReceiveMessage(message);
    }

    public void RecvFlushPlayersStatu()
    {
        GameObject root = GameObject.Find("Root");
        if (root == null)
            return;

        BearsPark_GameControl gc = root.GetComponent<BearsPark_GameControl>();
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
    /// A gift from the local user plays the sender animation, and any other gift the receive
    /// animation. Null data, a missing Root or a missing control drops it.
    /// </summary>
    public override void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
        if (receiveGiftData == null) return;
        GameObject root = GameObject.Find("Root");
        if (root != null)
        {
            BearsPark_GameControl gc = root.GetComponent<BearsPark_GameControl>();
            if (gc != null)
            {
                if (receiveGiftData.userid == NetManager.Instance().userData.userid)
                {
                    gc.PlaySendGift(receiveGiftData);
                }
                else
                {
                    gc.PlayCatanGiftAnim(receiveGiftData);
                }
            }
        }
    }

    public override void GameSceneLoadComplete()
    {        
    }

    /// <summary>
    /// Copies the mode and the current room's title, maximum player count and timeout into
    /// BearsPark_GameSettingControl.
    /// </summary>
    public static void ResetBeforeLoadBearsPark(GameMode mode)
    {
        BearsPark_GameSettingControl.Instance().mode = mode;
        BearsPark_GameSettingControl.Instance().title = NetManager.Instance().userData.curRoomData.title;
        BearsPark_GameSettingControl.Instance().playerNum = NetManager.Instance().userData.curRoomData.maxNum;
        BearsPark_GameSettingControl.Instance().timeout = NetManager.Instance().userData.curRoomData.timeOut;
    }
}
