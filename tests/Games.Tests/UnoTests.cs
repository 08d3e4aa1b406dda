/*
 * These tests drive Uno through the loaded scene, then check its rules directly. Load seeds
 * UnityEngine.Random so a seed fixes the deal. Deal tries seeds in single mode, choosing the
 * player count by a click, until a predicate accepts the game, so a test can require a hand of a
 * certain kind without naming card ids. Offline, EngineHost.Step lets robots take their turns;
 * online, delivered room messages drive play, and outgoing JSON is compared exactly.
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

/// <summary>Uno, loaded as the start loads it: its jobs, then the rules they rest on.</summary>
public class UnoTests
{
    /// <summary>
    /// Each card in the user's hand is a child of this object named Card_&lt;id&gt;.
    /// </summary>
    const string Hand = "Root/cardsBtm/cardsBtm";

    static Uno_GameController Load(string mode, int seed = 0)
    {
        GameObject root = SceneLoader.Load("Uno", mode, out string error);
        Assert.Null(error);
        // Seeding after the scene loads makes the deal that follows the player-count click repeat
        // for a given seed.
        UnityEngine.Random.InitState(seed);
        GameServerRelay.Sent.Clear();
        return root.GetComponent<Uno_GameController>();
    }

    // An offline game of the players, on the first seed whose deal suits.
    static Uno_GameController Deal(int players, Func<Uno_GameController, bool> suits)
    {
        // Each attempt reloads the scene, so a predicate may play moves on a game it then rejects.
        // If none of 200 seeds suits, the test fails.
        for (int seed = 0; seed < 200; seed++)
        {
            Uno_GameController gc = Load("single", seed);
            Assert.True(EngineHost.Click("Root/choosePlayerNumDlg/choosePlayerNumDlg/Btn_" + players));
            if (suits(gc))
                return gc;
        }
        throw new Exception("no seed suits");
    }

    static List<int> MyCards(Uno_GameController gc) => gc.GetPlayerList()[0].GetCardIDList();

    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    [Fact]
    public void PlayerCountShowsItsSeatsAndDealsEach()
    {
        // Five players show seats 0, 1, 2, 4 and 5, with seat 3 hidden. 108 cards minus 35 dealt
        // minus one revealed leaves 72.
        Uno_GameController gc = Deal(5, g => true);
        Assert.False(gc.choosePlayerNumDlg.gameObject.activeSelf);
        Assert.Equal(new[] { true, true, true, false, true, true }, Enumerable.Range(0, 6).Select(i => gc.GetPlayerRoot().GetChild(i).gameObject.activeSelf));
        Assert.All(gc.GetPlayerList(), p => Assert.Equal(7, p.GetCardIDList().Count));
        Assert.Equal(7, GameObject.Find(Hand).transform.childCount);
        Assert.Equal("72", Text("Root/textRemainCount/textRemainCount"));
        Assert.True(gc.IsLocalPlayerTurn());
    }

    [Fact]
    public void DraggingALegalCardCastsItAndAnythingElseStaysInHand()
    {
        // The predicate requires at least one castable card and at least one card that cannot be
        // cast.
        Uno_GameController gc = Deal(3, g => MyCards(g).Any(g.gameData.CouldCastCard) && !MyCards(g).All(g.gameData.CouldCastCard));
        int legal = MyCards(gc).First(gc.gameData.CouldCastCard), illegal = MyCards(gc).First(id => !gc.gameData.CouldCastCard(id));
        Transform card = GameObject.Find(Hand + "/Card_" + legal).transform;
        Vector3 origin = card.localPosition;

        // An illegal card dragged far and a legal card dragged only 100 both stay in hand, and the
        // legal one returns to its origin.
        Assert.True(EngineHost.Drag(Hand + "/Card_" + illegal, 0, 400));
        Assert.True(EngineHost.Drag(Hand + "/Card_" + legal, 0, 100));
        Assert.Equal(origin, card.localPosition);
        Assert.Equal(7, MyCards(gc).Count);

        // A 400 drag casts the legal card. It becomes the reveal card, the hand drops to 6 and the
        // turn passes.
        EngineHost.Drag(Hand + "/Card_" + legal, 0, 400);
        Assert.Equal(legal, gc.curRevealCardID);
        Assert.Equal(6, MyCards(gc).Count);
        Assert.False(gc.IsLocalPlayerTurn());
        // The robots play and the turn comes back.
        EngineHost.Step(3);
        Assert.True(gc.IsLocalPlayerTurn());
    }

    [Fact]
    public void WildCardOpensTheColourDialogAndTheChoiceIsShown()
    {
        // Dropping the CARDID_GENERAL card opens the colour dialog.
        Uno_GameController gc = Deal(3, g => MyCards(g).Contains(Uno_Data.CARDID_GENERAL));
        EngineHost.Drag(Hand + "/Card_" + Uno_Data.CARDID_GENERAL, 0, 400);
        Assert.True(gc.chooseColorDlg.gameObject.activeSelf);

        // Btn_2 sets onlyColor to 2, shown as red in the direction text.
        Assert.True(EngineHost.Click("Root/chooseColorDlg/chooseColorDlg/Btn_2"));
        Assert.False(gc.chooseColorDlg.gameObject.activeSelf);
        Assert.Equal(2, gc.onlyColor);
        Assert.Equal("红色 →", Text("Root/textDirectColor/textDirectColor"));
        // The message stays in view beside the hidden dialog.
        Assert.Contains("\"Me选择了红色\"", EngineHost.Show("Root/chooseColorDlg"));
    }

    // The local player only draws until the robot before him casts a King.
    static Uno_GameController KingBeforeMe()
    {
        // For up to 60 simulated seconds, on each of the user's turns it draws, or passes when
        // Draw gives no click, then steps a second. The search stops once the doubt dialog opens,
        // and seeds where it never opens are rejected.
        return Deal(3, gc =>
        {
            for (int second = 0; second < 60 && !gc.doubtDlg.gameObject.activeSelf; second++)
            {
                if (gc.IsLocalPlayerTurn() && !EngineHost.Click("Root/btn_Draw/btn_Draw"))
                    EngineHost.Click("Root/btn_Pass/btn_Pass");
                EngineHost.Step(1);
            }
            return gc.doubtDlg.gameObject.activeSelf;
        });
    }

    [Fact]
    public void ChallengeDialogTakesTheAnswer()
    {
        Uno_GameController gc = KingBeforeMe();
        Assert.StartsWith("Robot2打出了王牌\n是否质疑他有", Text("Root/doubtDlg/doubtDlg/textContent/textContent"));
        int mine = MyCards(gc).Count;
        // Closing the dialog without doubting costs the user 4 cards and the turn.
        Assert.True(EngineHost.Click("Root/doubtDlg/doubtDlg/Btn_CloseDoubt"));
        Assert.False(gc.doubtDlg.gameObject.activeSelf);
        Assert.Equal(mine + 4, MyCards(gc).Count);
        Assert.False(gc.IsLocalPlayerTurn());
    }

    [Fact]
    public void DoubtCatchesAKingCastOverItsOwnColour()
    {
        foreach (bool holds in new[] { true, false })
        {
            Uno_GameController gc = KingBeforeMe();
            // The colour name is the two characters after '有' in the dialog text, mapped back to
            // an index 0–3 with GetColorString.
            string colour = Text("Root/doubtDlg/doubtDlg/textContent/textContent").Split('有')[1].Substring(0, 2);
            int color = Enumerable.Range(0, 4).First(c => Uno_Data.GetColorString(c) == colour);
            // Player 2 is the caster. Removing every card of that colour, and adding one back only
            // when holds is true, decides whether the doubt succeeds.
            List<int> caster = gc.GetPlayerList()[2].GetCardIDList();
            caster.RemoveAll(id => Uno_Data.GetCardColor(id) == color);
            if (holds)
                caster.Add(color * Uno_Data.MAX_CARD_NUM + 3);
            int his = caster.Count, mine = MyCards(gc).Count;
            EngineHost.Click("Root/doubtDlg/doubtDlg/Btn_Doubt");
            // If the caster held the colour, he draws 4 and the turn returns to the user. If he
            // did not, the user draws 6 and keeps waiting.
            Assert.Equal(holds ? new[] { his + 4, mine } : new[] { his, mine + 6 }, new[] { caster.Count, MyCards(gc).Count });
            Assert.Equal(holds, gc.IsLocalPlayerTurn());
        }
    }

    [Fact]
    public void OnlineDragAndColourChoiceGoToTheServerOnce()
    {
        Uno_GameController gc = Load("online");
        // Code 1 deals 5, 40 and 52 over reveal 31 with seat 0 to act. Card 40 matches neither
        // colour nor value, so dragging it sends nothing.
        GameServerRelay.Deliver("{\"code\":1,\"body\":\"{\\\"cards\\\":[5,40,52],\\\"revealCardID\\\":31,\\\"curSeat\\\":0}\",\"fromserver\":true}");
        EngineHost.Drag(Hand + "/Card_40", 0, 400);
        Assert.Empty(GameServerRelay.Sent);
        EngineHost.Drag(Hand + "/Card_52", 0, 400);
        Assert.Equal("{\"code\":2,\"body\":\"{\\\"userid\\\":1001,\\\"cardID\\\":52}\"}", GameServerRelay.Sent.Single());

        // The echo with nextSeat leaves two cards in hand and opens the colour dialog. The first
        // colour click sends code 3 with color 1, and the second adds no message.
        GameServerRelay.Deliver("{\"code\":2,\"body\":\"{\\\"seat\\\":0,\\\"cardID\\\":52,\\\"nextSeat\\\":1}\",\"fromserver\":true}");
        Assert.Equal(2, GameObject.Find(Hand).transform.childCount);
        Assert.True(EngineHost.Click("Root/chooseColorDlg/chooseColorDlg/Btn_1"));
        EngineHost.Click("Root/chooseColorDlg/chooseColorDlg/Btn_3");
        Assert.Equal(2, GameServerRelay.Sent.Count);
        Assert.Equal("{\"code\":3,\"body\":\"{\\\"userid\\\":1001,\\\"color\\\":1,\\\"cardID\\\":52}\"}", GameServerRelay.Sent.Last());
    }

    [Fact]
    public void ASingleCardSpringsBackToWhereTheLayoutPutIt()
    {
        Uno_GameController gc = Load("online");
        GameServerRelay.Deliver("{\"code\":1,\"body\":\"{\\\"cards\\\":[5],\\\"revealCardID\\\":31,\\\"curSeat\\\":0}\",\"fromserver\":true}");
        Transform card = GameObject.Find(Hand + "/Card_5").transform;
        // After ChangePos and re-layout for a single card, a short drag returns the card to zero,
        // the layout's spot for a lone card.
        card.GetComponent<Uno_CardInHand>().ChangePos(true);
        gc.cardsBtm.ArrangeBtmCard(1);
        EngineHost.Drag(Hand + "/Card_5", 0, 100);
        Assert.Equal(Vector3.zero, card.localPosition);
    }

    [Fact]
    public void CastingRuleMatchesColourValueOrWild()
    {
        Uno_GameController gc = Load("single");
        Uno_Data data = gc.gameData;
        gc.curRevealCardID = 31;                            // red 5
        // With 13 ids per colour, 31 is colour 2 value 5. Card 26 shares the colour, card 5 the
        // value, and 52 and 53 are wild; 6 and 54 are refused.
        Assert.Equal(new[] { true, true, true, true, false, false }, new[] { 26, 5, 52, 53, 6, 54 }.Select(data.CouldCastCard));
        gc.curRevealCardID = Uno_Data.CARDID_GENERAL;       // blue chosen: a 0 no longer matches by value
        gc.onlyColor = 0;
        Assert.Equal(new[] { true, true, false }, new[] { 7, 53, 26 }.Select(data.CouldCastCard));
    }

    [Fact]
    public void DeckHoldsTheHundredAndEightCardsAndReshufflesWhatNoHandHolds()
    {
        Uno_GameController gc = Deal(3, g => true);
        Uno_Data data = gc.gameData;
        List<int> hands = gc.GetPlayerList().SelectMany(p => p.GetCardIDList()).ToList();
        // 22 cards are out (the hands and the reveal card): the 86 left run out and the deck comes again without the hands.
        for (int i = 0; i < 86; i++)
            data.DrawOneCard();
        // 86 draws use up the deck. The counter then reads 87, the 108 cards less the 21 in hands.
        Assert.Equal("87", Text("Root/textRemainCount/textRemainCount"));
        List<int> deck = Enumerable.Range(0, 87).Select(i => data.DrawOneCard()).Concat(hands).ToList();
        Assert.Equal(108, deck.Count);
        // Ids 52 and up appear four times, ids divisible by 13 once, and all others twice.
        Assert.All(Enumerable.Range(0, 54), id => Assert.Equal(id >= 52 ? 4 : id % 13 == 0 ? 1 : 2, deck.Count(c => c == id)));
    }

    [Fact]
    public void FirstRevealCardIsNeverWild()
    {
        // Finds the first seed whose 22nd card, the one after three seven-card hands, is wild. It
        // replays that seed, and GetFirstRevealCardID(3) must then return a non-wild card while
        // the wild one still turns up within the next 20 draws. The loop ends at the first such
        // seed.
        Uno_GameController gc = Load("single");
        for (int seed = 0; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            gc.gameData.GenerateCards();
            for (int i = 0; i < 21; i++)
                gc.gameData.DrawOneCard();
            int wild = gc.gameData.DrawOneCard();
            if (wild < Uno_Data.CARDID_GENERAL)
                continue;
            UnityEngine.Random.InitState(seed);
            gc.gameData.GenerateCards();
            for (int i = 0; i < 21; i++)
                gc.gameData.DrawOneCard();
            Assert.True(gc.gameData.GetFirstRevealCardID(3) < Uno_Data.CARDID_GENERAL);
            Assert.Contains(wild, Enumerable.Range(0, 20).Select(i => gc.gameData.DrawOneCard()));
            return;
        }
    }

    [Fact]
    public void DrawnCardIsTheOnlyOneLeftToCast()
    {
        // The predicate draws, then keeps games where it is still the user's turn and one of the
        // first seven cards is castable.
        Uno_GameController gc = Deal(3, g =>
        {
            EngineHost.Click("Root/btn_Draw/btn_Draw");
            return g.IsLocalPlayerTurn() && MyCards(g).Take(7).Any(g.gameData.CouldCastCard);
        });
        Assert.True(GameObject.Find("Root/btn_Pass/btn_Pass").activeInHierarchy);
        int other = MyCards(gc).Take(7).First(gc.gameData.CouldCastCard);
        // After a draw only the drawn card, the eighth child, can be cast, so the other card stays
        // and the count stays at 8.
        EngineHost.Drag(Hand + "/Card_" + other, 0, 400);
        Assert.Equal(8, MyCards(gc).Count);
        EngineHost.Drag(Hand + "/" + GameObject.Find(Hand).transform.GetChild(7).name, 0, 400);
        Assert.Equal(7, MyCards(gc).Count);
    }

    [Fact]
    public void EmptyHandEndsTheGame()
    {
        string log = Logged(() =>
        {
            Uno_GameController gc = Deal(3, g => MyCards(g).Any(g.gameData.CouldCastCard));
            int last = MyCards(gc).First(gc.gameData.CouldCastCard);
            // The hand becomes a single castable card. Casting it and stepping 5 seconds ends the
            // game, and the log must show the game-over line and Me's result line.
            MyCards(gc).Clear();
            MyCards(gc).Add(last);
            EngineHost.Drag(Hand + "/Card_" + last, 0, 400);
            EngineHost.Step(5);
            Assert.False(gc.IsLocalPlayerTurn());
        });
        Assert.Contains("game over (local", log);
        Assert.Contains("  1 Me 0", log);
    }
}
