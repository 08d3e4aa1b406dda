using UnityEngine;

/// <summary>
/// Stones' receiver: the room messages go to the game on "Root" as with every game; a gift plays the
/// sender's animation for the sender and the received-gift animation for the others.
/// </summary>
public class NetRecvMsgStones : NetRecvMsgBase
{
    public override void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
        GameObject root = GameObject.Find("Root");
        Stones.StonesGame game = root == null ? null : root.GetComponent<Stones.StonesGame>();
        if (game == null)
            return;
        if (receiveGiftData.userid == NetManager.Instance().userData.userid)
            game.PlaySendGift(receiveGiftData);
        else
            game.PlayStonesGiftAnim(receiveGiftData);
    }
}
