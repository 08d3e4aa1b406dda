using UnityEngine;

/// <summary>
/// Stones' receiver: the room messages go to the game on "Root" as with every game; a gift plays the
/// sender's animation for the sender and the received-gift animation for the others. It also sets the
/// game's settings before its scene loads.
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

    /// <summary>
    /// Fills Stones' settings from the current room before the scene reads them; a single game's table
    /// as the hall sets it for the seats: 4, 5 or 7 gems of each colour for 2, 3 or 4 players, 5 gold,
    /// one noble more than players.
    /// </summary>
    public static void ResetBeforeLoadStones(GameMode mode)
    {
        RoomData room = NetManager.Instance().userData.curRoomData;
        Stones.GameRuleSetting rule = Stones.GameRuleSetting.instance();
        rule.mode = mode;
        rule.stoneVersion = Stones.StoneGameVersion.Normal;
        rule.room = new Stones.GameRoomItem { timeout = room.timeOut, maxnum = room.maxNum };
        int gems = room.maxNum == 2 ? 4 : room.maxNum == 3 ? 5 : 7;
        rule.gameRule = new Stones.GameRuleItem { num = room.maxNum, white = gems, blue = gems, green = gems, red = gems, brown = gems, gold = 5, noble = room.maxNum + 1 };
    }
}
