using UnityEngine;

/// <summary>
/// Santorini's room messages go to Santorini.GameControl on Root as in every game; a gift plays the sender's own
/// animation, or for the others the gift flying between the players.
/// </summary>
public class NetRecvMsgSantorini : NetRecvMsgBase
{
    public override void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
        GameObject root = GameObject.Find("Root");
        if (root == null)
            return;

        Santorini.GameControl gc = root.GetComponent<Santorini.GameControl>();
        if (gc == null)
            return;

        if (receiveGiftData.userid == NetManager.Instance().userData.userid)
            gc.PlaySendGift(receiveGiftData);
        else
            gc.PlaySantoriniGiftAnim(receiveGiftData);
    }
}
