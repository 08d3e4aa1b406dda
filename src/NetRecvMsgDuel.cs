/// <summary>
/// Hands Duel's room messages to Duel_Game; Duel's panels show no room members or gifts.
/// </summary>
public class NetRecvMsgDuel : NetRecvMsgBase
{
    public override void RecvMessageInGame(string message, MessageBaseBean msg)
    {
        Duel_Game game = Duel_Game.Instance();
        if (game != null)
        {
            game.ReceiveMessage(msg);
        }
    }

    public override void RefreshMembersInRoom()
    {
    }

    public override void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
    }
}
