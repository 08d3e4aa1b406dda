/*
 * Drives the Santorini scene through the simulated engine: single games against the robot are
 * played by clicks, and online games are fed server messages through GameServerRelay while the
 * tests read back what the game sent. Load gives a fresh scene and resets the shared timestamp and
 * sent list, so each test numbers its messages from 1. Click and Deliver each advance the
 * simulated clock so the game can react before the next assertion. Every test runs inside
 * Output.Logged, so an exception the engine catches and prints fails it too. In online mode
 * builders 0 and 1 are the other player's and 2 and 3 the user's, as the setup steps show.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Santorini;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Output;

/// <summary>Santorini, loaded as the start loads it.</summary>
public class SantoriniTests
{
    /// <summary>
    /// Me is the local user, the one whose messages are checked in Sent; Other is the second seat.
    /// </summary>
    const int Me = 1001, Other = 2002;
    /// <summary>
    /// Timestamp of the last delivered message, shared by every Deliver; the game leaves messages
    /// older than one it has seen, so the counter must restart with each scene.
    /// </summary>
    static long timestamp;

    static GameControl Load(string mode)
    {
        GameObject root = SceneLoader.Load("Santorini", mode, out string error);
        Assert.Null(error);
        // Drops messages sent by earlier scenes, so Sent reads only this scene's.
        GameServerRelay.Sent.Clear();
        timestamp = 0;
        return root.GetComponent<GameControl>();
    }

    static DeskControl Desk(GameControl gc, int index) => gc.desk[index].GetComponent<DeskControl>();
    static PlayerControl Builder(GameControl gc, int index) => gc.players[index].GetComponent<PlayerControl>();
    /// <summary>
    /// Hint reads the Text on the hint object's first child; Result gives null while the game-over
    /// panel is hidden, which the play loop takes as not over yet, and otherwise the Text on the
    /// panel's second child.
    /// </summary>
    static string Hint(GameControl gc) => gc.gameHint.transform.GetChild(0).GetComponent<Text>().text;
    static string Result(GameControl gc) => gc.panel_gameOver.activeSelf ? gc.panel_gameOver.transform.GetChild(1).GetComponent<Text>().text : null;

    static void Click(string path, float seconds = 1)
    {
        // Fails with the path as its message when the click finds no target, then lets the given
        // simulated seconds pass; 0.1 s is enough after picking a builder.
        Assert.True(EngineHost.Click(path), path);
        EngineHost.Step(seconds);
    }

    static void Deliver(ReceiveMessageType code, object body, long at = -1, bool fromserver = true)
    {
        // Without an explicit time each message takes the next number: after Load the first gets
        // 1, the next 2. An explicit time sets the counter, so later automatic numbers continue
        // from it.
        timestamp = at < 0 ? timestamp + 1 : at;
        // The body is serialized on its own and carried as a JSON string inside the envelope, the
        // same shape Sent unpacks.
        string message = JsonMapper.ToJson(new Dictionary<string, object> { { "code", (int)code }, { "body", JsonMapper.ToJson(body) }, { "fromserver", fromserver }, { "timestamp", timestamp } });
        GameServerRelay.Deliver(message);
        EngineHost.Step(1);
    }

    // The last message sent: its code and its body.
    static JsonData Sent(ReceiveMessageType code)
    {
        // Only the last item of the sent list is read, so a test must check a message before
        // anything else is sent.
        JsonData message = JsonMapper.ToObject(GameServerRelay.Sent.Last());
        Assert.Equal((int)code, (int)message["code"]);
        // Messages from the game carry fromserver false; the ones Deliver builds carry true.
        Assert.False((bool)message["fromserver"]);
        return JsonMapper.ToObject((string)message["body"]);
    }

    static List<DeskBean> Board(params (int index, int floor, int userid, bool cap)[] desks)
    {
        // Twenty-five desks laid out as a 5 by 5 board, five to a row, as the neighbour sets below
        // show; userid -1 marks a desk with no builder.
        List<DeskBean> board = Enumerable.Range(0, 25).Select(i => new DeskBean { userid = -1 }).ToList();
        // Each listed desk replaces its default, so (7, 2, -1, false) makes desk 7 an empty desk
        // with two floors.
        foreach (var d in desks)
            board[d.index] = new DeskBean { floor = d.floor, userid = d.userid, iscap = d.cap };
        return board;
    }

    static List<PlayerBean> Players() => new List<PlayerBean>
    {
        new PlayerBean { userid = Me, nickname = "Me", seatnum = 0 },
        new PlayerBean { userid = Other, nickname = "Player2", seatnum = 1, playerindex = 1 },
    };

    // Single: both of the user's builders go on desks 12 and 13; the robot then places its own.
    static GameControl SingleAfterSetup()
    {
        GameControl gc = Load("single");
        // Two seconds let the scene start before the first builder is picked; the 4 s after the
        // last placement give the robot time to place its own builders.
        EngineHost.Step(2);
        Click("Root/players/0", 0.1f);
        Click("Root/desk/12");
        Click("Root/players/1", 0.1f);
        Click("Root/desk/13", 4);
        Assert.Equal("请移动自己的建造师", Hint(gc));
        return gc;
    }

    [Fact]
    public void SinglePlayerGameIsPlayedToTheResult()
    {
        Logged(() =>
        {
            GameControl gc = SingleAfterSetup();
            // Plays at most 60 turns; the loop stops as soon as the game-over panel shows.
            for (int turn = 0; turn < 60 && Result(gc) == null; turn++)
            {
                // Move the builder that can climb highest, then build a step beside it.
                int builder = -1, to = -1;
                // Clicking a builder selects it and sets canPut on the desks it may move to, so
                // each builder is tried in turn. Only a strictly higher floor replaces the earlier
                // choice, so builder 0 is kept on a tie.
                foreach (int b in new[] { 0, 1 })
                {
                    Click("Root/players/" + b, 0.1f);
                    // DefaultIfEmpty gives -1 when the builder has no free desk.
                    int best = Enumerable.Range(0, 25).Where(i => Desk(gc, i).canPut).OrderByDescending(i => Desk(gc, i).bean.floor).DefaultIfEmpty(-1).First();
                    if (best >= 0 && (to < 0 || Desk(gc, best).bean.floor > Desk(gc, to).bean.floor))
                        (builder, to) = (b, best);
                }
                Assert.True(to >= 0, "no move");
                // The chosen builder is clicked again, because the last one tried may be the other
                // builder.
                Click("Root/players/" + builder, 0.1f);
                Click("Root/desk/" + to);
                // A move onto the third floor ends the game at once, with no build.
                if (Result(gc) != null)
                    break;
                Assert.Equal("请选择一片区域建造建筑", Hint(gc));
                int height = Desk(gc, to).bean.floor;
                // Desks at the builder's new height come first, because one floor added makes a
                // step it can climb next turn. Desks at floor 3 are left out, since a build there
                // would cap them.
                int build = Enumerable.Range(0, 25).Where(i => Desk(gc, i).canPut && Desk(gc, i).bean.floor < 3)
                    .OrderBy(i => Desk(gc, i).bean.floor == height ? 0 : 1).DefaultIfEmpty(-1).First();
                Assert.True(build >= 0, "nowhere to build");
                // Three seconds let the robot play its turn.
                Click("Root/desk/" + build, 3);
            }
            Assert.Equal("你赢了", Result(gc));
            // The highest state among the user's two builders must be onThirdFloor.
            Assert.Equal(PlayerState.onThirdFloor, new[] { 0, 1 }.Select(b => Builder(gc, b).state).Max());
        });
    }

    [Fact]
    public void OnlineDraftSetupMoveBuildAndResultFollowTheRoom()
    {
        Logged(() =>
        {
            GameControl gc = Load("online");
            // START sets the players, the board and the piece counts; only desk 7 has floors.
            Deliver(ReceiveMessageType.MessageType_START, new SynData { players = Players(), gameData = Board((7, 2, -1, false)), floor1count = 22, floor2count = 18, floor3count = 14, capcount = 14 });
            // Each desk has its own data.
            Assert.Equal(new[] { 7 }, Enumerable.Range(0, 25).Where(i => Desk(gc, i).bean.floor == 2));

            // The draft: the user offers two of the ten gods, the other player keeps one, the user gets the other.
            Deliver(ReceiveMessageType.MessageType_PRE_SETUP_GOD, new PlayerBean { userid = Me, cards = Enumerable.Range(46, 10).ToList() });
            // The offered cards are ids 46 to 55 in order, so card 2 is id 48 and card 5 is id 51.
            // Each card is clicked and then its child 1, and after the second pair the message
            // holds [48,51].
            Click("Root/godCards/2");
            Click("Root/godCards/2/1");
            Click("Root/godCards/5");
            Click("Root/godCards/5/1");
            Assert.Equal("[48,51]", Sent(ReceiveMessageType.MessageType_SETUP_GOD)["selectedgodcards"].ToJson());
            // The other player is offered both cards and keeps 51, and the user is given 48; the
            // assertion finds card 48 under the sixth child of playerInfos[1].
            Deliver(ReceiveMessageType.MessageType_PRE_SELECT_GOD, new PlayerBean { userid = Other, playerindex = 1, possiblegodcards = new List<int> { 48, 51 } });
            Deliver(ReceiveMessageType.MessageType_SELECT_GOD, new PlayerBean { userid = Other, godcard = 51, finallyuserid = Me, finallygodcard = 48 });
            Assert.Equal(48, gc.playerInfos[1].transform.GetChild(5).GetComponentInChildren<CardControl>().bean.id);

            // Setup: the user's builders (players 2 and 3) go on two of the offered desks.
            Deliver(ReceiveMessageType.MessageType_PRE_SETUP, new PlayerBean { userid = Me, possibleindexs = new List<int> { 0, 1, 5, 6 } });
            // Only desks 0, 1, 5 and 6 are offered. Builder 2 goes on desk 0 and builder 3 on desk
            // 6, and both positions go out in one SETUP message.
            Click("Root/players/2", 0.1f);
            Click("Root/desk/0");
            Click("Root/players/3", 0.1f);
            Click("Root/desk/6");
            JsonData setup = Sent(ReceiveMessageType.MessageType_SETUP);
            Assert.Equal((0, 6), ((int)setup["positionindex"], (int)setup["positionindex1"]));
            // The other player's SETUP places builders 0 and 1 on desks 20 and 24.
            Deliver(ReceiveMessageType.MessageType_SETUP, new PlayerBean { userid = Other, positionindex = 20, positionindex1 = 24 });
            Assert.Equal((20, 24), (Builder(gc, 0).playerChooseIndex, Builder(gc, 1).playerChooseIndex));

            // A move and a build; the build refused for want of first floors is undone and offered again.
            Deliver(ReceiveMessageType.MessageType_PRE_MOVE, new PlayerBean { userid = Me, possibleindexmap = new Dictionary<string, List<int>> { { "6", new List<int> { 11, 12 } } } });
            // Possible moves are keyed by the source desk as a string, so builder 3 on desk 6 may
            // go to 11 or 12; the MOVE message names both ends.
            Click("Root/players/3", 0.1f);
            Click("Root/desk/12");
            JsonData move = Sent(ReceiveMessageType.MessageType_MOVE);
            Assert.Equal((6, 12), ((int)move["fromindex"], (int)move["positionindex"]));
            Deliver(ReceiveMessageType.MessageType_PRE_BUILD, new PlayerBean { userid = Me, selectedindex = 12, possibleindexmap = new Dictionary<string, List<int>> { { "12", new List<int> { 13, 17 } } }, floor1count = 22 });
            // The build shows at once: desk 13 rises to floor 1 before the server answers. The
            // refusal takes that floor back, and the build step is offered again.
            Click("Root/desk/13");
            Assert.Equal(13, (int)Sent(ReceiveMessageType.MessageType_BUILD)["positionindex"]);
            Assert.Equal(1, Desk(gc, 13).bean.floor);
            Deliver(ReceiveMessageType.MessageType_ACTION_REFUSE, new SynData { userid = Me, message = "第一层建筑数量不足" });
            Assert.Equal(0, Desk(gc, 13).bean.floor);
            Assert.Equal("请选择一片区域建造建筑", Hint(gc));

            // The other player's move is shown; the user gives up; the result.
            Deliver(ReceiveMessageType.MessageType_MOVE, new PlayerBean { userid = Other, fromindex = 20, positionindex = 15 });
            // The other player's move from desk 20 carries builder 0, which stood there, to desk
            // 15.
            Assert.Equal(15, Builder(gc, 0).playerChooseIndex);
            // The give-up button is the child of the same name inside btn_giveUp.
            Click("Root/btn_giveUp/btn_giveUp");
            Assert.Equal(Me, (int)Sent(ReceiveMessageType.MessageType_USER_GIVE_UP)["userid"]);
            // The other player is ranked 0 and the user second with -2, so the losing view shows.
            // 3725 seconds make 1 hour, 2 minutes and 5 seconds, followed by the 3 of countor.
            Deliver(ReceiveMessageType.MessageType_GAME_OVER, new GameOverData
            {
                gamecosttime = 3725, countor = 3,
                playerlist = new List<GameResultPlayerBean> { new GameResultPlayerBean { userid = Other, sortnum = 0 }, new GameResultPlayerBean { userid = Me, sortnum = 1, standings = -2 } },
            });
            Assert.Equal("本局游戏历时1小时2分钟5秒3轮次", gc.gamecoastTime.GetComponent<Text>().text);
            Assert.True(gc.btn_lose.activeSelf);
        });
    }

    [Fact]
    public void BuildersMoveOneStepClimbOneFloorAndBuildUpToACap()
    {
        Logged(() =>
        {
            GameControl gc = SingleAfterSetup();
            // Floors are set on the desk data directly. Builder 0 stands on desk 12 and builder 1
            // on desk 13.
            Desk(gc, 6).bean.floor = 2;
            Desk(gc, 7).bean.floor = 1;
            // From the ground (desk 12): free neighbours up to the first floor; not two floors up, not a far desk.
            Click("Root/players/0", 0.1f);
            // Desk 12's neighbours are 6, 7, 8, 11, 13, 16, 17 and 18. Desk 6 is two floors up and
            // 13 holds builder 1; 18 is also left out, so a builder stands there too.
            Assert.Equal(new[] { 7, 8, 11, 16, 17 }, Enumerable.Range(0, 25).Where(i => Desk(gc, i).canPut));
            // A click on a desk that is not offered leaves the builder where it was.
            Click("Root/desk/6");
            Assert.Equal(12, Builder(gc, 0).playerChooseIndex);
            Click("Root/desk/7");
            Assert.Equal(PlayerState.onFirstFloor, Builder(gc, 0).state);
            // A build raises a neighbour by one floor.
            Click("Root/desk/6", 3);
            // From desk 7 the builder built on neighbour 6, raising it from 2 to 3; the three
            // seconds covered the robot's turn.
            Assert.Equal(3, Desk(gc, 6).bean.floor);
            // From the first floor the third is out of reach; a build on the third floor caps it.
            Click("Root/players/0", 0.1f);
            // From the first floor, desk 6 at floor 3 is two floors up and so is not offered.
            Assert.False(Desk(gc, 6).canPut);
            // Moving to desk 8 and building on desk 2 only passes a turn; the builder then returns
            // to desk 7 and builds on desk 6 again.
            Click("Root/desk/8");
            Click("Root/desk/2", 3);
            Click("Root/players/0", 0.1f);
            Click("Root/desk/7");
            Click("Root/desk/6", 3);
            // A build on a third floor sets iscap and leaves the floor count at 3.
            Assert.True(Desk(gc, 6).bean.iscap);
            Assert.Equal(3, Desk(gc, 6).bean.floor);
        });
    }

    [Fact]
    public void ReachingTheThirdFloorWins()
    {
        Logged(() =>
        {
            GameControl gc = SingleAfterSetup();
            // The builder's state, not the desk under it, decides how high it may climb: builder 0
            // stands on ground desk 12, yet with onSecondFloor it may step onto the third floor at
            // desk 7.
            Desk(gc, 7).bean.floor = 3;
            Builder(gc, 0).state = PlayerState.onSecondFloor;
            Click("Root/players/0", 0.1f);
            Click("Root/desk/7");
            Assert.Equal("你赢了", Result(gc));

            // The robot wins the same way.
            gc = SingleAfterSetup();
            // In a fresh scene desks 16 and 17 are raised to the third floor and the robot's
            // builders 2 and 3 are set to the second floor. The user's move from 13 to 9 and build
            // on 3 hand the turn over, and the robot wins.
            Desk(gc, 16).bean.floor = 3;
            Desk(gc, 17).bean.floor = 3;
            Builder(gc, 2).state = PlayerState.onSecondFloor;
            Builder(gc, 3).state = PlayerState.onSecondFloor;
            Click("Root/players/1", 0.1f);
            Click("Root/desk/9");
            Click("Root/desk/3", 3);
            Assert.Equal("电脑赢了", Result(gc));
        });
    }

    // The user's builders stand on desks 0 (ground) and 6 (first floor), the other player's on 7 and 24; it is the other's turn.
    static GameControl OnlineInPlay(int code = 0, PlayerBean step = null)
    {
        // DATA_SYN rebuilds a game in progress: desk 7 has three floors and a cap, and desk 12
        // three floors without one. currentCode and currentCodeData resume a pending step; by
        // default the code is 0 with the other player's id.
        GameControl gc = Load("online");
        Deliver(ReceiveMessageType.MessageType_DATA_SYN, new SynData
        {
            players = Players(), gameData = Board((0, 0, Me, false), (6, 1, Me, false), (7, 3, -1, true), (12, 3, -1, false), (20, 0, Other, false), (24, 0, Other, false)),
            floor1count = 21, floor2count = 18, floor3count = 14, capcount = 14, currentCode = code, currentCodeData = step ?? new PlayerBean { userid = Other }, delay = 20,
        });
        return gc;
    }

    [Fact]
    public void ResyncRebuildsTheBoardAndResumesTheStep()
    {
        Logged(() =>
        {
            // Code 18 with a move map for desk 6 resumes the user's move, as the MOVE sent below
            // shows.
            GameControl gc = OnlineInPlay(18, new PlayerBean { userid = Me, possibleindexmap = new Dictionary<string, List<int>> { { "6", new List<int> { 11 } } } });
            // Desks 6, 7 and 12, the ones with floors, are exactly those whose first child holds
            // one piece. Each of desk 7's first four children holds one, for its three floors and
            // the cap.
            Assert.Equal(new[] { 6, 7, 12 }, Enumerable.Range(0, 25).Where(i => gc.desk[i].transform.childCount > 0 && gc.desk[i].transform.GetChild(0).childCount == 1));
            Assert.Equal(4, Enumerable.Range(0, 4).Count(k => gc.desk[7].transform.GetChild(k).childCount == 1));
            // The builder on the rebuilt first floor takes the onFirstFloor state.
            Assert.Equal((6, PlayerState.onFirstFloor), (Builder(gc, 3).playerChooseIndex, Builder(gc, 3).state));
            Assert.Equal((20, 24), (Builder(gc, 0).playerChooseIndex, Builder(gc, 1).playerChooseIndex));
            Click("Root/players/3", 0.1f);
            Click("Root/desk/11");
            Assert.Equal(11, (int)Sent(ReceiveMessageType.MessageType_MOVE)["positionindex"]);
            // A cap on the rebuilt third floor, refused for want of caps, takes the cap alone away.
            Deliver(ReceiveMessageType.MessageType_PRE_BUILD, new PlayerBean { userid = Me, selectedindex = 11, possibleindexmap = new Dictionary<string, List<int>> { { "11", new List<int> { 12 } } }, capcount = 14 });
            // Building on desk 12, already at three floors, caps it. The refusal removes only the
            // cap, so the floor stays 3 and the piece under child 2 remains.
            Click("Root/desk/12");
            Assert.True(Desk(gc, 12).bean.iscap);
            Deliver(ReceiveMessageType.MessageType_ACTION_REFUSE, new SynData { userid = Me, message = "已经没有屋顶了" });
            Assert.Equal((3, false, 1), (Desk(gc, 12).bean.floor, Desk(gc, 12).bean.iscap, gc.desk[12].transform.GetChild(2).childCount));
        });
    }

    [Fact]
    public void GodPowersSendTheirChoices()
    {
        Logged(() =>
        {
            GameControl gc = OnlineInPlay();
            // Card 48: the move the server holds in godaction is played when the user uses the card.
            PlayerBean godMove = new PlayerBean { userid = Me, usedgodcard = 48, possibleindexmap = new Dictionary<string, List<int>> { { "6", new List<int> { 18 } } } };
            // The PRE_MOVE carries the card's alternative step in godaction: the plain move from
            // desk 6 goes to 11, the card's move to 18.
            Deliver(ReceiveMessageType.MessageType_PRE_MOVE, new PlayerBean
            {
                userid = Me, onceonly = true, possibleindexmap = new Dictionary<string, List<int>> { { "6", new List<int> { 11 } } },
                godaction = new ReceiveMessageBean { code = ReceiveMessageType.MessageType_PRE_MOVE, body = JsonMapper.ToJson(godMove), fromserver = true },
            });
            // The skill button switches to the godaction move, so desk 18 is offered, and the MOVE
            // sent carries the card id under extra.
            Click("Root/btn_useSkill/btn_useSkill");
            Click("Root/players/3", 0.1f);
            Click("Root/desk/18");
            JsonData move = Sent(ReceiveMessageType.MessageType_MOVE);
            Assert.Equal((18, 48), ((int)move["positionindex"], (int)move["extra"]["usedgodcard"]));

            // Card 54: caps on two desks, with two caps left.
            Deliver(ReceiveMessageType.MessageType_PRE_USE_GOD_CARD, new PlayerBean { userid = Me, usedgodcard = 54 });
            // Using card 54 sends isusegodcard true. The server then offers caps under key -1,
            // which names no builder's desk.
            Click("Root/btn_useSkill/btn_useSkill");
            Assert.True((bool)Sent(ReceiveMessageType.MessageType_USE_GOD_CARD)["isusegodcard"]);
            Deliver(ReceiveMessageType.MessageType_PRE_BUILD_CAP, new PlayerBean { userid = Me, capcount = 2, possibleindexmap = new Dictionary<string, List<int>> { { "-1", new List<int> { 3, 4, 9 } } } });
            // Two caps are allowed, so both clicks are collected and sent together as
            // positionindexs.
            Click("Root/desk/3");
            Click("Root/desk/4");
            Assert.Equal("[3,4]", Sent(ReceiveMessageType.MessageType_BUILD_CAP)["positionindexs"].ToJson());
            Assert.True(Desk(gc, 3).bean.iscap && Desk(gc, 4).bean.iscap);

            // Card 53: the other's builder is sent to a corner.
            Deliver(ReceiveMessageType.MessageType_PRE_MOVE_OTHER, new PlayerBean { userid = Me, usedgodcard = 53, possibleindexmap = new Dictionary<string, List<int>> { { "20", new List<int> { 0, 4 } } } });
            // Map key 20 is the desk of the other player's builder 0; clicking that builder and
            // then desk 4 sends one moveinfo.
            Click("Root/players/0", 0.1f);
            Click("Root/desk/4");
            Assert.Equal("[{\"fromindex\":20,\"positionindex\":4}]", Sent(ReceiveMessageType.MessageType_MOVE_OTHER)["moveinfos"].ToJson());

            // Card 55: the other's builder that the user clicks leaves the game.
            Deliver(ReceiveMessageType.MessageType_PRE_USE_GOD_CARD, new PlayerBean { userid = Me, usedgodcard = 55 });
            Click("Root/btn_useSkill/btn_useSkill");
            // Builder 0's desk is read at run time, because the move to desk 4 was only sent and
            // never confirmed. Clicking builder 1 on desk 24 removes it: the builder is hidden and
            // desk 24 no longer holds a role, while builder 0's desk still does.
            Deliver(ReceiveMessageType.MessageType_PRE_REMOVE_BUILDER, new PlayerBean { userid = Me, possibleremoveindexs = new List<int> { Builder(gc, 0).playerChooseIndex, 24 } });
            Click("Root/players/1");
            Assert.Equal(24, (int)Sent(ReceiveMessageType.MessageType_REMOVE_BUILDER)["positionindex"]);
            Assert.False(gc.players[1].activeSelf);
            Assert.Equal((false, true), (Desk(gc, 24).hasRole, Desk(gc, Builder(gc, 0).playerChooseIndex).hasRole));
        });
    }

    [Fact]
    public void StaleRelayedAndOwnMessagesAreLeftAndTheNextOneIsApplied()
    {
        Logged(() =>
        {
            // Timestamp 5 is applied. Timestamp 4 is older and left. Timestamp 6 is the user's own
            // move relayed back and left, and timestamp 7 is not from the server and left. So
            // builder 0 is on 15 and the user's builder 2 still on 0.
            GameControl gc = OnlineInPlay();
            Deliver(ReceiveMessageType.MessageType_MOVE, new PlayerBean { userid = Other, fromindex = 20, positionindex = 15 }, 5);
            Deliver(ReceiveMessageType.MessageType_MOVE, new PlayerBean { userid = Other, fromindex = 15, positionindex = 10 }, 4);
            Deliver(ReceiveMessageType.MessageType_MOVE, new PlayerBean { userid = Me, isrelay = true, fromindex = 0, positionindex = 1 }, 6);
            Deliver(ReceiveMessageType.MessageType_MOVE, new PlayerBean { userid = Other, fromindex = 15, positionindex = 10 }, 7, false);
            Assert.Equal((15, 0), (Builder(gc, 0).playerChooseIndex, Builder(gc, 2).playerChooseIndex));
            // The next newer message, 8, is applied again: builder 1 moves from 24 to 23.
            Deliver(ReceiveMessageType.MessageType_MOVE, new PlayerBean { userid = Other, fromindex = 24, positionindex = 23 }, 8);
            Assert.Equal(23, Builder(gc, 1).playerChooseIndex);
        });
    }
}
