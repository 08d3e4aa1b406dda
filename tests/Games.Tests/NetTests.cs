/*
 * These tests drive the hall's network layer along the path the start uses. SceneLoader.Load
 * builds a game scene in a given mode, GameServerRelay.Sent captures every outgoing message, and
 * GameServerRelay.Deliver injects incoming room messages. NetManager.Instance and its userData are
 * shared singletons, and Sent is static, so the assembly turns off test parallelization. Outgoing
 * messages are compared as exact JSON strings whose body is itself a JSON string, which is why the
 * expected values are escaped twice.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The hall's network layer, joined as the start joins it (SceneLoader, then the room relay).</summary>
public class NetTests
{
    /// <summary>
    /// Loads the Bricks scene and fails the test on any load error. It returns the
    /// Bricks.GameControl on the scene root, whose received list the tests compare against.
    /// </summary>
    static Bricks.GameControl LoadBricks(string mode)
    {
        GameObject root = SceneLoader.Load("Bricks", mode, out string error);
        Assert.Null(error);
        // The capture is cleared after Load, so messages sent while the scene loads are not
        // counted against the test.
        GameServerRelay.Sent.Clear();
        return root.GetComponent<Bricks.GameControl>();
    }

    [Fact]
    public void RecoverRequestRegisteredByInitIsSentByRecoverGame()
    {
        // Loading online registers the request that RecoverGame sends: exactly one message with
        // code 207, carrying playerId 1001, the user id used throughout these tests.
        LoadBricks("online");
        NetManager.Instance().RecoverGame();
        Assert.Equal(new[] { "{\"code\":207,\"body\":\"{\\\"playerId\\\":1001}\"}" }, GameServerRelay.Sent);
    }

    [Fact]
    public void WatchModeSendsTheWatchRequestOfTheGameNowLoaded()
    {
        SceneLoader.Load("Bricks", "online", out _);
        // Init runs again with gameid set to Stones before the watch load. The assertion expects
        // the same request seen for Bricks, so the watch load must send the request for the scene
        // it loads.
        NetManager.Instance().userData.gameid = (int)GameType.Stones;
        NetManager.Instance().netSendMsg.Init();
        // Clearing here leaves only what the watch load sends.
        GameServerRelay.Sent.Clear();
        SceneLoader.Load("Bricks", "watch", out _);
        Assert.Equal(new[] { "{\"code\":207,\"body\":\"{\\\"playerId\\\":1001}\"}" }, GameServerRelay.Sent);
    }

    [Fact]
    public void RoomMessagesReachTheRelay()
    {
        LoadBricks("online");
        NetSendMessage send = NetManager.Instance().netSendMsg;
        // Each call sends exactly one message, in call order. Every body carries an empty action
        // plus the user id 1001 or the name "Me"; the chat and voice calls add the content "hi"
        // and memberid 7 passed in here.
        send.Send_AlreadyInGame();
        send.Send_CheckRoomStatus();
        send.Send_ChatMsg("hi");
        send.Send_VoiceMemberIDChange(7);
        send.Send_CompetitionScore();
        Assert.Equal(new[]
        {
            "{\"code\":110,\"body\":\"{\\\"action\\\":\\\"\\\",\\\"userid\\\":1001}\"}",
            "{\"code\":112,\"body\":\"{\\\"action\\\":\\\"\\\",\\\"playerid\\\":1001}\"}",
            "{\"code\":120,\"body\":\"{\\\"action\\\":\\\"\\\",\\\"username\\\":\\\"Me\\\",\\\"content\\\":\\\"hi\\\"}\"}",
            "{\"code\":117,\"body\":\"{\\\"action\\\":\\\"\\\",\\\"userid\\\":1001,\\\"memberid\\\":7}\"}",
            "{\"code\":119,\"body\":\"{\\\"action\\\":\\\"\\\",\\\"userid\\\":1001}\"}",
        }, GameServerRelay.Sent);
    }

    [Fact]
    public void BricksRoomMessagesReachTheGameControl()
    {
        Bricks.GameControl gc = LoadBricks("online");
        // An online load sets the settings singleton to Online mode with three players.
        Assert.Equal(GameMode.Online, Bricks.GameSettingControl.Instance().mode);
        Assert.Equal(3, Bricks.GameSettingControl.Instance().playerNum);
        // Messages marked fromserver with codes 5 and 100 reach the control unchanged, logged in
        // arrival order with a "ReceiveMessage " prefix.
        string move = "{\"code\":5,\"body\":\"{}\",\"fromserver\":true}";
        string sync = "{\"code\":100,\"body\":\"{}\",\"fromserver\":true}";
        GameServerRelay.Deliver(move);
        GameServerRelay.Deliver(sync);
        Assert.Equal(new List<string> { "ReceiveMessage " + move, "ReceiveMessage " + sync }, gc.received);
    }

    [Fact]
    public void MemberChangeReplacesTheSeatsAndRefreshesThePlayers()
    {
        Bricks.GameControl gc = LoadBricks("online");
        // Code 112 carries a member list with seats. Afterwards user 1001 is found at index 1 and
        // an id absent from the list gives -1, and the control is asked only to refresh its
        // players.
        GameServerRelay.Deliver("{\"code\":112,\"body\":\"[{\\\"userid\\\":7,\\\"seatNum\\\":0},{\\\"userid\\\":1001,\\\"seatNum\\\":1}]\",\"fromserver\":true}");
        UserData user = NetManager.Instance().userData;
        Assert.Equal(1, user.GetIndexOfRoomMemberDataByUserID(1001));
        Assert.Equal(-1, user.GetIndexOfRoomMemberDataByUserID(2002));
        Assert.Equal(new List<string> { "RefreshOnlineGamePlayers" }, gc.received);
    }

    [Fact]
    public void GiftGoesToTheSendersOrTheOthersAnimation()
    {
        Bricks.GameControl gc = LoadBricks("online");
        // Both messages use code 118. When the sender is the user (1001), PlaySendGift runs;
        // otherwise PlayBricksGiftAnim runs. Each is logged with sender, target and gift id in
        // that order.
        GameServerRelay.Deliver("{\"code\":118,\"body\":\"{\\\"userid\\\":1001,\\\"targetuserid\\\":7,\\\"giftid\\\":3}\",\"fromserver\":true}");
        GameServerRelay.Deliver("{\"code\":118,\"body\":\"{\\\"userid\\\":7,\\\"targetuserid\\\":1001,\\\"giftid\\\":3}\",\"fromserver\":true}");
        Assert.Equal(new List<string> { "PlaySendGift 1001 7 3", "PlayBricksGiftAnim 7 1001 3" }, gc.received);
    }
}
