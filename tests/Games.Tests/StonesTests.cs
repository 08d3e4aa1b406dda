/*
 * Drives the Stones scene through the simulated engine. One test plays a whole single game by
 * clicks, one feeds an online table server messages through GameServerRelay, and one checks the
 * rules by calling the game's private methods. Get, Set and Call reach private instance fields and
 * methods of StonesGame by reflection, so a renamed member fails with a null reference at run time
 * rather than at compile time. Load clears the sent list, so Single finds only the scene's own
 * message. Each test runs in Output.Logged, which fails on any exception the engine prints and
 * returns the log that later assertions read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using Stones;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Output;

/// <summary>Stones, loaded as the start loads it.</summary>
public class StonesTests
{
    /// <summary>
    /// Scene paths of the shown cards and of the gems on the table; each sits under a child of the
    /// same name.
    /// </summary>
    const string Cards = "Root/showCardsLayer/showCardsLayer";
    const string Gems = "Root/stonesLayer/stonesLayer";

    static StonesGame Load(string mode)
    {
        GameObject root = SceneLoader.Load("Stones", mode, out string error);
        Assert.Null(error);
        GameServerRelay.Sent.Clear();
        return root.GetComponent<StonesGame>();
    }

    static T Get<T>(StonesGame game, string field) => (T)typeof(StonesGame).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);

    static void Set(StonesGame game, string field, object value) => typeof(StonesGame).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, value);

    static object Call(StonesGame game, string method, params object[] args) => typeof(StonesGame).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, args);

    /// <summary>
    /// The user's bean, taken from the Player component of the private me object.
    /// </summary>
    static PlayerBean Me(StonesGame game) => Get<GameObject>(game, "me").GetComponent<Player>().bean;

    static GameState State(StonesGame game) => Get<GameState>(game, "state");

    // The first active object under the path whose name starts so, and for which the test holds.
    static string First(string path, string prefix, Func<GameObject, bool> test = null)
    {
        // Children are walked in order; the result is null when no child is active, starts with
        // the prefix and passes the test.
        foreach (Transform t in GameObject.Find(path).transform)
            if (t.gameObject.activeSelf && t.name.StartsWith(prefix) && (test == null || test(t.gameObject)))
                return path + "/" + t.name;
        return null;
    }

    // Plays the user's turns: the dearest card he can buy (its highlight is on), else the gems the rule lets him take.
    static int PlayMyTurns(StonesGame game, int turns, Func<bool> done)
    {
        int myTurns = 0;
        // Runs at most 2500 simulated seconds, and stops early after the wanted number of the
        // user's turns or once done reports the end.
        for (int second = 0; second < 2500 && myTurns < turns && !done(); second++)
        {
            EngineHost.Step(1);
            // In PullStones the user must give a gem back. The first colour he holds, in the order
            // white, blue, green, red, brown, is clicked on its box, for example
            // Root/stoneBox_blue/stoneBox_blue.
            if (State(game) == GameState.PullStones)
            {
                StonesBean s = Me(game).stones;
                string box = "stoneBox_" + (s.white > 0 ? "white" : s.blue > 0 ? "blue" : s.green > 0 ? "green" : s.red > 0 ? "red" : "brown");
                EngineHost.Click("Root/" + box + "/" + box);
                continue;
            }
            // A pick still on its way shows the submit button late.
            if (State(game) == GameState.PlayerTurn && game.btn_submit.activeSelf)
                EngineHost.Click("Root/btn_submit/btn_submit");
            if (State(game) != GameState.PlayerTurn)
                continue;
            // Only a step that finds PlayerTurn counts as one of the user's turns.
            myTurns++;
            // A shown card whose child 5 is active is one he can buy; among those the highest
            // score is taken, so a 3-point card beats a 1-point one.
            string card = GameObject.Find(Cards).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.StartsWith("Card_") && t.GetChild(5).gameObject.activeSelf)
                .OrderByDescending(t => t.GetComponent<Card>().bean.score).Select(t => Cards + "/" + t.name).FirstOrDefault();
            if (card != null)
                EngineHost.Click(card);
            else
                foreach (string colour in new[] { "white", "blue", "green", "red", "brown" })
                {
                    // A scene path that holds nothing would answer with a blank object: only gems that lie there are clicked.
                    if (First(Gems, "Stone_" + colour) != null)
                        EngineHost.Click(Gems + "/Stone_" + colour);
                    EngineHost.Step(0.5f);
                }
            // One second lets the picks arrive before the turn is submitted. Clicks here are not
            // asserted, so a missing button is simply passed over.
            EngineHost.Step(1);
            EngineHost.Click("Root/btn_submit/btn_submit");
        }
        return myTurns;
    }

    [Fact]
    public void SinglePlayerGameIsPlayedToFifteenPointsAndTheRanking()
    {
        string log = Logged(output =>
        {
            StonesGame game = Load("single");
            // The game counts as done once the log shows the ranking header, and more than three
            // of the user's turns must have been played by then.
            Assert.True(PlayMyTurns(game, 1000, () => output.ToString().Contains("game over:")) > 3);
            Assert.True(game.view_gameOver.activeSelf);
        });
        // The ranking's first line, right after the header, must name a winner with 15 to 29
        // points.
        Assert.Matches(@"game over:\n1\. \S+ (1[5-9]|2\d) pt", log);
    }

    /// <summary>
    /// Only white and blue costs are set. fcolor follows the lists the tests add cards to: 1 white,
    /// 2 blue, 3 green, 4 red, 5 brown, 6 gold.
    /// </summary>
    static Stones.CardBean Card(int id, int level, int color, int score, int white = 0, int blue = 0) =>
        new Stones.CardBean { id = id, level = level, fcolor = color, score = score, white = white, blue = blue };

    static void Deliver(int code, object body, long timestamp)
    {
        // A string body goes out unchanged, which gives START an empty body; any other body is
        // serialized. Four seconds follow each message.
        GameServerRelay.Deliver(JsonMapper.ToJson(new Dictionary<string, object> { { "code", code }, { "body", body as string ?? JsonMapper.ToJson(body) }, { "fromserver", true }, { "timestamp", timestamp } }));
        EngineHost.Step(4);
    }

    [Fact]
    public void OnlineServerDrivesTheTableAndTheMovesAreSent()
    {
        string log = Logged(output =>
        {
            StonesGame game = Load("online");
            // Colours come from i % 5 + 1, so level-one ids 1 to 6 take colours 2, 3, 4, 5, 1, 2;
            // each level-one card costs one white and one blue.
            GameData deal = new GameData
            {
                cardList = new CardListBean
                {
                    levelOne = Enumerable.Range(1, 6).Select(i => Card(i, 1, i % 5 + 1, 0, 1, 1)).ToList(),
                    levelTwo = Enumerable.Range(41, 5).Select(i => Card(i, 2, i % 5 + 1, 2, 3, 3)).ToList(),
                    levelThree = Enumerable.Range(71, 5).Select(i => Card(i, 3, i % 5 + 1, 4, 7)).ToList(),
                },
                chips = new StonesBean { white = 5, blue = 5, green = 5, red = 5, brown = 5, gold = 5 },
                nobleList = new List<NobleCardBean> { new NobleCardBean { id = 1, score = 3, white = 4, blue = 4 } },
            };
            // Timestamps 1 to 4 arrive in order, and timestamp 3 gives the user at seat 0 the
            // turn.
            Deliver(ReceiveMessageType.MessageType_START, "", 1);
            Deliver(ReceiveMessageType.MessageType_DEALCARD, deal, 2);
            Deliver(ReceiveMessageType.MessageType_PRO_PICKCARD, new PlayerBean { userid = SceneLoader.UserId, seatnum = 0 }, 3);
            foreach (string colour in new[] { "white", "blue", "green" })
            {
                EngineHost.Click(Gems + "/Stone_" + colour);
                EngineHost.Step(1);
            }
            EngineHost.Click("Root/btn_submit/btn_submit");
            EngineHost.Step(1);
            // Single asserts that the pick was the only message sent since Load; its body string
            // is parsed into a ChooseResult.
            ChooseResult sent = JsonMapper.ToObject<ChooseResult>((string)JsonMapper.ToObject(GameServerRelay.Sent.Single())["body"]);
            Assert.Equal((int)StoneChooseAction.PickStone, sent.action);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { sent.white, sent.blue, sent.green });
            Deliver(ReceiveMessageType.MessageType_POST_PICKCARD, new ChooseResult { userid = SceneLoader.UserId, action = 2, white = 1, blue = 1, green = 1, level = "1" }, 4);
            // Another player's move is played on his seat; a stale turn is acknowledged and dropped.
            Deliver(ReceiveMessageType.MessageType_PRO_PICKCARD, new PlayerBean { userid = 2002, seatnum = 1 }, 5);
            // Action 3 on card 8 gives the other player one entry in wanteds and one gold, both
            // read back below.
            Deliver(ReceiveMessageType.MessageType_POST_PICKCARD, new ChooseResult { userid = 2002, action = 3, cardid = 8, gold = 1, level = "1" }, 6);
            // A turn stamped 5, older than the 6 already seen, is dropped, so the user stays in
            // Wait.
            Deliver(ReceiveMessageType.MessageType_PRO_PICKCARD, new PlayerBean { userid = SceneLoader.UserId, seatnum = 0 }, 5);
            Assert.Equal(GameState.Wait, State(game));
            Assert.Equal(3, Me(game).stones.allStoneNum());
            PlayerBean other = game.playersLayer.transform.Cast<Transform>().Select(t => t.GetComponent<Player>().bean).Single(b => b.userid == 2002);
            Assert.Equal(1, other.wanteds.Count);
            Assert.Equal(1, other.stones.gold);
            // The ranking printed to the log must list the other player first with 16 points.
            Deliver(ReceiveMessageType.MessageType_GAMEOVER, new GameOverData { gamecosttime = 65, countor = 2, playerlist = new List<PlayerBean> { new PlayerBean { userid = 2002, nickname = "Player2", score = 16 }, new PlayerBean { userid = SceneLoader.UserId, nickname = "Me", score = 3 } } }, 7);
        });
        Assert.Contains("1. Player2 16 pt", log);
    }

    [Fact]
    public void RulesOfGemsCardsNoblesAndReturningAboveTen()
    {
        Logged(output =>
        {
            StonesGame game = Load("single");
            // Waits up to 60 simulated seconds for the user's first turn.
            for (int second = 0; second < 60 && State(game) != GameState.PlayerTurn; second++)
                EngineHost.Step(1);
            GameObject me = Get<GameObject>(game, "me");
            PlayerBean bean = Me(game);
            // Gems: three of different colours, or two of one from a pile of four or more.
            Func<int, int, List<GameObject>> pile = (index, count) => Enumerable.Range(0, count).Select(i =>
            {
                // Each pile is a list of new stones carrying its colour index: 15 white, 16 blue,
                // 17 green, 18 red (empty), 19 brown.
                GameObject stone = UnityEngine.Object.Instantiate(game.Prefab_stone);
                stone.GetComponent<Stone>().index = index;
                return stone;
            }).ToList();
            Set(game, "whiteStones", pile(15, 3));
            Set(game, "blueStones", pile(16, 4));
            Set(game, "greenStones", pile(17, 5));
            Set(game, "redStones", pile(18, 0));
            Set(game, "brownStones", pile(19, 5));
            // The empty red pile offers nothing. After one white a second white is refused, since
            // that pile holds only three. After white and blue, a second blue is refused.
            Assert.False((bool)Call(game, "JudgeStone", me, 18));
            Call(game, "playerChooseStone", me, 15);
            Assert.False((bool)Call(game, "JudgeStone", me, 15));
            Call(game, "playerChooseStone", me, 16);
            Assert.False((bool)Call(game, "JudgeStone", me, 16));
            Call(game, "playerChooseStone", me, 17);
            // Three different colours complete the pick, and JudgeHaveStones then answers false.
            Assert.False((bool)Call(game, "JudgeHaveStones"));
            Call(game, "CancelChoose");
            // The blue pile holds four, so two blues may be taken; after the pair, green is
            // refused.
            Call(game, "playerChooseStone", me, 16);
            Assert.True((bool)Call(game, "JudgeStone", me, 16));
            Call(game, "playerChooseStone", me, 16);
            Assert.False((bool)Call(game, "JudgeStone", me, 17));
            Call(game, "CancelChoose");
            // CancelChoose puts the picked stones back, so the blue pile counts 4 again.
            Assert.Equal(4, Get<List<GameObject>>(game, "blueStones").Count);
            // Cards: the cost less the player's cards of that colour, in gems, the rest in gold.
            Stones.CardBean card = Card(99, 2, 1, 2, 4, 2);
            bean.whiteCards.Add(Card(98, 1, 1, 0));
            bean.stones = new StonesBean { white = 2, blue = 1, gold = 2 };
            Assert.True((bool)Call(game, "judgeCard", me, card));
            bean.stones.gold = 1;
            Assert.False((bool)Call(game, "judgeCard", me, card));
            // Paying: with DiscountPlus half of what the gems leave short, in gold; on the east table an odd
            // shortfall takes a gold card for two and a gold gem for the last.
            GameObject shown = Get<GameObject[]>(game, "showCards")[0];
            shown.GetComponent<Card>().bean = Card(97, 1, 1, 0, 6);
            bean.stones = new StonesBean { white = 2, gold = 2 };
            bean.playerSkillList.Add((int)PlayerSkill.DiscountPlus);
            Call(game, "PlayerPayBackStones", me, shown);
            Assert.Equal((0, 1), (bean.stones.white, bean.stones.gold));
            bean.playerSkillList.Clear();
            // Cost 4 white less one white card is 3, with no gems. The odd shortfall of 3 takes
            // one gold card for two and the single gold gem for the last.
            shown.GetComponent<Card>().bean = Card(97, 1, 1, 0, 4);
            bean.goldCards = new List<Stones.CardBean> { Card(96, 1, 6, 0), Card(95, 1, 6, 0) };
            bean.stones = new StonesBean { gold = 1 };
            Set(game, "needShowEastCard", true);
            Call(game, "PlayerPayBackStones", me, shown);
            // The east-table flag is turned off again so the later steps pay by the usual rule.
            Set(game, "needShowEastCard", false);
            Assert.Equal((1, 0), (bean.goldCards.Count, bean.stones.gold));
            // A card that takes two red cards takes both entries of a double red card, and no score.
            Stones.CardBean doubleRed = Card(93, 1, 4, 3);
            doubleRed.fnum = 2;
            bean.redCards = new List<Stones.CardBean> { doubleRed, doubleRed, Card(92, 1, 4, 1) };
            bean.score = 10;
            Call(game, "removeEastCards", bean.redCards, me);
            Assert.Equal((92, 10), (bean.redCards.Single().id, bean.score));
            // Above ten gems a click on a pile gives one back; at ten the turn moves on.
            bean.stones = new StonesBean { white = 5, blue = 7 };
            Set(game, "state", GameState.PullStones);
            EngineHost.Click("Root/stoneBox_blue/stoneBox_blue");
            Assert.Equal(GameState.PullStones, State(game));
            int turn = Get<int>(game, "index_turn");
            EngineHost.Click("Root/stoneBox_blue/stoneBox_blue");
            Assert.Equal(10, bean.stones.allStoneNum());
            Assert.Equal(GameState.Wait, State(game));
            EngineHost.Click("Root/stoneBox_blue/stoneBox_blue");
            Assert.Equal(5, bean.stones.blue);
            Assert.NotEqual(turn, Get<int>(game, "index_turn"));
            Set(game, "state", GameState.PlayerTurn);
            // Nobles: met by the cards the player holds.
            NobleCardBean noble = Get<GameObject[]>(game, "showNobles")[0].GetComponent<Noble>().bean;
            // With no match PlayerMatchedNobles answers null, not an empty list.
            Assert.Null(Call(game, "PlayerMatchedNobles", me));
            // Four more cards of every colour make the user meet the first shown noble.
            foreach (int i in Enumerable.Range(0, 4))
            {
                bean.whiteCards.Add(Card(100 + i, 1, 1, 0)); bean.blueCards.Add(Card(110 + i, 1, 2, 0)); bean.greenCards.Add(Card(120 + i, 1, 3, 0));
                bean.redCards.Add(Card(130 + i, 1, 4, 0)); bean.brownCards.Add(Card(140 + i, 1, 5, 0));
            }
            Assert.Contains(Get<GameObject[]>(game, "showNobles")[0], (List<GameObject>)Call(game, "PlayerMatchedNobles", me));
            // A computer that can buy nothing aims at the cheapest card, also when the first market slot is empty.
            GameObject[] seats = Get<GameObject[]>(game, "players");
            // The seat that is not the user's is the computer. With no gems and the first market
            // slot null, startTurn must run without printing an exception.
            int computer = Array.FindIndex(seats, p => p != me);
            seats[computer].GetComponent<Player>().bean.stones = new StonesBean();
            Get<GameObject[]>(game, "showCards")[0] = null;
            Set(game, "index_turn", computer);
            Call(game, "startTurn");
            // A rebuilt table leaves an empty slot empty, and each fortress shows its owner's colour.
            Stones.CardBean fortified = Card(94, 1, 1, 0, 1);
            fortified.fortresses = new List<int> { bean.userid, seats[computer].GetComponent<Player>().bean.userid };
            // The null first entry leaves slot 0 empty. The card goes to slot 1, whose child 6
            // holds one marker per fortress in the list's order.
            Call(game, "SynShowCards", new List<Stones.CardBean> { null, fortified });
            Transform markers = Get<GameObject[]>(game, "showCards")[1].transform.GetChild(6);
            // Fortress sprites are indexed by seat number, so each marker shows the sprite at its
            // owner's seatnum.
            Sprite[] forts = { game.fort_yellow, game.fort_green, game.fort_blue, game.fort_red };
            Assert.Equal((forts[bean.seatnum], forts[seats[computer].GetComponent<Player>().bean.seatnum]),
                (markers.GetChild(0).GetComponent<Image>().sprite, markers.GetChild(1).GetComponent<Image>().sprite));
        });
    }
}
