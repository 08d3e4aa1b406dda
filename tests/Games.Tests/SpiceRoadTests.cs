/*
 * These tests play Spice Road through the loaded scene. Start fakes the server's opening message
 * for an online game of three, Recv injects further room messages and then advances the engine
 * clock, and Sent decodes the last outgoing message. UI state is read through GameObject paths
 * under Root or Canvas, and clicks go through EngineHost. Most tests run inside Output.Logged,
 * which fails on any exception text the engine prints and returns the log so the player-facing
 * messages can be checked. The last group calls the table and card helpers directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Output;

/// <summary>Spice Road, loaded as the start loads it; online the server's part is played with room messages.</summary>
public class SpiceRoadTests
{
    /// <summary>
    /// Me is the user's seat panel, index 0 of the player list. Spices is the panel used to return
    /// spices after a 304 message.
    /// </summary>
    const string Me = "Root/panelPlayerList/0/";
    const string Spices = "Root/panelSpice/panelSpice/";

    /// <summary>
    /// Fails on any load error, then clears the capture so messages sent during loading do not
    /// count.
    /// </summary>
    static Spice_Game Load(string mode)
    {
        GameObject root = SceneLoader.Load("SpiceRoad", mode, out string error);
        Assert.Null(error);
        GameServerRelay.Sent.Clear();
        return root.GetComponent<Spice_Game>();
    }

    // An online game of three: the user holds 5 yellow, 3 red, 2 green, 2 brown, three cards in hand and one used.
    static Spice_Game Start()
    {
        Spice_Game game = Load("online");
        // The opening code 301 message seats the players by actionNo 0 to 2. The user holds 12
        // spices (5+3+2+2), two more than ten, which the return tests rely on. Player3 has no
        // score and no spices.
        Recv(301, "{'playerDatas':[{'userid':1001,'nickName':'Me','actionNo':0,'score':3,'spiceGroup':{'yellow_num':5,'red_num':3,'green_num':2,'brown_num':2},'traderCards':[1,2,10],'usedTraderCards':[20]},"
            + "{'userid':2002,'nickName':'Player2','actionNo':1,'score':4,'spiceGroup':{'yellow_num':3,'red_num':1},'traderCards':[1,2],'scoreCards':[46]},"
            + "{'userid':2003,'nickName':'Player3','actionNo':2,'traderCards':[1,2]}]}");
        return game;
    }

    static void Recv(int code, string body, float seconds = 0.1f)
    {
        // The body is written with single quotes for readability and swapped to double quotes. It
        // is wrapped as a server message, serialized with LitJson and delivered. The engine then
        // steps 0.1 seconds by default so countdowns and animations move on.
        GameServerRelay.Deliver(JsonMapper.ToJson(new MessageBaseBean { code = code, body = body.Replace('\'', '"'), fromserver = true }));
        EngineHost.Step(seconds);
    }

    static JsonData Sent(int code)
    {
        // Only the last sent message is checked. Its code must match, and its body is parsed into
        // JsonData so the tests can index it.
        MessageBaseBean msg = JsonMapper.ToObject<MessageBaseBean>(GameServerRelay.Sent.Last());
        Assert.Equal(code, msg.code);
        return JsonMapper.ToObject(msg.body);
    }

    /// <summary>
    /// The path is passed as the assertion message, so a failed click names its target.
    /// </summary>
    static void Click(string path) => Assert.True(EngineHost.Click(path), path);

    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    static string Sprite(string path) => GameObject.Find(path).GetComponent<Image>().sprite.name;

    // Whether the object is there and active (Find would make a scene placeholder for a missing one).
    static bool Active(string path)
    {
        // Walks down from the named root through children matched by name. A missing segment
        // yields null, and the method returns true only for an object that exists and is active in
        // the hierarchy.
        string[] names = path.Split('/');
        Transform t = EngineHost.Roots.FirstOrDefault(g => g.name == names[0])?.transform;
        foreach (string name in names.Skip(1))
            t = t?.Cast<Transform>().FirstOrDefault(c => c.name == name);
        return t != null && t.gameObject.activeInHierarchy;
    }

    [Fact]
    public void PlayedAloneTheTableIsDealtFromTheCatalogue()
    {
        Logged(() =>
        {
            // A single-player deal gives 6 trader cards and 5 score cards on the table, leaves 37
            // and 31 in the piles, and puts out 6 gold and 6 silver coins. Seat 2 shows two trader
            // cards, and the first card's text must match exactly.
            Spice_TableData table = Load("single").GetTableData();
            Assert.Equal(new[] { 6, 5, 37, 31, 6, 6 }, new[] { table.traderCards.Count, table.scoreCards.Count,
                table.traderCardPile.Count, table.scoreCardPile.Count, table.goldCoinNum, table.silverCoinNum });
            Assert.Equal(2, GameObject.Find("Root/panelPlayerList/2/Content/Center/TraderCardHeap").transform.childCount);
            Assert.Equal("1:0:02:-1", Text("Root/panelPlayerList/2/Content/Center/TraderCardHeap/playerHandTraderCard(Clone)"));
        });
    }

    [Fact]
    public void SeatsShowHandSpicesScoreAndTheTurnsCountdown()
    {
        Logged(() =>
        {
            // Player2 holds one score card (46), so the score-card counter reads 1/6 and its score
            // shows as "?".
            Start();
            Assert.Equal(new[] { "3分", "?", "1/6" }, new[] { Text(Me + "textScoreNum/textScoreNum"),
                Text("Root/panelPlayerList/1/textScoreNum/textScoreNum"), Text("Root/panelPlayerList/1/textScoreCardNum/textScoreCardNum") });
            Assert.Equal(3, GameObject.Find(Me + "Content/Center/Cards").transform.childCount);
            // With 12 spices the heap fills slots 0 to 11 in order: yellow in 0–4, red in 5–7,
            // green in 8–9 and brown in 10–11. Slot 0 therefore shows spice_0, slot 11 shows
            // spice_3, and slot 12 is hidden.
            Assert.Equal(new[] { "spice_0", "spice_3" }, new[] { 0, 11 }.Select(i => Sprite(Me + "transSpiceHeap/transSpiceHeap/" + i)));
            Assert.True(GameObject.Find(Me + "transSpiceHeap/transSpiceHeap/11").GetComponent<Image>().enabled);
            Assert.False(GameObject.Find(Me + "transSpiceHeap/transSpiceHeap/12").GetComponent<Image>().enabled);

            // Player2's turn has a 12-second timeout. After a 3-second step the countdown reads 9,
            // and that seat's border is shown.
            Recv(302, "{'userid':2002,'timeout':12}", 3);
            Assert.True(Active("Root/panelPlayerList/1/Content/Border"));
            Assert.Equal("9", Text("Root/panelPlayerList/1/objectCountDown/objectCountDown/Text"));
            // An action with actionid 3 and card 47 raises Player2's score cards to 2/6. The next
            // update leaves Player2 one trader card and hides the countdown.
            Recv(303, "{'userid':2002,'actionData':{'actionid':3,'cardid':47}}");
            Assert.Equal("2/6", Text("Root/panelPlayerList/1/textScoreCardNum/textScoreCardNum"));
            Recv(303, "{'userid':2002,'actionData':{'actionid':0,'cardid':1},'playerDatas':[{'userid':2002,'nickName':'Player2','actionNo':1,'traderCards':[2]}]}");
            Assert.Equal(1, GameObject.Find("Root/panelPlayerList/1/Content/Center/TraderCardHeap").transform.childCount);
            Assert.False(Active("Root/panelPlayerList/1/objectCountDown/objectCountDown"));
        });
    }

    [Fact]
    public void UsedCardsAreRecycledInTheUsersTurn()
    {
        Logged(() =>
        {
            Spice_Game game = Start();
            // A click outside the user's turn sends nothing. Once code 302 names 1001, the border
            // shows and the same click sends a 303 with actionid 2.
            Click(Me + "Content/Right/UsedCardHeap");
            Assert.Empty(GameServerRelay.Sent);
            Recv(302, "{'userid':1001,'timeout':30}");
            Assert.True(Active(Me + "Content/Right/UsedCardHeap/Border"));
            Click(Me + "Content/Right/UsedCardHeap");
            Assert.Equal(2, (int)Sent(303)["actionData"]["actionid"]);
            // The server's echo moves the one used card into the hand (3 + 1 = 4), and the
            // used-card heap hides.
            Recv(303, "{'userid':1001,'actionData':{'actionid':2}}");
            Assert.Equal(4, GameObject.Find(Me + "Content/Center/Cards").transform.childCount);
            Assert.False(Active(Me + "Content/Right/UsedCardHeap"));
        });
    }

    [Fact]
    public void AtTheEndEachSpiceButYellowScoresAPoint()
    {
        Logged(() =>
        {
            Spice_Game game = Start();
            // At game over, every spice except yellow scores a point. The user gains 3 + 2 + 2 =
            // 7, for a total of 3 + 7 = 10; Player2's single red takes its score from 4 to 5.
            Recv(125, "{'gameOver':1}", 1.5f);
            Assert.Equal("礼物+7分", Text("Canvas/animAddSpiceScore(Clone)"));
            Assert.Equal(new[] { "10分", "5" }, new[] { Text(Me + "textScoreNum/textScoreNum"), Text("Root/panelPlayerList/1/textScoreNum/textScoreNum") });
        });
    }

    [Fact]
    public void TheUserPicksSpicesToReturnDownToTenAndTheSurplusIsDestroyed()
    {
        string log = Logged(() =>
        {
            Spice_Game game = Start();
            // The total starts at 12/10.
            Recv(304, "{'userid':1001,'timeout':20}");
            Assert.Equal("<color=#FFFFFFFF>12/10</color>", Text(Spices + "textTotalNum/textTotalNum"));
            // Red falls from 3 to 1, which brings the total to 10/10. The third click finds the
            // total already at ten and is not applied, and the message checked after Logged is
            // expected in the log.
            Click(Spices + "objectArrowRed/objectArrowRed");
            Click(Spices + "objectArrowRed/objectArrowRed");
            Click(Spices + "objectArrowRed/objectArrowRed");
            Assert.Equal(("1", "<color=#FFFFFFFF>10/10</color>"), (Text(Spices + "textRedNum/textRedNum"), Text(Spices + "textTotalNum/textTotalNum")));
            // Confirming sends a 305 whose red count is 1 and hides the confirm button.
            Click(Spices + "objectConfirm/objectConfirm");
            Assert.Equal(1, (int)Sent(305)["spiceGroup"]["red_num"]);
            Assert.False(Active(Spices + "objectConfirm/objectConfirm"));

            // After the echo and 0.8 seconds, the two returned red spices exist as objects with
            // their images disabled.
            Recv(305, "{'userid':1001,'spiceGroup':{'yellow_num':5,'red_num':1,'green_num':2,'brown_num':2}}", 0.8f);
            // Counts objects named Spice* among the scene roots and Canvas children whose Image is
            // disabled.
            Assert.Equal(2, EngineHost.Roots.Concat(GameObject.Find("Canvas").transform.Cast<Transform>().Select(t => t.gameObject))
                .Count(g => g.name.StartsWith("Spice") && !g.GetComponent<Image>().enabled));
            // After 1.2 more seconds the data holds one red. Green now starts at slot 6, and no
            // Spice object remains under Canvas.
            EngineHost.Step(1.2f);
            Assert.Equal(1, game.GetPlayerDataByUserid(1001).spiceGroup.red_num);
            Assert.Equal(new[] { "spice_1", "spice_2" }, new[] { 5, 6 }.Select(i => Sprite(Me + "transSpiceHeap/transSpiceHeap/" + i)));
            Assert.DoesNotContain(GameObject.Find("Canvas").transform.Cast<Transform>(), t => t.name.StartsWith("Spice"));
        });
        Assert.Contains("满10啦", log);
    }

    [Fact]
    public void ARobotIsChosenByItsNumberAndAVipRobotOnlyByAVip()
    {
        string log = Logged(() =>
        {
            Load("single");
            // Robot 0 is selectable, robot 1 is selectable but needs VIP, and robot 2 is not
            // selectable and carries a message. A non-VIP click on medium and a click on hard send
            // nothing and only print their messages. After isvip is set, medium sends 311 with
            // robotNum 1. The closing empty 310 body is expected to print the third message.
            Recv(310, "{'selectRobotItems':[{'robotNum':0,'canSelect':true},{'robotNum':1,'canSelect':true,'needVip':true},{'robotNum':2,'clickedMessage':'先赢一局'}]}");
            Assert.True(Active("Root/panelSelectRobot/panelSelectRobot/transRobotMedium/transRobotMedium/IconVip"));
            Click("Root/panelSelectRobot/panelSelectRobot/transRobotMedium/transRobotMedium");
            Click("Root/panelSelectRobot/panelSelectRobot/transRobotHard/transRobotHard");
            Assert.Empty(GameServerRelay.Sent);
            NetManager.Instance().userData.GetCurRoomMemberData().isvip = true;
            Click("Root/panelSelectRobot/panelSelectRobot/transRobotMedium/transRobotMedium");
            Assert.Equal(1, (int)Sent(311)["robotNum"]);
            Recv(310, "{}");
        });
        Assert.Contains("需要成为Vip才能玩哦", log);
        Assert.Contains("先赢一局", log);
        Assert.Contains("对不起，单机版参数不正确", log);
    }

    [Fact]
    public void TheHintBannerNamesWhoActs()
    {
        Logged(() =>
        {
            Start();
            // Code 304 naming 2003 puts that player's nickname, coloured, at the head of the hint
            // banner.
            Recv(304, "{'userid':2003}");
            Assert.Equal("<color=#09FFFFFF>Player3</color> 正在归还香料", Text("Root/panelPlayerAcitonHint/panelPlayerAcitonHint/Text"));
        });
    }

    // The local rules behind the jobs.

    [Fact]
    public void ATakenCardIsReplacedFromThePileWhileItLasts()
    {
        // The catalogue is loaded before the table uses it.
        Spice_CardHelper.Instance().InitCards();
        Spice_TableData table = new Spice_TableData
        {
            traderCardPile = new List<int> { 9 }, scoreCardPile = new List<int>(),
            traderCards = new List<Spice_TableTraderCardData> { new Spice_TableTraderCardData(3), new Spice_TableTraderCardData(4) },
            scoreCards = new List<int> { 46, 47 },
        };
        // Taking card 3 removes it and draws 9 from the pile to the end of the row. Taking 4 once
        // the pile is empty only removes it, and taking score card 47 from an empty score pile
        // leaves just 46.
        table.TakeTurnTraderCard(3);
        Assert.Equal(new[] { 4, 9 }, table.traderCards.Select(c => c.ID));
        table.TakeTurnTraderCard(4);
        table.TakeTurnScoreCard(47);
        Assert.Equal(new[] { 9 }, table.traderCards.Select(c => c.ID));
        Assert.Equal(new[] { 46 }, table.scoreCards);
    }

    [Fact]
    public void DealingLeavesTheCatalogueWholeForTheNextGame()
    {
        Spice_CardHelper.Instance().InitCards();
        // A three-player table is dealt first. The four-player table after it still finds 37 and
        // 31 cards in the piles, and it puts out 8 gold coins against 6 for three players.
        new Spice_TableData().InitData(3);
        Spice_TableData table = new Spice_TableData();
        table.InitData(4);
        Assert.Equal(new[] { 37, 31, 8 }, new[] { table.traderCardPile.Count, table.scoreCardPile.Count, table.goldCoinNum });
    }

    [Fact]
    public void ASpiceNotHeldCannotBeReturnedAndResetStartsOver()
    {
        string log = Logged(() =>
        {
            Spice_Game game = Start();
            // The user's spices are replaced with 11 yellow before the 304 message. The brown
            // click is refused and logs the expected message, and Cancel restores yellow to 11
            // after the yellow click.
            game.GetPlayerDataByUserid(1001).spiceGroup = new Spice_SpiceGroup { yellow_num = 11 };
            Recv(304, "{'userid':1001}");
            Click(Spices + "objectArrowBrown/objectArrowBrown");
            Click(Spices + "objectArrowYellow/objectArrowYellow");
            Click(Spices + "objectCancel/objectCancel");
            Assert.Equal("11", Text(Spices + "textYellowNum/textYellowNum"));
        });
        Assert.Contains("抱歉，没有棕色色宝石", log);
    }
}
