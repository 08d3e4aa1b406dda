using UnityEngine;

/// <summary>
/// CatanIsland's receiver: room messages and members go to the control on "Root" as for any game; a gift is played
/// as the sender's animation for the sender and as the received-gift animation for everyone else.
/// </summary>
public class NetRecvMsgCatanIsland : NetRecvMsgBase
{
    public override void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
        GameObject root = GameObject.Find("Root");
        CatanIsland.GameControl gc = root == null ? null : root.GetComponent<CatanIsland.GameControl>();
        if (gc == null)
            return;
        if (receiveGiftData.userid == NetManager.Instance().userData.userid)
            gc.PlaySendGift(receiveGiftData);
        else
            gc.PlayCatanGiftAnim(receiveGiftData);
    }
}
