/*
 * Drives the CatanIsland scene in single, guide and online modes by clicking object paths through
 * EngineHost and advancing its clock, with UnityEngine.Random seeded so boards and dice repeat. In
 * single play, PlayMyPart and MyTurn act for the human by clicking the first control that accepts
 * a click, and Roll picks a seed that yields the wanted dice. Board objects on layer 0 are the
 * ones the game has lit for clicking. Online tests build server messages with Deliver, read the
 * client's replies from GameServerRelay.Sent through LastSent, and check the captured log text.
 * One test checks the board tables of MapPropertys directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatanIsland;
using LitJson;
using UnityEngine;
using Xunit;
using static Output;

/// <summary>CatanIsland, loaded as the start loads it.</summary>
public class CatanIslandTests
{
    /// <summary>
    /// This is the confirm button that completes each pick of a spot, road or hex.
    /// </summary>
    const string Sure = "Root/view_Sure/view_Sure/Btn_Sure";

    /// <summary>
    /// The seed is set after loading, so random draws made by the game from then on repeat from run
    /// to run. The record of sent messages is cleared so that only the test's own traffic remains.
    /// </summary>
    static GameControl Load(string mode, int seed = 1)
    {
        GameObject root = SceneLoader.Load("CatanIsland", mode, out string error);
        Assert.Null(error);
        UnityEngine.Random.InitState(seed);
        GameServerRelay.Sent.Clear();
        return root.GetComponent<GameControl>();
    }

    // Clicks the first object of the board layer that the game has lit (put in the raycast).
    static bool ClickLit(string layer, int count)
    {
        // The indices run from 0 to count - 1 under Root/layer/layer/. The counts used (54 spots,
        // 72 roads, 19 hexes) match the MapPropertys tables.
        for (int i = 0; i < count; i++)
            if (EngineHost.Click("Root/" + layer + "/" + layer + "/" + i))
                return true;
        return false;
    }

    // The human's part of a single game: confirm, discard, place what is lit, roll, build what he can, end the turn.
    static void PlayMyPart(GameControl gc, bool roll = true)
    {
        string choose = "Root/chooseResourceControl/chooseResourceControl/";
        // While the discard view is open, chooseMax picks are made and then confirmed. Nothing
        // else is done that step.
        if (gc.chooseResourceControl.gameObject.activeSelf)
        {
            CatanPlayerControl me = gc.playerControls[gc.meSeat];
            // Index 0 is a placeholder so that the indices 1 to 5 line up with the Res_ button
            // names.
            int[] held = { 0, me.wood, me.brick, me.sheep, me.rice, me.stone };
            for (int n = 0; n < gc.chooseResourceControl.chooseMax; n++)
            {
                // Each pick takes the type with the most cards left in this local copy, and
                // OrderByDescending keeps the lowest type on a tie. With wood 3 and brick 1 and
                // two picks, both picks take wood (3 becomes 2, which still beats 1).
                int most = Enumerable.Range(1, 5).OrderByDescending(t => held[t]).First();
                held[most]--;
                EngineHost.Click(choose + "Res_" + most);
            }
            EngineHost.Click(choose + "Btn_Sure");
            return;
        }
        // The || chain stops at the first accepted click, in this order: confirm, a lit spot, road
        // or hex, then dice, upgrade, build, road. When roll is false it returns before the dice,
        // so the turn is never ended.
        if (EngineHost.Click(Sure) || ClickLit("BuildsLayer", 54) || ClickLit("RoadsLayer", 72) || ClickLit("ResourcesLayer", 19) || !roll
            || EngineHost.Click("Root/Btn_Dice/Btn_Dice") || EngineHost.Click("Root/Btn_levelUpBuild/Btn_levelUpBuild")
            || EngineHost.Click("Root/Btn_build/Btn_build") || EngineHost.Click("Root/Btn_road/Btn_road"))
            return;
        // The turn is ended only when nothing above accepted a click.
        EngineHost.Click("Root/Btn_FinishAction/Btn_FinishAction");
    }

    [Fact]
    public void SingleGameIsPlayedToTenPoints()
    {
        string log = Logged(output =>
        {
            GameControl gc = Load("single");
            for (int second = 0; second < 6000 && !output.ToString().Contains("game over ("); second++)
            {
                EngineHost.Step(1);
                PlayMyPart(gc);
            }
            // Some player must have reached an allScore of 10.
            Assert.Contains(gc.playerControls, p => p.allScore >= 10);
        });
        Assert.Contains("game over (local", log);
    }

    // A single game played to the user's first turn after the setup, ready to roll.
    static GameControl MyTurn()
    {
        GameControl gc = Load("single");
        // This allows at most 120 seconds. Setup placements are made without rolling, until the
        // dice button is both shown and clickable on the user's turn.
        for (int second = 0; second < 120 && !(gc.turnSeat == gc.meSeat && gc.Btn_Dice.gameObject.activeSelf && gc.Btn_Dice.interactable); second++)
        {
            EngineHost.Step(1);
            PlayMyPart(gc, false);
        }
        Assert.True(gc.Btn_Dice.interactable);
        return gc;
    }

    // Rolls the dice with a seed that makes (or does not make) a 7.
    static void Roll(bool seven)
    {
        // Seeds 1, 2 and so on are tried, each drawing two dice from Range(1, 7), which gives 1 to
        // 6. The search stops at the first seed whose sum is or is not 7, as asked.
        int seed = 0;
        do
        {
            UnityEngine.Random.InitState(++seed);
        } while ((UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7) == 7) != seven);
        // Re-seeding repeats those two draws, provided the game draws its two dice first after the
        // click.
        UnityEngine.Random.InitState(seed);
        Assert.True(EngineHost.Click("Root/Btn_Dice/Btn_Dice"));
        EngineHost.Step(6);
    }

    /// <summary>
    /// The argument order matches Held: wood, brick, sheep, rice, stone.
    /// </summary>
    static void Give(CatanPlayerControl player, int wood, int brick, int sheep, int rice, int stone)
    {
        player.wood = wood;
        player.brick = brick;
        player.sheep = sheep;
        player.rice = rice;
        player.stone = stone;
    }

    static int[] Held(CatanPlayerControl p) => new[] { p.wood, p.brick, p.sheep, p.rice, p.stone };

    /// <summary>
    /// Both clicks must be accepted; the steps then let the action take effect.
    /// </summary>
    static void ClickAndSure(string path, float seconds = 5)
    {
        Assert.True(EngineHost.Click(path));
        Assert.True(EngineHost.Click(Sure));
        EngineHost.Step(seconds);
    }

    [Fact]
    public void GuideScriptRunsToItsWin()
    {
        string log = Logged(output =>
        {
            GameControl gc = Load("guide");
            EngineHost.Step(1);
            // The guide follows a fixed path: roll, road 41, settlement on spot 28, then an
            // upgrade of 28 and a card bought. After that, seat 0 holds no resources.
            Assert.True(EngineHost.Click("Root/Btn_Dice/Btn_Dice"));
            EngineHost.Step(6);
            Assert.True(EngineHost.Click("Root/Btn_road/Btn_road"));
            ClickAndSure("Root/RoadsLayer/RoadsLayer/41", 6);
            Assert.True(EngineHost.Click("Root/Btn_build/Btn_build"));
            ClickAndSure("Root/BuildsLayer/BuildsLayer/28");
            Assert.True(EngineHost.Click("Root/Btn_levelUpBuild/Btn_levelUpBuild"));
            ClickAndSure("Root/BuildsLayer/BuildsLayer/28");
            Assert.True(EngineHost.Click("Root/Btn_BuyCard/Btn_BuyCard"));
            Assert.True(EngineHost.Click(Sure));
            EngineHost.Step(8);
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Held(gc.playerControls[0]));
        });
        // Roads 24, 34, 41, 50, 56 and 57 make the longest road.
        Assert.Contains("你获得了最长道路标记", log);
        Assert.Contains("game over (local, 0, ", log);
        // Seat 0, named Me, ends the game with 10 points.
        Assert.Contains("  0 Me 10", log);
    }

    [Fact]
    public void BoardLinksMatchThePortsAndTheAngles()
    {
        MapPropertys map = new MapPropertys();
        // There are 19 hexes, 54 spots and 72 roads.
        Assert.Equal(19, map.buildsForPice.Length);
        Assert.Equal(54, map.buildsForBuild.Length);
        Assert.Equal(72, map.buildForRoadLeft.Length);
        // Each port's two spots are neighbours.
        foreach (int[] port in new[] { new[] { 0, 3 }, new[] { 1, 5 }, new[] { 10, 15 }, new[] { 11, 16 }, new[] { 26, 32 }, new[] { 38, 43 }, new[] { 42, 46 }, new[] { 48, 52 }, new[] { 50, 53 } })
            Assert.Contains(port[1], map.buildsForBuild[port[0]]);
        // Road 41 joins spots 28 and 34; the centre hex touches six spots, a corner spot one hex.
        Assert.Equal(new[] { 28, 34 }, new[] { map.buildForRoadLeft[41], map.buildForRoadRight[41] });
        Assert.Equal(6, map.buildsForPice[9].Count);
        Assert.Single(map.picesForBuild[0]);
        // Road 0 links to road 6 at its left end and to road 1 at its right end.
        Assert.Equal(new[] { 6 }, map.roadsForRoadLeft[0]);
        Assert.Equal(new[] { 1 }, map.roadsForRoadRight[0]);
    }

    [Fact]
    public void SetupLightsOnlySpotsClearOfBuildingsAndThenTheirRoads()
    {
        Logged(output =>
        {
            GameControl gc = Load("single");
            // Steps go on until, during the user's setup turn, any spot has been lit.
            for (int second = 0; second < 60 && !(gc.turnSeat == gc.meSeat && gc.buildControls.Any(b => b.gameObject.layer == 0)); second++)
                EngineHost.Step(1);
            List<BuildControl> lit = gc.buildControls.Where(b => b.gameObject.layer == 0).ToList();
            Assert.NotEmpty(lit);
            // A spot is lit exactly when neither it nor any neighbouring spot has an owner
            // (playerSeat -1).
            Assert.All(gc.buildControls, b => Assert.Equal(b.playerSeat == -1 && b.buildControls.All(n => n.playerSeat == -1), lit.Contains(b)));
            BuildControl spot = lit[0];
            ClickAndSure("Root/BuildsLayer/BuildsLayer/" + gc.buildControls.IndexOf(spot), 3);
            Assert.Equal(gc.meSeat, spot.playerSeat);
            // After the settlement is placed, the lit roads are exactly that spot's roads, in the
            // same order.
            Assert.Equal(spot.roadControls, gc.roadControls.Where(r => r.gameObject.layer == 0));
        });
    }

    [Fact]
    public void RoadSettlementAndCityCostWhatTheyShould()
    {
        Logged(output =>
        {
            GameControl gc = MyTurn();
            CatanPlayerControl me = gc.playerControls[gc.meSeat];
            // These are just enough for one road, one settlement and one city. The holdings are
            // read after the roll, so whatever the roll pays does not count in the costs below.
            Give(me, 2, 2, 1, 3, 3);
            Roll(false);
            int[] held = Held(me);
            int score = me.score;
            Assert.True(EngineHost.Click("Root/Btn_road/Btn_road"));
            // A lit road that leads to a spot clear of buildings.
            RoadControl road = gc.roadControls.First(r => r.gameObject.layer == 0 && new[] { r.leftBuildControl, r.rightBuildControl }.Any(b => gc.JudgeCanBuild(gc.meSeat, b) || b.playerSeat == -1 && b.buildControls.All(n => n.playerSeat == -1)));
            ClickAndSure("Root/RoadsLayer/RoadsLayer/" + gc.roadControls.IndexOf(road));
            // The differences are counted from the same base each time: the road costs 1 wood and
            // 1 brick, the settlement adds 1 of each of wood, brick, sheep and rice, and the city
            // adds 2 rice and 3 stone.
            Assert.Equal(new[] { 1, 1, 0, 0, 0 }, held.Zip(Held(me), (a, b) => a - b));
            Assert.True(EngineHost.Click("Root/Btn_build/Btn_build"));
            ClickAndSure("Root/BuildsLayer/BuildsLayer/" + gc.buildControls.FindIndex(b => b.gameObject.layer == 0));
            Assert.Equal(new[] { 2, 2, 1, 1, 0 }, held.Zip(Held(me), (a, b) => a - b));
            Assert.True(EngineHost.Click("Root/Btn_levelUpBuild/Btn_levelUpBuild"));
            ClickAndSure("Root/BuildsLayer/BuildsLayer/" + gc.buildControls.FindIndex(b => b.gameObject.layer == 0));
            Assert.Equal(new[] { 2, 2, 1, 3, 3 }, held.Zip(Held(me), (a, b) => a - b));
            // The two setup settlements plus the new one make three buildings, and one of them is
            // now a city. Together they add 2 to the score.
            Assert.Equal(new[] { 3, 2, 1 }, new[] { me.Builded1Num + me.Builded2Num, me.Builded1Num, me.Builded2Num });
            Assert.Equal(score + 2, me.score);
        });
    }

    [Fact]
    public void BankTakesFourTwoOrThreeByThePorts()
    {
        Logged(output =>
        {
            GameControl gc = MyTurn();
            Roll(false);
            CatanPlayerControl me = gc.playerControls[gc.meSeat];
            // With no ports, 3 wood cannot pay (-1) and 4 wood pay at 4. Port 6 lowers the rate to
            // 3, port 1 lowers it for type 1 to 2, and brick (type 2), with none held, stays at
            // -1.
            me.reachPorts.Clear();
            Give(me, 3, 0, 0, 0, 0);
            Assert.Equal(-1, gc.JudgeBuyResourcePayNum(gc.meSeat, 1));
            me.wood = 4;
            Assert.Equal(4, gc.JudgeBuyResourcePayNum(gc.meSeat, 1));
            me.reachPorts.Add(6);
            Assert.Equal(3, gc.JudgeBuyResourcePayNum(gc.meSeat, 1));
            me.reachPorts.Add(1);
            Assert.Equal(2, gc.JudgeBuyResourcePayNum(gc.meSeat, 1));
            Assert.Equal(-1, gc.JudgeBuyResourcePayNum(gc.meSeat, 2));

            string bank = "Root/buyResourceControl/buyResourceControl/";
            Assert.True(EngineHost.Click("Root/Btn_Bank/Btn_Bank"));
            EngineHost.Frame();
            // Brick cannot be paid, so its button refuses the click. Two wood then buy one stone
            // (Buy_5), leaving 2 wood and 1 stone.
            Assert.False(EngineHost.Click(bank + "Pay_2"));
            Assert.True(EngineHost.Click(bank + "Pay_1") && EngineHost.Click(bank + "Buy_5") && EngineHost.Click(bank + "Btn_Sure"));
            EngineHost.Step(3);
            Assert.Equal(new[] { 2, 0, 0, 0, 1 }, Held(me));
        });
    }

    [Fact]
    public void SevenMakesTheRichDiscardHalfAndTheRobberMove()
    {
        Logged(output =>
        {
            GameControl gc = MyTurn();
            CatanPlayerControl me = gc.playerControls[gc.meSeat];
            // There are three seats, so the robot is the next seat round the table.
            CatanPlayerControl robot = gc.playerControls[(gc.meSeat + 1) % 3];
            Give(me, 5, 4, 0, 0, 0);
            Give(robot, 0, 0, 8, 0, 0);
            int robber = gc.RobberPosition;
            Roll(true);
            // On a seven the robot's 8 cards drop to 4, and the user's 9 cards call for 4 to be
            // given up.
            Assert.Equal(4, robot.ResourceCount);
            Assert.Equal(4, gc.chooseResourceControl.chooseMax);
            string choose = "Root/chooseResourceControl/chooseResourceControl/";
            // There are five clicks on brick but only four brick are held, and the result shows
            // all four going and the wood kept.
            for (int i = 0; i < 5; i++)
                EngineHost.Click(choose + "Res_2");
            Assert.True(EngineHost.Click(choose + "Btn_Sure"));
            EngineHost.Step(2);
            Assert.Equal(new[] { 5, 0, 0, 0, 0 }, Held(me));
            // The robber may go to any hex but its own.
            Assert.Equal(18, gc.piceCoontrols.Count(p => p.gameObject.layer == 0));
            Assert.Equal(2, gc.piceCoontrols[robber].gameObject.layer);
            int to = gc.piceCoontrols.FindIndex(p => p.gameObject.layer == 0);
            ClickAndSure("Root/ResourcesLayer/ResourcesLayer/" + to, 3);
            Assert.Equal(to, gc.RobberPosition);
        });
    }

    [Fact]
    public void ThirdKnightTakesTheMostKnightsFlag()
    {
        Logged(output =>
        {
            GameControl gc = MyTurn();
            Roll(false);
            CatanPlayerControl me = gc.playerControls[gc.meSeat];
            // With two knights already played, playing this knight makes three.
            me.riderNum = 2;
            me.cards.Add(new CatanIsland.CardBean { cardType = 5, canUse = true });
            me.cards.Add(new CatanIsland.CardBean { cardType = 2, canUse = true });
            int score = me.score;
            Assert.True(EngineHost.Click("Root/Btn_UseCards/Btn_UseCards"));
            EngineHost.Frame();
            string view = "Root/useCardControl/useCardControl/";
            // The type-5 card refuses the click and the type-2 card is played.
            Assert.False(EngineHost.Click(view + "Card_0"));
            Assert.True(EngineHost.Click(view + "Card_1") && EngineHost.Click(view + "Btn_Sure"));
            EngineHost.Step(4);
            Assert.Equal(3, me.riderNum);
            // The score rises by 2 and allScore by 3. Only the played card leaves the hand.
            Assert.Equal(score + 2, me.score);
            Assert.Equal(score + 3, me.allScore);
            Assert.Single(me.cards);
            // The knight moves the robber.
            Assert.Equal(18, gc.piceCoontrols.Count(p => p.gameObject.layer == 0));
        });
    }

    static void Deliver(ResponseCode code, object body, float seconds = 3)
    {
        // The body is serialized on its own and placed as a JSON string inside the message.
        GameServerRelay.Deliver(JsonMapper.ToJson(new MessageBaseBean { code = (int)code, body = JsonMapper.ToJson(body), fromserver = true }));
        EngineHost.Step(seconds);
    }

    /// <summary>
    /// The board is fixed, one entry per hex from 0 to 18. Hex 9 has 0 for both terrain and number,
    /// and the robber starts there.
    /// </summary>
    static readonly int[] Terrain = { 1, 4, 3, 5, 2, 5, 1, 4, 3, 0, 4, 5, 1, 4, 2, 3, 2, 3, 1 };
    static readonly int[] Numbers = { 5, 10, 8, 2, 9, 11, 4, 6, 4, 0, 3, 11, 3, 5, 6, 12, 8, 10, 9 };
    static List<PiceBean> Hexes() => Enumerable.Range(0, 19).Select(i => new PiceBean { hexagonIndex = i, hexagonResource = Terrain[i], diceResourceNum = Numbers[i] }).ToList();

    static PlayerActionBean LastSent()
    {
        // Only the last outgoing message is parsed, and it must be a UserGameAction.
        MessageBaseBean sent = JsonMapper.ToObject<MessageBaseBean>(GameServerRelay.Sent.Last());
        Assert.Equal((int)RequestCode.UserGameAction, sent.code);
        return JsonMapper.ToObject<PlayerActionBean>(sent.body);
    }

    [Fact]
    public void OnlineBroadcastsDriveTheBoardAndMovesAreSent()
    {
        string log = Logged(output =>
        {
            GameControl gc = Load("online");
            // The server's robot acting for this seat before the client posted anything needs no recover.
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 1001, seatNum = 0, actionType = 10, isRobot = true, hasPost = true }, 0.1f);
            // A robot move for this seat before the client has posted anything must send nothing.
            Assert.Empty(GameServerRelay.Sent);
            Deliver(ResponseCode.StartGame, new MapBean { resourceAndIndex = Hexes() });
            Assert.Equal(9, gc.RobberPosition);
            // JudgeBuild for seat 0 lets the user place the setup settlement on spot 16.
            Deliver(ResponseCode.GameAction, new ServerPlayerActionBean { actionType = (int)CatanIsland.PlayerActionState.JudgeBuild, nextSeatNum = 0, leftTime = 30 }, 1);
            ClickAndSure("Root/BuildsLayer/BuildsLayer/16", 3);
            // LastSent parses the same message three times; it must carry action 1, spot 16 and
            // the user's id.
            Assert.Equal(new[] { 1, 16, 1001 }, new[] { LastSent().actionType, LastSent().position, LastSent().playerId });
            // The building appears only when the server's broadcast confirms it.
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 1001, seatNum = 0, actionType = 1, position = 16 });
            Assert.Equal(1, gc.playerControls[0].Builded1Num);

            // Another player's second setup settlement pays him, not the seat whose turn the client last saw.
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 2002, seatNum = 1, actionType = 1, position = 40 });
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 2002, seatNum = 1, actionType = 1, position = 36 }, 5);
            Assert.Equal(1, gc.buildControls[36].playerSeat);
            // After the second settlement on spot 36, seat 1 holds 3 resources.
            Assert.Equal(3, gc.playerControls[1].ResourceCount);
            // His road leaves the user's count of roads left as it was.
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 2002, seatNum = 1, actionType = 2, position = 50 });
            Assert.Equal("15", gc.text_roadNum.text);

            Deliver(ResponseCode.GameAction, new ServerPlayerActionBean { actionType = (int)CatanIsland.PlayerActionState.NormalAction, nextSeatNum = 0, leftTime = 30 }, 1);
            Assert.True(EngineHost.Click("Root/Btn_Dice/Btn_Dice"));
            // Rolling only sends action 11; the dice come back in a broadcast.
            Assert.Equal(11, LastSent().actionType);
            // Dice 2 + 4: hex 7 (rice, 6) pays the settlement on 16.
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 1001, seatNum = 0, actionType = 11, dices = new List<int> { 2, 4 } }, 6);
            Assert.Equal(1, gc.playerControls[0].rice);
            Assert.True(EngineHost.Click("Root/Btn_FinishAction/Btn_FinishAction"));
            // Ending the turn sends action 10.
            Assert.Equal(10, LastSent().actionType);

            // The server's robot played for this seat after it had posted a move: the client asks for the game as it stands.
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 1001, seatNum = 0, actionType = 10, isRobot = true, hasPost = true });
            // Here the client sends code 309 with its player id.
            Assert.Equal("{\"code\":309,\"body\":\"{\\\"playerId\\\":1001}\"}", GameServerRelay.Sent.Last());
            Deliver(ResponseCode.GameOver, new GameOverBean { winnerId = 2002, playerlist = new List<GameOverPlayerBean> { new GameOverPlayerBean { playerId = 2002, score = 10 }, new GameOverPlayerBean { playerId = 1001, score = 3 }, new GameOverPlayerBean { playerId = 2003, score = 2 } } });
        });
        Assert.Contains("game over (online", log);
    }

    [Fact]
    public void TwoPlayerRoomOffersSurrender()
    {
        Logged(output =>
        {
            // The extra argument opens a room of two players.
            SceneLoader.Load("CatanIsland", "online", out _, 2);
            GameServerRelay.Sent.Clear();
            Assert.True(EngineHost.Click("Root/btn_surrender/btn_surrender"));
            Assert.True(EngineHost.Click("Root/view_SureSurrender/view_SureSurrender/Btn_Sure"));
            // Confirming sends exactly one message, code 310.
            Assert.Equal(new[] { "{\"code\":310,\"body\":\"{\\\"playerId\\\":1001}\"}" }, GameServerRelay.Sent);
        });
    }

    [Fact]
    public void ReconnectSnapshotReplacesTheBoard()
    {
        Logged(output =>
        {
            GameControl gc = Load("online");
            // The board is built first and a building is placed on spot 40, so the snapshot has
            // pieces to replace.
            Deliver(ResponseCode.StartGame, new MapBean { resourceAndIndex = Hexes() });
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 2002, seatNum = 1, actionType = 1, position = 40 });
            PlayerBean me = new PlayerBean { playerId = 1001, seatNum = 0, score = 1, useKnight = 1, road = new List<int> { 24 }, resource = new List<int> { 4, 4 }, village = new List<int> { 16 }, cards = new List<CatanIsland.CardBean> { new CatanIsland.CardBean { cardType = 2, canUse = true } } };
            PlayerBean other = new PlayerBean { playerId = 2002, seatNum = 1, score = 1, useKnight = 3, road = new List<int> { 50 }, village = new List<int> { 40 } };
            Deliver(ResponseCode.RecoverGame, new RecoverBean
            {
                playerId = 1001, currentSeatNum = 1, actionType = 12, leftTime = 20, robberStay = 9, cardsNum = 24, longestRoadSeatNum = -1, mostRiderSeatNum = 1,
                hexagonInfo = Hexes(), playerTableInfos = new List<PlayerBean> { me, other, new PlayerBean { playerId = 2003, seatNum = 2 } },
            });
            // The knights come from useKnight; the resource list {4, 4} becomes 2 rice.
            Assert.Equal(new[] { 1, 3 }, new[] { gc.playerControls[0].riderNum, gc.playerControls[1].riderNum });
            Assert.Equal(2, gc.playerControls[0].rice);
            Assert.Equal(new[] { 1, 1 }, new[] { gc.playerControls[0].Builded1Num, gc.playerControls[1].Builded1Num });
            // Each hex and spot 40 hold a single child after the snapshot, so pieces are not drawn
            // twice.
            Assert.All(gc.Pices, hex => Assert.Equal(1, hex.childCount));
            Assert.Equal(1, gc.buildControls[40].transform.childCount);
            Assert.Equal(1, gc.turnSeat);
            // The turn and the deck count come from currentSeatNum and cardsNum.
            Assert.Equal("24", gc.CardsNum.text);
        });
    }

    [Fact]
    public void AnotherPlayersRoadCardLaysTwoFreeRoads()
    {
        Logged(output =>
        {
            // The user has nothing on the board, so no road of his own could be laid.
            GameControl gc = Load("online");
            // Seat 1 starts with 1 wood, 1 brick, one road, one settlement and a type-1 card.
            PlayerBean other = new PlayerBean { playerId = 2002, seatNum = 1, score = 1, road = new List<int> { 50 }, village = new List<int> { 40 }, resource = new List<int> { 1, 2 }, cards = new List<CatanIsland.CardBean> { new CatanIsland.CardBean { cardType = 1, canUse = true } } };
            Deliver(ResponseCode.RecoverGame, new RecoverBean
            {
                playerId = 1001, currentSeatNum = 1, actionType = 12, robberStay = 9, cardsNum = 24, longestRoadSeatNum = -1, mostRiderSeatNum = -1,
                hexagonInfo = Hexes(), playerTableInfos = new List<PlayerBean> { new PlayerBean { playerId = 1001, seatNum = 0 }, other, new PlayerBean { playerId = 2003, seatNum = 2 } },
            });
            // Action 9 plays card 0, and the two road broadcasts that follow lay roads 56 and 57.
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 2002, seatNum = 1, actionType = 9, cardIndex = 0 });
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 2002, seatNum = 1, actionType = 2, position = 56 });
            Deliver(ResponseCode.UserActionBroadcast, new PlayerActionBean { playerId = 2002, seatNum = 1, actionType = 2, position = 57 });
            CatanPlayerControl player = gc.playerControls[1];
            // He ends with three roads and still has 1 wood and 1 brick, so the two roads cost
            // nothing.
            Assert.Equal(new[] { 3, 1, 1 }, new[] { player.RoadedNum, player.wood, player.brick });
        });
    }
}
