/*
 * Runs the negotiation game by feeding server messages straight into the room relay and reading
 * panel texts under Root. Load sends a round-1 start right after loading. Start builds such
 * bodies, with the player list and round target nested as JSON strings. Recv delivers without
 * stepping, so whatever the scene holds behind a shown message moves on only when a test steps
 * ShowSeconds. The tests cover role choice, countdowns, robbery results, game over and watch mode.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The negotiation game, loaded as the start loads it; the server's messages come through the room relay.</summary>
public class MillionsOfDollarsTests
{
    // Room: Me 1001 at seat 0, 2002 at seat 1, 2003 at seat 2.
    const string Players = "[{'userid':1001,'seatNum':0,'dollars':1000},{'userid':2002,'seatNum':1,'dollars':1000},{'userid':2003,'seatNum':2,'dollars':1000}]";

    static void Load(string mode)
    {
        GameObject root = SceneLoader.Load("MillionsOfDollars", mode, out string error);
        Assert.Null(error);
        Start(1700, 1);
    }

    static void Start(int code, int round)
    {
        JsonData body = new JsonData();
        body["round"] = round;
        body["roundtarget"] = "{}";
        // The list goes into the body as a string, not as a JSON array.
        body["playerdatalist"] = Players.Replace('\'', '"');
        body["state"] = 1;
        Recv(code, body.ToJson());
    }

    static void Recv(int code, string body)
    {
        JsonData msg = new JsonData();
        msg["code"] = code;
        // Single quotes let the bodies be written inline, and they become double quotes here.
        msg["body"] = body.Replace('\'', '"');
        msg["fromserver"] = true;
        GameServerRelay.Deliver(msg.ToJson());
    }

    static string Text(string name) => GameObject.Find("Root/" + name).GetComponent<Text>().text;

    [Fact]
    public void OnlineRoundRunsFromRolesToTheNextRoundAfterGameOver()
    {
        Load("online");
        Assert.Equal(0, MillionsOfDollars_Data.Instance().myIndex);
        Recv(1702, "{'enablerolelist':'[1,2,3]'}");
        Assert.Equal("choose a role of 1 2 3", Text("Panel"));
        Recv(1704, "{'isautoaction':false,'index':0,'role':3}");
        // The chosen role is stored at once.
        Assert.Equal(3, MillionsOfDollars_Data.Instance().playerDataList[0].role);
        // The countdown codes skip the queue while the choice is shown.
        Recv(1790, "{'timenum':15,'userid':-1}");
        Assert.Equal("1: 15", Text("CountDown"));
        Recv(1712, "{'index':1,'playerstate':2,'ticket':100,'restoreticket':false}");
        // The state change for index 1 waits behind the shown choice, so the player is not out
        // yet.
        Assert.False(MillionsOfDollars_Data.Instance().playerDataList[1].isOut);
        Recv(1792, "{}");
        // Code 1792 also takes effect at once and clears the countdown.
        Assert.Equal("", Text("CountDown"));
        EngineHost.Step(MillionsOfDollars_GameRootControl.ShowSeconds);
        // After one show period the queued state is applied and index 1 is out.
        Assert.True(MillionsOfDollars_Data.Instance().playerDataList[1].isOut);

        Recv(125, "[{'userid':1001,'iswin':1,'sortnum':1,'nickname':'Me','score':1600}]");
        Assert.Equal("游戏结束", Text("Title"));
        // Code 1701 starts round 2 after the game over and replaces the title.
        Start(1701, 2);
        Assert.Equal(2, MillionsOfDollars_Data.Instance().gameRound);
        Assert.Equal("生辰纲已出现，请各路势力确认生辰纲信息", Text("Title"));
    }

    [Fact]
    public void RobberyKicksEachRoleInTurnAndNamesTheRobbers()
    {
        Load("online");
        JsonData body = JsonMapper.ToObject("{'kickbaotu':true,'ticket':-100,'kicksiji':false,'kickegun':true,'kickmoushi':false,'success':2}".Replace('\'', '"'));
        body["baotulist"] = "[1]";
        body["baotudollars"] = "[900]";
        body["sijilist"] = "[]";
        body["egunlist"] = "[2]";
        body["moushilist"] = "[]";
        body["roblist"] = "[{\"seatNum\":0,\"role\":1},{\"seatNum\":2,\"role\":4}]";
        body["quitlist"] = "[]";
        Recv(1722, body.ToJson());
        // The money change is applied at once, while the kicked roles are shown one at a time.
        Assert.Equal(900, MillionsOfDollars_Data.Instance().playerDataList[1].dollars);
        // Seat index 1 is shown as seat 2.
        Assert.Equal("seats 2 (role 2) are kicked out", Text("Panel"));
        // A data sync during the robbery redraws the table but ends no message: the game over waits.
        JsonData sync = JsonMapper.ToObject("{'round':1,'roundtarget':'{}','state':4}".Replace('\'', '"'));
        sync["playerdatalist"] = Players.Replace('\'', '"');
        Recv(NetManager.CODE_DATA_SYNC, sync.ToJson());
        Recv(125, "[{'userid':1001,'iswin':1,'sortnum':1,'nickname':'Me','score':1600}]");
        Assert.NotEqual("游戏结束", Text("Title"));
        EngineHost.Step(MillionsOfDollars_GameRootControl.ShowSeconds);
        // The second kicked role, seat index 2, is shown only after one show period.
        Assert.Equal("seats 3 (role 4) are kicked out", Text("Panel"));
        EngineHost.Step(MillionsOfDollars_GameRootControl.ShowSeconds);
        // The robbers at seat indexes 0 and 2 are named as 1 and 3, after both kicked roles have
        // been shown.
        Assert.Equal("1 3 号玩家进行抢劫", Text("Title"));
        Assert.Contains("3 Player3 1000 role 4", Text("playerRoot/playerRoot/Seat_2"));
        EngineHost.Step(MillionsOfDollars_GameRootControl.ShowSeconds);
        // The game over takes effect only once the robbery messages ahead of it are done.
        Assert.Equal("游戏结束", Text("Title"));
    }

    [Fact]
    public void SpectatorGetsNoRolePanel()
    {
        Load("watch");
        Assert.Equal(RunMode.Watch, MillionsOfDollars_Data.Instance().runMode);
        Recv(1702, "{'enablerolelist':'[1,2,3]'}");
        Assert.Equal("请各方势力选择己方要上场的好汉", Text("Title"));
        // A spectator gets the title but an empty role panel.
        Assert.Equal("", Text("Panel"));
    }
}
