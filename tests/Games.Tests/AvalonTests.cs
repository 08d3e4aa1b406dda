/*
 * Tests the Avalon scene as the start screen loads it, in online or watch mode. Load builds the
 * scene, clears the action results held by Avalon_Data.Instance() and sends a START message that
 * puts the local player 1001 at seat 0 with role 6. Recv wraps each body in a server envelope and
 * hands it to GameServerRelay.Deliver. The checks then read Text components under Root.
 * EngineHost.Step with ShowSeconds lets a result panel run out, so that a message queued behind it
 * can run.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The hidden-role game, loaded as the start loads it; the server's messages come through the room relay.</summary>
public class AvalonTests
{
    // Room: Me 1001 at seat 0, 2002 at seat 1, 2003 at seat 2.
    const string NotPlayed = "[{'issucess':0},{'issucess':0},{'issucess':0}]";

    /// <summary>
    /// Clearing actionresults before START matters because Avalon_Data.Instance() keeps them
    /// between tests. A loader error fails the test at once.
    /// </summary>
    static void Load(string mode)
    {
        GameObject root = SceneLoader.Load("Avalon", mode, out string error);
        Assert.Null(error);
        Avalon_Data.Instance().actionresults.Clear();
        Recv(NetCmd.START, "{'playerroles':[6,1,2],'teammaker':1001,'state':0,'actionresult':" + NotPlayed + "}");
    }

    /// <summary>
    /// The body goes in as a JSON string inside the envelope, not as a nested object. Single quotes
    /// become double quotes, so the test literals can stay unescaped.
    /// </summary>
    static void Recv(NetCmd code, string body)
    {
        JsonData msg = new JsonData();
        msg["code"] = (int)code;
        msg["body"] = body.Replace('\'', '"');
        msg["fromserver"] = true;
        GameServerRelay.Deliver(msg.ToJson());
    }

    static string Text(string name) => GameObject.Find("Root/" + name).GetComponent<Text>().text;

    /// <summary>
    /// This vote is rejected (isagree 0) for seats 0 and 1, with 1001 for and 2002 and 2003
    /// against. The panel shows seats and leader 1-based: "[1 2]", "leader 1", "for [1], against [2
    /// 3]".
    /// </summary>
    const string TeamVoteResult = "{'isagree':0,'teammaker':1001,'teamdata':{'teammembers':[0,1]},'1001':1,'2002':0,'2003':0}";

    [Fact]
    public void OnlineRoundRunsEachMessageInOrderAfterThePanelBeforeIt()
    {
        Load("online");
        Assert.Equal(0, Avalon_Data.Instance().myIndex);
        Assert.Equal(6, Avalon_Data.Instance().myRole);
        Recv(NetCmd.STARTSPEAK, "{'userid':2002,'teammaker':1001}");
        Assert.Equal("请2号玩家发言", Text("Title"));
        Recv(NetCmd.STARTTEAMVOTE, "{'state':3,'teammaker':1001,'teammembers':[0,1]}");
        Assert.Equal("vote on the team [1 2] of leader 1001", Text("Panel"));

        Recv(NetCmd.TEAMVOTERESULT, TeamVoteResult);
        Assert.Equal("team rejected: [1 2] of leader 1, for [1], against [2 3]", Text("Panel"));
        // The next message waits for the result panel; a countdown does not.
        Recv(NetCmd.STARTACTIONVOTE, "{'teammembers':[0,1]}");
        Recv(NetCmd.TIMENUM, "{'timenum':20,'userid':2003}");
        Assert.Equal("3: 20", Text("CountDown"));
        Assert.Equal("队伍投票结束", Text("Title"));
        EngineHost.Step(Avalon_GameRootControl.ShowSeconds);
        Assert.Equal("开始任务投票", Text("Title"));
        Assert.Equal("mission vote", Text("Panel"));
    }

    [Fact]
    public void MissionResultCountsTheTeamsVotesAndKeepsTheHistory()
    {
        Load("online");
        string played = "{'issucess':2,'teammaker':2002,'teamdata':{'teammembers':[1,2]},'2002':1,'2003':0}";
        JsonData body = JsonMapper.ToObject(played.Replace('\'', '"'));
        body["gameinfo"] = ("{'actionresult':[" + played + ",{'issucess':0},{'issucess':0}]}").Replace('\'', '"');
        Recv(NetCmd.ACTIONRESULT, body.ToJson());
        Assert.Equal("mission fail: [2 3] of leader 2, 1 for, 1 against", Text("Panel"));
        Avalon.ActionResult first = Avalon_Data.Instance().actionresults[0];
        Assert.Equal((1, 1, 1, "1,2"), (first.makerIndex, first.agreeCount, first.disagreeCount, string.Join(",", first.membersIndex)));
        Assert.Equal(2, Avalon_Data.Instance().round);
        Assert.Equal("round 1: fail (1/1); round 2: -; round 3: -; ", Text("History"));
        EngineHost.Step(Avalon_GameRootControl.ShowSeconds);
    }

    [Fact]
    public void FlushAndGameInfoEachEndTheirMessageOnce()
    {
        Load("online");
        Recv(NetCmd.FLUSH_PLAYER, "{}");
        Recv(NetCmd.STARTSPEAK, "{'userid':1001,'teammaker':1001}");
        Assert.Equal("请开始发言", Text("Title"));

        Recv(NetCmd.TEAMVOTERESULT, TeamVoteResult);
        // A data sync redraws the board too, but it comes outside the queue and ends no message.
        Recv((NetCmd)NetManager.CODE_DATA_SYNC, "{'playerroles':[6,1,2],'teammaker':1001,'state':0,'actionresult':" + NotPlayed + "}");
        Recv(NetCmd.GAMEINFO, "{'playerroles':[6,1,2],'teammaker':1001,'state':0,'actionresult':" + NotPlayed + "}");
        Recv(NetCmd.TEAMVOTERESULT, TeamVoteResult);
        Recv(NetCmd.STARTNEXTACTION, "{}");
        Recv(NetCmd.KILLMEILIN, "{'state':5}");
        EngineHost.Step(Avalon_GameRootControl.ShowSeconds);
        // The snapshot ran, then the second result panel; the assassination waits behind it.
        Assert.Equal("队伍投票结束", Text("Title"));
        EngineHost.Step(Avalon_GameRootControl.ShowSeconds);
        Assert.Equal("开始选择刺杀目标", Text("Title"));
    }

    [Fact]
    public void SpectatorSeesTheTitlesWithoutThePlayersPanels()
    {
        Load("watch");
        Assert.Equal(RunMode.Watch, Avalon_Data.Instance().runMode);
        Assert.Equal(-1, Avalon_Data.Instance().myIndex);
        Recv(NetCmd.STARTTEAMVOTE, "{'state':3,'teammaker':2002,'teammembers':[0,1]}");
        Assert.Equal("开始队伍投票", Text("Title"));
        Assert.Equal("", Text("Panel"));
    }
}
