/*
 * Plays Gizmos through its scene in two ways. One test runs a whole single-player game by clicking
 * the user's turns. The others feed an online table server messages through the relay and read
 * back the moves it sends from Sent. Load seeds the random generator so deals repeat. Deal sends
 * the table, the start cards and the first turn, and returns the card data so a later recover
 * message can reuse the same decks. Table objects are found by name prefix under one path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;
using static Output;

/// <summary>Gizmos, loaded as the start loads it.</summary>
public class GizmosTests
{
    const string Table = "Root/layer_activeShow/layer_activeShow";

    static Gizmos_GameControl Load(string mode, int seed = 1)
    {
        GameObject root = SceneLoader.Load("Gizmos", mode, out string error);
        Assert.Null(error);
        // Seeding after loading makes later random draws repeat on every run for a given seed.
        UnityEngine.Random.InitState(seed);
        GameServerRelay.Sent.Clear();
        return root.GetComponent<Gizmos_GameControl>();
    }

    // The first object on the table whose name starts so.
    static string OnTable(string prefix)
    {
        // Only direct children are searched, and inactive ones are skipped; null means nothing
        // matched.
        foreach (Transform t in GameObject.Find(Table).transform)
            if (t.gameObject.activeSelf && t.name.StartsWith(prefix))
            return Table + "/" + t.name;
        return null;
    }

    static string Toast() => GameObject.Find("Root/Toast").GetComponent<UnityEngine.UI.Text>().text;

    [Fact]
    public void SinglePlayerGameIsPlayedToTheRanking()
    {
        string log = Logged(output =>
        {
            Gizmos_GameControl gc = Load("single");
            int myTurns = 0;
            // The loop runs at most 3000 steps and ends early once the log shows the game-over
            // line.
            for (int second = 0; second < 3000 && !output.ToString().Contains("game over ("); second++)
            {
                EngineHost.Step(1);
                // Only the user's turn in action state 1 needs a move.
                if (gc.turnSeat != gc.meSeat || gc.playerActionState != 1)
                    continue;
                myTurns++;
                Gizmos_PlayerBean me = gc.playerControls[gc.meSeat].playerBean;
                if (Toast() == "请退球")
                {
                    // A chain effect gave more balls than he may hold: he returns the surplus.
                    while (me.BallNum > me.ballMaxNum)
                        EngineHost.Click("Root/pullStoneFlag/" + (me.black > 0 ? 0 : me.blue > 0 ? 1 : me.yellow > 0 ? 2 : 3));
                    EngineHost.Click("Root/Btn_SubmitPullBalls/Btn_SubmitPullBalls");
                }
                else if (me.BallNum >= me.ballMaxNum || !EngineHost.Click(OnTable("Ball_")))
                    EngineHost.Click("Root/Btn_FinishAction/Btn_FinishAction");
            }
            // More than three of his turns shows the game ran on, not that it ended at once.
            Assert.True(myTurns > 3);
        });
        Assert.Contains("game over (local", log);
    }

    static void Deliver(int code, string body)
    {
        GameServerRelay.Deliver(JsonMapper.ToJson(new MessageBaseBean { code = code, body = body, fromserver = true }));
        // Three steps let the scene handle the message before the test goes on.
        EngineHost.Step(3);
    }

    static Gizmos_PlayerBean Player(int id, int seat) => new Gizmos_PlayerBean { playerId = id, seatNum = seat, nickname = "P" + seat, skinUrlList = new List<string> { "" } };

    // The server deals the table and gives the user the first turn.
    static Gizmos_Datas Deal()
    {
        Gizmos_Datas datas = new Gizmos_Datas();
        // The 52 balls cycle through colours 1 to 4, giving 13 of each.
        List<int> balls = Enumerable.Range(0, 52).Select(i => i % 4 + 1).ToList();
        Deliver(1, JsonMapper.ToJson(new Gizmos_GameDataBean { cards1 = datas.cards1, cards2 = datas.cards2, cards3 = datas.cards3, boxBalls = balls }));
        // Code 2 deals the first three start cards, and code 3 with "0" hands the turn to seat 0,
        // the user's seat.
        Deliver(2, JsonMapper.ToJson(datas.cardsStart.Take(3).ToList()));
        Deliver(3, "0");
        return datas;
    }

    [Fact]
    public void OnlineTableFollowsTheRoomAndMovesGoToIt()
    {
        string log = Logged(output =>
        {
            Gizmos_GameControl gc = Load("online");
            // Before his turn the turn's buttons are not there to click.
            Assert.False(EngineHost.Click("Root/Btn_FinishAction/Btn_FinishAction") || EngineHost.Click("Root/Btn_SubmitPullBalls/Btn_SubmitPullBalls"));
            Deal();
            Assert.True(EngineHost.Click(OnTable("Ball_")));
            // The pick went out as the last sent message, and its body is parsed back into the
            // action.
            Gizmos_PlayerActionBean pick = JsonMapper.ToObject<Gizmos_PlayerActionBean>(JsonMapper.ToObject<MessageBaseBean>(GameServerRelay.Sent.Last()).body);
            Assert.Equal(new[] { 1, 1001, 0 }, new[] { pick.actionType, pick.playerId, pick.playerSeat });
            Assert.Contains("\"code\":301", GameServerRelay.Sent.Last());

            Deliver(3, "1");
            // Seat 1 now has the turn, and its pick of ball 0 is applied from the server's
            // message.
            Deliver(4, JsonMapper.ToJson(new Gizmos_PlayerActionBean { playerId = 2002, playerSeat = 1, actionType = 1, chooseBallIndex = 0 }));
            Assert.Equal(1, gc.playerControls[1].playerBean.BallNum);

            NetManager.Instance().RecoverGame();
            // RecoverGame asks the room for the table with code 302 and the user's id.
            Assert.Equal("{\"code\":302,\"body\":\"1001\"}", GameServerRelay.Sent.Last());

            // Code 125 ends the game, with the players listed in a different order from their
            // seats.
            Deliver(125, JsonMapper.ToJson(new Gizmos_GameOverBean { useTime = 60, useStep = 2, players = new List<Gizmos_PlayerBean> { Player(2002, 1), Player(1001, 0), Player(2003, 2) } }));
        });
        Assert.Contains("game over (online", log);
    }

    [Fact]
    public void RecoverFromTheRoomRebuildsTheTable()
    {
        // A client whose table drifted from the room's gets it laid again as the room holds it.
        Logged(output =>
        {
            Gizmos_GameControl gc = Load("online");
            Gizmos_Datas datas = Deal();
            Gizmos_PlayerBean me = Player(1001, 0);
            me.black = 2;
            Gizmos_RecoverDataBean recover = new Gizmos_RecoverDataBean
            {
                playerId = 1001, currentSeatNum = 1, startSeat = 0,
                cards1 = datas.cards1.Skip(4).ToList(), cards2 = datas.cards2.Skip(3).ToList(), cards3 = datas.cards3.Skip(2).ToList(),
                cards1_show = datas.cards1.Take(4).ToList(), cards2_show = datas.cards2.Take(3).ToList(), cards3_show = datas.cards3.Take(2).ToList(),
                boxBalls = new List<int> { 1, 2, 3, 4 }, showBalls = new List<int> { 1, 1, 2, 2, 3, 4 },
                playersData = new List<Gizmos_PlayerBean> { me, Player(2002, 1), Player(2003, 2) },
            };
            Deliver(100, JsonMapper.ToJson(recover));
            Assert.Equal(2, gc.playerControls[0].playerBean.black);
            Assert.Equal(1, gc.turnSeat);
            // All six show balls are laid out as Ball_ objects, and this count includes inactive
            // children.
            Assert.Equal(6, GameObject.Find(Table).transform.Cast<Transform>().Count(t => t.name.StartsWith("Ball_")));
        });
    }
}
