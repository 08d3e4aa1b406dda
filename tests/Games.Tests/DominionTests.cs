/*
 * Loads the Dominion scene and feeds it server messages built from the game's own beans. Each test
 * then checks what the hand, supply and reveal rows let the user select and what they send back.
 * Load redirects standard output into the log field and clears the sent log and drag state, and
 * NoException restores the console at the end, so every test must call both in that order. State
 * is the usual entry: it delivers the whole table in one message, so each call replaces the
 * previous hand and piles. Helpers find a card by its CardKind name under a named Canvas area; the
 * click and drag helpers return "" or "no card" so a failed lookup shows in the assertion.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Dominion, loaded as the start loads it, with the server's messages typed in: the jobs, then the rules they rest on.</summary>
public class DominionTests
{
    const int Me = 1001;
    /// <summary>
    /// Collects console output between Load and NoException; console keeps the original writer for
    /// restoring.
    /// </summary>
    StringWriter log;
    TextWriter console;

    Dominion_Data Load(string mode = "online")
    {
        log = new StringWriter();
        console = Console.Out;
        Console.SetOut(log);
        SceneLoader.Load("Dominion", mode, out string error);
        Assert.Null(error);
        // Clears drag state first, so a drag left over from an earlier test cannot affect this
        // one.
        Dominion_FingerController.ResetDrag();
        GameServerRelay.Sent.Clear();
        return Dominion_Data.Instance();
    }

    /// <summary>
    /// Looked up on each use, so it always follows the scene most recently loaded.
    /// </summary>
    static Dominion_Animation Anim => GameObject.Find("Canvas").GetComponent<Dominion_Animation>();

    static void Deliver(int code, object body)
    {
        // The body is serialized on its own into the envelope's body string; one Frame then lets
        // the scene apply it.
        GameServerRelay.Deliver(JsonMapper.ToJson(new MessageBaseBean { code = code, body = JsonMapper.ToJson(body), fromserver = true }));
        EngineHost.Frame();
    }

    // The state of the table: the user's hand and turn; 10 of each kingdom card, the Curses gone.
    static void State(int[] hand, int action = 1, int buy = 1, int gold = 0, int turn = Me, int[] deck = null, bool endAction = false, int code = Dominion_Data.CODE_STATE)
    {
        // Sixteen piles at 10 cards each, so a gained Silver drops its pile to 9.
        List<Dominion_PileBean> piles = new[] { 1, 2, 7, 8, 13, 14, 16, 21, 24, 26, 27, 28, 29, 30, 31, 32 }
            .Select(code => new Dominion_PileBean { cardcode = code, cardnum = 10 }).ToList();
        // The empty Curse pile is the one empty pile the Poacher test relies on.
        piles.Add(new Dominion_PileBean { cardcode = (int)CardKind.Curse, cardnum = 0 });
        // The code parameter lets the same state arrive as a data sync. The user's ready cards
        // default to 27, 30, 28, and player 2002 always holds three cards.
        Deliver(code, new Dominion_GameDataBean
        {
            nowActionUserid = turn, actionNum = action, buyNum = buy, goldNum = gold, isEndAction = endAction, piles = piles,
            players = new List<Dominion_PlayerData>
            {
                new Dominion_PlayerData { userid = Me, handCardList = hand.ToList(), readyCardList = (deck ?? new[] { 27, 30, 28 }).ToList() },
                new Dominion_PlayerData { userid = 2002, handCardList = new List<int> { 27, 27, 30 } },
            },
        });
    }

    static int[] Hand(params CardKind[] cards) => cards.Select(c => (int)c).ToArray();

    /// <summary>
    /// Cards are children named by CardKind, and Find returns null when the card is absent, which
    /// the Null assertions rely on.
    /// </summary>
    static Transform Card(string area, CardKind card) => Anim.transform.Find(area).Find(card.ToString());
    static Dominion_Card Front(string area, CardKind card) => Card(area, card).GetComponentInChildren<Dominion_Card>();
    /// <summary>
    /// Drags straight up by dy: 200 counts as pulled up and played, 60 is released low; the area
    /// defaults to the hand.
    /// </summary>
    static string Drag(CardKind card, float dy, string area = "HandRoot") => EngineHost.Drag("Canvas/" + area + "/" + card, 0, dy) ? "" : "no card";
    static string Click(string area, CardKind card) => EngineHost.Click("Canvas/" + area + "/" + card) ? "" : "no card";
    /// <summary>
    /// Body of the last sent message, or null when nothing was sent.
    /// </summary>
    static string Sent => GameServerRelay.Sent.Count == 0 ? null : JsonMapper.ToObject<MessageBaseBean>(GameServerRelay.Sent.Last()).body;
    static bool Selectable(string area, CardKind card) => Front(area, card).GetBCanBeSelected();
    /// <summary>
    /// Checks the object's own active flag only, not its parents'.
    /// </summary>
    static bool Shown(string path) => GameObject.Find("Canvas").transform.Find(path).gameObject.activeSelf;

    void NoException()
    {
        // The console is restored before the assertion so a failure here does not leave output
        // captured.
        Console.SetOut(console);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void HandOffersWhatItsPhaseMaySelect()
    {
        Load();
        // A data sync brings the state as the state's own message does.
        State(Hand(CardKind.Copper, CardKind.Copper, CardKind.Remodel, CardKind.Estate), code: NetManager.CODE_DATA_SYNC);
        // In the action phase the Remodel is selectable and marked green, while the Copper is not.
        Assert.True(Selectable("HandRoot", CardKind.Remodel));
        Assert.False(Selectable("HandRoot", CardKind.Copper));
        Assert.True(Shown("HandRoot/Remodel/front/SelectGreen"));
        // With no action card in hand, the Copper becomes selectable.
        State(Hand(CardKind.Copper, CardKind.Estate));
        Assert.True(Selectable("HandRoot", CardKind.Copper));
        // On another user's turn nothing in the hand is selectable.
        State(Hand(CardKind.Copper, CardKind.Remodel), turn: 2002);
        Assert.False(Selectable("HandRoot", CardKind.Remodel) || Selectable("HandRoot", CardKind.Copper));
        NoException();
    }

    [Fact]
    public void SupplyPileIsBoughtOnce()
    {
        Load("single");
        // With 3 gold and no actions left, the Village pile is affordable and the Remodel pile is
        // not.
        State(Hand(CardKind.Copper), action: 0, gold: 3);
        Assert.True(Selectable("PurchaseRoot", CardKind.Village));
        Assert.False(Selectable("PurchaseRoot", CardKind.Remodel));
        Assert.Equal("", Click("PurchaseRoot", CardKind.Village));
        Assert.Equal("{\"cardcode\":7,\"cardtype\":1}", Sent);
        // A second click on the same pile sends nothing, leaving a single message.
        Assert.Equal("", Click("PurchaseRoot", CardKind.Village));
        Assert.Single(GameServerRelay.Sent);
        NoException();
    }

    [Fact]
    public void CardPulledUpIsPlayed()
    {
        Load();
        State(Hand(CardKind.Village, CardKind.Copper));
        // A 200-unit pull plays the card; after 1 s it has left the hand and sits in the top
        // animation root.
        Assert.Equal("", Drag(CardKind.Village, 200));
        EngineHost.Step(1);
        Assert.Equal("{\"cardcode\":7}", Sent);
        Assert.NotNull(Card("TopAnimationRoot", CardKind.Village));
        Assert.Null(Card("HandRoot", CardKind.Village));
        NoException();
    }

    [Fact]
    public void WindowTakesChosenCardsAndGivesThemBack()
    {
        Load();
        State(Hand(CardKind.Chapel, CardKind.Copper, CardKind.Copper, CardKind.Estate));
        // Playing the Chapel opens the QueRenYiChu confirm panel.
        Drag(CardKind.Chapel, 200);
        EngineHost.Step(1);
        Assert.True(Shown("UIRoot/QueRenYiChu"));
        Drag(CardKind.Copper, 200);
        Drag(CardKind.Estate, 200);
        // Both Coppers share one hand object with a count, so dragging one leaves count 1, and the
        // temp row then holds 2 cards.
        Assert.Equal(1, Front("HandRoot", CardKind.Copper).CardNum);
        Assert.Equal(2, Anim.transTempRoot.GetComponent<Dominion_TempController>().tempCardCount);
        // Dragging down from TempRoot returns the Copper: the hand count is back to 2 and none is
        // left in temp.
        Drag(CardKind.Copper, -200, "TempRoot");
        Assert.Equal(2, Front("HandRoot", CardKind.Copper).CardNum);
        Assert.Null(Card("TempRoot", CardKind.Copper));
        Assert.True(EngineHost.Click("Canvas/UIRoot/QueRenYiChu"));
        // Only the Estate, 30, is sent as handcards.
        Assert.Equal("{\"cardcode\":2,\"handcards\":[30],\"showcards\":[]}", Sent);
        NoException();
    }

    [Fact]
    public void LongPressOnASupplyPileShowsItLarge()
    {
        Load();
        State(Hand(CardKind.Village));
        Dominion_FingerController village = Card("PurchaseRoot", CardKind.Village).GetComponent<Dominion_FingerController>();
        Transform large = GameObject.Find("Canvas/LargeCardRoot").transform;
        var press = new UnityEngine.EventSystems.PointerEventData();
        // Holding a supply pile for 1 s shows a large Village copy at 382 × 580.
        village.OnPointerDown(press);
        EngineHost.Step(1);
        Assert.Equal("Village", large.GetChild(0).name);
        Assert.Equal(new Vector2(382f, 580f), large.GetChild(0).GetComponent<RectTransform>().sizeDelta);
        // Releasing removes the large copy after one frame.
        village.OnPointerUp(press);
        EngineHost.Frame();
        Assert.Equal(0, large.childCount);
        // A card in the hand shows no preview.
        Card("HandRoot", CardKind.Village).GetComponent<Dominion_FingerController>().OnPointerDown(press);
        EngineHost.Step(1);
        Assert.Equal(0, large.childCount);
        NoException();
    }

    [Fact]
    public void RevealRowMarksTheChosenCards()
    {
        Load();
        State(Hand(CardKind.Copper));
        // The Sentry reveals 27 and 30 and needs a choice.
        Deliver(Dominion_Data.CODE_REVEAL, new Dominion_RevealBean { cardcode = (int)CardKind.Sentry, cards = new List<int> { 27, 30 }, isneedselect = true });
        // Clicking the Estate marks it with both the destroy effect and the red frame.
        Click("HarbingerRoot", CardKind.Estate);
        Assert.True(Shown("HarbingerRoot/Estate/front/destroyEffect"));
        Assert.True(Shown("HarbingerRoot/Estate/front/SelectRed"));
        // A sideways drag of 200 moves the Copper to index 1 of the row.
        EngineHost.Drag("Canvas/HarbingerRoot/Copper", 200, 0);
        EngineHost.Step(1);
        Assert.Equal("Copper", Anim.transHarbingerRoot.GetChild(1).name);
        Assert.True(EngineHost.Click("Canvas/UIRoot/QueRenXuanZe"));
        // Only the marked Estate, 30, is listed in showcards; the merely reordered Copper is not.
        Assert.Equal("{\"cardcode\":24,\"handcards\":[],\"showcards\":[30]}", Sent);

        // The Harbinger's card to put back, and a card to discard: one marked at a time.
        Deliver(Dominion_Data.CODE_REVEAL, new Dominion_RevealBean { cardcode = (int)CardKind.Harbinger, cards = new List<int> { 28, 29 }, isneedselect = true });
        Click("HarbingerRoot", CardKind.Gold);
        Assert.True(Shown("HarbingerRoot/Gold/front/removeEffect"));
        Deliver(Dominion_Data.CODE_REVEAL, new Dominion_RevealBean { cardcode = (int)CardKind.Bandit, cards = new List<int> { 28, 29 }, isneedselect = true });
        // With the Bandit only one card stays marked: clicking Silver unmarks Gold, and the send
        // lists 28 alone.
        Click("HarbingerRoot", CardKind.Gold);
        Click("HarbingerRoot", CardKind.Silver);
        Assert.False(Shown("HarbingerRoot/Gold/front/removeEffect"));
        Assert.True(Shown("HarbingerRoot/Silver/front/removeEffect"));
        Assert.True(EngineHost.Click("Canvas/UIRoot/QueRenXuanZe"));
        Assert.Equal("{\"cardcode\":17,\"handcards\":[],\"showcards\":[28]}", Sent);
        NoException();
    }

    // What each phase lets the hand select, by card.
    static string SelectableInHand(HandCardStatus status)
    {
        // Sets the phase straight on the hand controller, bypassing any card play, and lists the
        // selectable cards in hand order.
        Anim.handCtrl.HandCardStatus = status;
        return string.Join(",", Anim.transHandRoot.Cast<Transform>().Where(t => t.GetComponentInChildren<Dominion_Card>().GetBCanBeSelected()).Select(t => t.name));
    }

    [Fact]
    public void EachPhaseSelectsItsCards()
    {
        Dominion_Data data = Load();
        int[] hand = Hand(CardKind.Moat, CardKind.Village, CardKind.Copper, CardKind.Silver, CardKind.Estate);
        // With no actions left, only the treasures Copper and Silver are selectable.
        State(hand, action: 0);
        Assert.Equal("Copper,Silver", SelectableInHand(HandCardStatus.DaPai));
        // isEndAction limits the hand to treasures even with an action still left.
        State(hand, action: 1, endAction: true);
        Assert.Equal("Copper,Silver", SelectableInHand(HandCardStatus.DaPai));
        Assert.Equal("Moat", SelectableInHand(HandCardStatus.HuChenghe));
        Assert.True(Shown("HandRoot/Moat/front/DownEffectImageCyan"));
        Assert.Equal("Moat,Village,Copper,Silver,Estate", SelectableInHand(HandCardStatus.QiPai));
        // With Bureaucart as the card being carried out, QiPai narrows to the Estate.
        data.zhixingCardCode = (int)CardKind.Bureaucart;
        Assert.Equal("Estate", SelectableInHand(HandCardStatus.QiPai));
        Assert.Equal("Moat,Village", SelectableInHand(HandCardStatus.WangZuo));
        Assert.Equal("Moat,Village,Copper,Silver,Estate", SelectableInHand(HandCardStatus.YiChu));
        Assert.Equal("Copper", SelectableInHand(HandCardStatus.QianZhuang));
        Assert.Equal("Copper,Silver", SelectableInHand(HandCardStatus.KuangKeng));
        Assert.Equal("", SelectableInHand(HandCardStatus.JiaChen));
        Assert.Equal("", SelectableInHand(HandCardStatus.OutTurn));
        // A spectator's cards never answer.
        Load("watch");
        State(hand);
        Assert.Equal("", SelectableInHand(HandCardStatus.YiChu));
        NoException();
    }

    [Fact]
    public void BuyingAndGainingCheckTheirLimits()
    {
        Dominion_Data data = Load();
        // With 5 gold and one buy, the first Village is sent; the second click, once the buy is
        // spent, prints the refusal.
        State(Hand(CardKind.Copper), action: 0, buy: 1, gold: 5);
        Click("PurchaseRoot", CardKind.Village);
        Anim.RefreshBuyCardForGameCard(5);
        Click("PurchaseRoot", CardKind.Village);
        Assert.Contains("message: 无法购买", log.ToString());
        // With Chapel's count set to 0, its click prints the empty-pile message. Across all three
        // clicks only the first Village was sent.
        data.SetCardNumWithCardCode((int)CardKind.Chapel, 0);
        Click("PurchaseRoot", CardKind.Chapel);
        Assert.Contains("message: 该牌堆已空，无法购买", log.ToString());
        Assert.Single(GameServerRelay.Sent);

        // The Workshop gains a card costing up to 4.
        State(Hand(CardKind.Workshop));
        // During the Workshop the Library pile is not selectable, and Village sends buycode 7
        // along with the Workshop's cardcode 8.
        Dominion_Card.PlayCardCallback((int)CardKind.Workshop);
        Assert.False(Selectable("PurchaseRoot", CardKind.Library));
        Click("PurchaseRoot", CardKind.Village);
        Assert.Equal("{\"buycode\":7,\"cardtype\":1,\"cardcode\":8}", Sent);

        // The Artisan gains one up to 5 into the hand, then a card of the hand goes back.
        State(Hand(CardKind.Artisan, CardKind.Estate));
        Dominion_Card.PlayCardCallback((int)CardKind.Artisan);
        // With a limit of 6 set, Gold is still refused, while Silver is gained.
        Anim.RefreshBuyCardForGameCard(6);
        Click("CashRoot", CardKind.Gold);
        Assert.Contains("message: 无法购买", log.ToString());
        Click("CashRoot", CardKind.Silver);
        EngineHost.Step(1);
        // Silver's pile drops from 10 to 9 in both the data and the label, the Silver enters the
        // hand, and the hand moves to QiPai.
        Assert.Equal(9, data.GetCardNumWithCardCode((int)CardKind.Silver));
        Assert.Equal(9, Front("CashRoot", CardKind.Silver).CardNum);
        Assert.NotNull(Card("HandRoot", CardKind.Silver));
        Assert.Equal(HandCardStatus.QiPai, Anim.handCtrl.HandCardStatus);
        Drag(CardKind.Estate, 200);
        Assert.True(EngineHost.Click("Canvas/UIRoot/QueRenXuanZe"));
        // The Estate goes back as handcards [30], with the gained Silver as getcards [28].
        Assert.Equal("{\"cardcode\":26,\"handcards\":[30],\"showcards\":[],\"getcards\":[28]}", Sent);

        // The Remodel trashes a card and gains one costing up to 2 more.
        State(Hand(CardKind.Remodel, CardKind.Silver, CardKind.Estate));
        Drag(CardKind.Remodel, 200);
        EngineHost.Step(1);
        // Only one card may be picked, so the Estate stays in hand after the Silver is taken.
        Drag(CardKind.Silver, 200);
        Drag(CardKind.Estate, 200);
        Assert.Contains("message: 最多选择1张牌", log.ToString());
        Assert.NotNull(Card("HandRoot", CardKind.Estate));
        EngineHost.Click("Canvas/UIRoot/QueRenYiChu");
        // After trashing the Silver, the Library is in reach and the Gold is not; the message
        // pairs yichucardcode 28 with maicardcode 21.
        Assert.True(Selectable("PurchaseRoot", CardKind.Library));
        Assert.False(Selectable("CashRoot", CardKind.Gold));
        Click("PurchaseRoot", CardKind.Library);
        Assert.Equal("{\"yichucardcode\":28,\"maicardcode\":21,\"maicardtype\":1,\"cardcode\":14}", Sent);
        NoException();
    }

    [Fact]
    public void PlayedCardSetsUpItsChoiceOrGoesToTheServer()
    {
        Dominion_Data data = Load();
        State(Hand(CardKind.Cellar, CardKind.Estate));
        // The Cellar opens the discard phase with a selection cap of 1000 and shows the
        // QueRenQiDiao confirm.
        Dominion_Card.PlayCardCallback((int)CardKind.Cellar);
        Assert.Equal((HandCardStatus.QiPai, 1000), (Anim.handCtrl.HandCardStatus, data.canSelectCardNum));
        Assert.True(Shown("UIRoot/QueRenQiDiao"));

        // With no Copper in hand (Cellar and Estate), the Moneylender goes straight to the server
        // with isremove 0.
        Dominion_Card.PlayCardCallback((int)CardKind.Moneylender);
        Assert.Equal("{\"isremove\":0,\"cardcode\":12}", Sent);
        // With a Copper in hand, the Moneylender sets QianZhuang instead.
        State(Hand(CardKind.Moneylender, CardKind.Copper));
        Dominion_Card.PlayCardCallback((int)CardKind.Moneylender);
        Assert.Equal(HandCardStatus.QianZhuang, Anim.handCtrl.HandCardStatus);

        // The Poacher discards a card per empty pile (the Curses), but keeps one in hand.
        State(Hand(CardKind.Poacher, CardKind.Estate));
        Dominion_Card.PlayCardCallback((int)CardKind.Poacher);
        Assert.Equal((HandCardStatus.QiPai, 1), (Anim.handCtrl.HandCardStatus, data.canSelectCardNum));
        // With only the Poacher in hand there is nothing to discard, so it is sent directly.
        State(Hand(CardKind.Poacher));
        Dominion_Card.PlayCardCallback((int)CardKind.Poacher);
        Assert.Equal("{\"cardcode\":13}", Sent);

        // While the hand is still the single Poacher, the Remodel and the Throneroom are sent
        // straight away.
        Dominion_Card.PlayCardCallback((int)CardKind.Remodel);
        Assert.Equal("{\"cardcode\":14}", Sent);
        Dominion_Card.PlayCardCallback((int)CardKind.Throneroom);
        Assert.Equal("{\"cardcode\":16}", Sent);
        // With a Village in hand the Throneroom waits in WangZuo; pulling the Village up sends it
        // as wangzuocardcode.
        State(Hand(CardKind.Throneroom, CardKind.Village));
        Dominion_Card.PlayCardCallback((int)CardKind.Throneroom);
        Assert.Equal(HandCardStatus.WangZuo, Anim.handCtrl.HandCardStatus);
        Drag(CardKind.Village, 200);
        EngineHost.Step(1);
        Assert.Equal("{\"wangzuocardcode\":7,\"cardcode\":16}", Sent);

        Dominion_Card.PlayCardCallback((int)CardKind.Vassal);
        Assert.Equal("{\"cardcode\":-6}", Sent);
        // Playing a Copper sends a message with code 301 rather than a card body.
        Dominion_Card.PlayCardCallback((int)CardKind.Copper);
        Assert.Contains("\"code\":301", GameServerRelay.Sent.Last());

        // The Library draws up to 8 cards in hand, then goes to the server.
        State(Hand(CardKind.Library, CardKind.Copper, CardKind.Copper, CardKind.Estate, CardKind.Estate), deck: new[] { 28, 27, 30, 29 });
        Dominion_Card.PlayCardCallback((int)CardKind.Library);
        EngineHost.Step(2);
        Assert.Equal("{\"cardcode\":21}", Sent);
        Assert.Equal((3, 3), (Front("HandRoot", CardKind.Copper).CardNum, Front("HandRoot", CardKind.Estate).CardNum));
        Assert.NotNull(Card("HandRoot", CardKind.Silver));
        Assert.Null(Card("HandRoot", CardKind.Gold));
        NoException();
    }

    [Fact]
    public void CardReleasedLowGoesBackOntoItsStack()
    {
        Load();
        State(Hand(CardKind.Village, CardKind.Village, CardKind.Copper));
        // A 60-unit pull falls short: the Village returns to its stack of 2, no animation starts
        // and nothing is sent.
        Drag(CardKind.Village, 60);
        EngineHost.Step(1);
        Assert.Equal(2, Front("HandRoot", CardKind.Village).CardNum);
        Assert.Equal(0, Anim.transTopAnimationRoot.childCount);
        Assert.Empty(GameServerRelay.Sent);
        // A 200-unit pull plays one Village, leaving 1 in hand, and sends it.
        Drag(CardKind.Village, 200);
        EngineHost.Step(1);
        Assert.Equal(1, Front("HandRoot", CardKind.Village).CardNum);
        Assert.Equal("{\"cardcode\":7}", Sent);
        NoException();
    }
}
