
/// <summary>
/// Hands Dominion's room messages to the match data, Dominion_Data on "Root"; does nothing if the
/// scene has none.
/// </summary>
public class NetRecvMsgDominion : NetRecvMsgBase
{
    public override void RecvMessageInGame(string message, MessageBaseBean msg)
    {
        Dominion_Data data = Dominion_Data.Instance();
        if (data == null)
            return;
        data.ReceiveMessage(message);
    }

    /// <summary>
    /// Dominion's table has no seats' panels and no gift animation to hand these to.
    /// </summary>
    public override void RefreshMembersInRoom()
    {
    }

    public override void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
    }
}
