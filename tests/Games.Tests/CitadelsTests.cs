/*
 * Drives the Citadels scene end to end and plays the server's side itself. Room messages go in
 * through GameServerRelay, and EngineHost is stepped so the scene reacts. Each test then checks
 * the UI and the messages the game sends back. Start loads the scene, clears the sent log and
 * deals three fixed players, so every test that calls it begins from the same hands and coins.
 * Toasts wraps each play to capture standard output, which must hold no exception and carries the
 * messages shown to the user. The later tests call panels and player data directly to pin down the
 * local rules that the scene's jobs rest on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Citadels, loaded as the start loads it; the server's part is played with room messages.</summary>
public class CitadelsTests
{
    /// <summary>
    /// Prefix of the turn's action bar; each button is reached by appending its own two-level name.
    /// </summary>
    const string Bar = "Root/panelPlayerAction/panelPlayerAction/";
    /// <summary>
    /// Prefix of the first seat in the player list, which is the user's after Start deals userid
    /// 1001 first; the user's skills and hand cards hang under it.
    /// </summary>
    const string Me = "Root/panelPlayerList/0/Content/";

    static string toast;

    // Loads an online game of three and deals the players: the user holds cards 1, 9, 12, 19 and 2 coins.
    static Cita_Game Start(string mode = "online")
    {
        // The error must be null before anything else, so a failed load is reported as such rather
        // than as a missing object later.
        GameObject root = SceneLoader.Load("Citadels", mode, out string error);
        Assert.Null(error);
        // Clearing after the load means Sent() and Assert.Empty see only messages produced by the
        // test's own play.
        GameServerRelay.Sent.Clear();
        // Single quotes keep the JSON readable here; Recv turns them into double quotes. The
        // user's hand is 1, 9, 12, 19 with 2 coins, and Player3 starts with 1 coin and buildings 3
        // and 19.
        Recv(301, "{'playerDatas':[{'userid':1001,'nickName':'Me','coin':2,'cards':[1,9,12,19]},"
            + "{'userid':2002,'nickName':'Player2','coin':2},{'userid':2003,'nickName':'Player3','coin':1,'buildCards':[3,19]}]}");
        return root.GetComponent<Cita_Game>();
    }

    static void Recv(int code, string body, float seconds = 0.1f)
    {
        // Marking the envelope fromserver makes the game handle it as an incoming server message;
        // the body travels as a string inside it.
        GameServerRelay.Deliver(JsonMapper.ToJson(new MessageBaseBean { code = code, body = body.Replace('\'', '"'), fromserver = true }));
        // The default 0.1 s step covers immediate handlers; callers pass 1.1 or 6 where the
        // scene's reaction takes longer before it can be checked.
        EngineHost.Step(seconds);
    }

    // The last message sent: its code and its body.
    static (int code, JsonData body) Sent()
    {
        // The last sent entry is parsed twice, envelope then body string, so callers can index the
        // body as JsonData. Last() throws on an empty log, so this is only called after a send is
        // expected.
        MessageBaseBean msg = JsonMapper.ToObject<MessageBaseBean>(GameServerRelay.Sent.Last());
        return (msg.code, JsonMapper.ToObject(msg.body));
    }

    // Runs the play with standard output caught; returns the last message shown to the user. No exception may be printed.
    static string Toasts(Action play)
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // Output is redirected for the whole play, and the finally restores it even when an
        // assertion inside play throws, so a failing test does not leave the console captured.
        Console.SetOut(log);
        try { play(); }
        finally { Console.SetOut(console); }
        // Any printed text containing "Exception" fails the test, catching errors the scene logs
        // instead of throwing.
        Assert.DoesNotContain("Exception", log.ToString());
        // The whole captured text is returned; callers search it with Contains or count
        // occurrences of a message.
        return log.ToString();
    }

    /// <summary>
    /// EngineHost.Click reports whether the path was found; passing the path as the assertion
    /// message names the object that was missing.
    /// </summary>
    static void Click(string path) => Assert.True(EngineHost.Click(path), path);

    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    // Whether the object is there and active (Find would make a scene placeholder for a missing one).
    static bool Active(string path)
    {
        string[] names = path.Split('/');
        // The walk starts from the scene root matching the first segment and descends by child
        // name, so a missing step leaves t null instead of creating anything.
        Transform t = EngineHost.Roots.FirstOrDefault(g => g.name == names[0])?.transform;
        foreach (string name in names.Skip(1))
            t = t?.Cast<Transform>().FirstOrDefault(c => c.name == name);
        // True only when every segment exists and the object and all its parents are active.
        return t != null && t.gameObject.activeInHierarchy;
    }

    // The user's turn as heroid.
    static Cita_PlayerData MyTurn(Cita_Game game, int heroid)
    {
        // The 1.1 s step lets the turn's UI come up before the test clicks; the returned player
        // data is the live object that tests then change directly.
        Recv(305, "{'userid':1001,'heroid':" + heroid + "}", 1.1f);
        return game.GetPlayerDataByUserid(1001);
    }

    [Fact]
    public void RolesAreDealtAndTheUserPicksOneWithTwoClicks()
    {
        Toasts(() =>
        {
            Cita_Game game = Start();
            // Six roles are offered, with role 6 hidden and role 8 shown; the 6 s step lets the
            // dealing settle before the table's discard images are read.
            Recv(302, "{'heroRoles':[1,2,3,4,5,7],'hideHeroRoles':[6],'showHeroRoles':[8]}", 6);
            Cita_PanelTable table = GameObject.Find("Canvas/PanelTable").GetComponent<Cita_PanelTable>();
            // The hidden role shows only the face-down hero_0 sprite, while the shown role uses
            // its own sprite, hero_8.
            Assert.Equal(new[] { "hero_0", "hero_8" }, new[] { table.abandonHeroDown[0].sprite.name, table.abandonHeroUp[0].sprite.name });
            // Before the user is asked to pick, slot 1 of the role row is inactive.
            Assert.False(Active("Canvas/PanelSelectedHero/Content/Heros/1"));

            Recv(303, "{'userid':1001,'heroRoles':[1,2,3,4,5,7]}");
            // The first click on a slot only enlarges it, to scale 2 after 0.5 s, checked to two
            // decimal places; nothing is sent yet.
            Click("Canvas/PanelSelectedHero/Content/Heros/3");
            EngineHost.Step(0.5f);
            Assert.Equal(2f, GameObject.Find("Canvas/PanelSelectedHero/Content/Heros/3").transform.localScale.x, 2);
            // A second click on the enlarged slot sends 304. Slot 3 carries heroid 2 here, so a
            // slot's index is not the role id.
            Click("Canvas/PanelSelectedHero/Content/Heros/3");
            Assert.Equal((304, 2), (Sent().code, (int)Sent().body["heroid"]));

            // With isLast set, the echo hides the picked slot while slot 7 stays; after 1.1 s the
            // user's seat shows hero_2 and the pick panel is closed.
            Recv(304, "{'userid':1001,'heroid':2,'isLast':true}");
            Assert.Equal((false, true), (Active("Canvas/PanelSelectedHero/Content/Heros/3"), Active("Canvas/PanelSelectedHero/Content/Heros/7")));
            EngineHost.Step(1.1f);
            Assert.Equal("hero_2", game.panelPlayerList[0].GetHeroImage().sprite.name);
            Assert.False(Active("Canvas/PanelSelectedHero"));

            // The next round's row names no role until the user is asked to pick.
            Recv(302, "{'heroRoles':[1,2,3,4,5,7],'hideHeroRoles':[6],'showHeroRoles':[8]}", 6);
            // The new deal clears the slot's name text until the user's own pick request arrives.
            Assert.Equal("", Text("Canvas/PanelSelectedHero/Content/Heros/3/Name"));

            // Another player's action turn reveals his role on his seat, index 1.
            Recv(305, "{'userid':2002,'heroid':4}", 1.1f);
            Assert.Equal("hero_4", game.panelPlayerList[1].GetHeroImage().sprite.name);
        });
    }

    [Fact]
    public void ABuildingScoresItsCostWithARisingLabel()
    {
        Toasts(() =>
        {
            Cita_Game game = Start();
            MyTurn(game, 4);
            // Card 12 scores its cost once and is paid once: the label reads +1, the score ends at
            // 1 and the coin falls from 2 to 1.
            Recv(310, "{'userid':1001,'cardid':12}");
            Assert.Equal("+1", Text("Canvas/prefab_AnimScoreRise(Clone)/Text"));
            Assert.Equal((1, 1), (game.GetPlayerDataByUserid(1001).score, game.GetPlayerDataByUserid(1001).coin));
            // After 3 s the rising label is gone or inactive.
            EngineHost.Step(3);
            Assert.False(Active("Canvas/prefab_AnimScoreRise(Clone)"));
        });
    }

    [Fact]
    public void TheTurnBarTakesCoinsThenEndsTheTurn()
    {
        Toasts(() =>
        {
            Cita_Game game = Start();
            MyTurn(game, 4);
            // Ending the turn is not yet offered at the very start of the turn.
            Assert.False(game.panelPlayerAction.btnActionStop.interactable);
            // The coin-or-card button opens a chooser, and choosing coins sends 307.
            Click(Bar + "btnCoinOrCard/btnCoinOrCard");
            Click("Root/panelSelectCoinOrCardAction/panelSelectCoinOrCardAction/ButtonCoin");
            Assert.Equal(307, Sent().code);
            // The server grants 2 gold: 2 + 2 = 4. The coin-or-card button is then disabled so it
            // cannot be taken again.
            Recv(307, "{'userid':1001,'goldnum':2}");
            Assert.Equal(4, game.GetPlayerDataByUserid(1001).coin);
            Assert.False(game.panelPlayerAction.btnCoinOrCard.interactable);
            // Stopping sends 306 with the heroid the user is playing, 4.
            Click(Bar + "btnActionStop/btnActionStop");
            Assert.Equal((306, 4), (Sent().code, (int)Sent().body["heroid"]));
        });
    }

    [Fact]
    public void TheMagicianResetsAndTheLaboratoryDiscardsTheCardsPicked()
    {
        Toasts(() =>
        {
            Cita_Game game = Start();
            // ShiYanShi is added to the buildings before the turn so its skill, 101, appears in
            // the user's skill row.
            game.GetPlayerDataByUserid(1001).buildCards.Add(Cita_UniqueCardID.ShiYanShi);
            MyTurn(game, 3);
            // Skill2, then hand cards 0 and 2 of 1, 9, 12, 19, then the reset panel's confirm: the
            // skilldata lists the ids 1 and 12, not the indexes.
            Click(Me + "Skills/Skill2");
            Click(Me + "Cards/Card0");
            Click(Me + "Cards/Card2");
            Click(Bar + "objectActionReset/objectActionReset/ButtonConfirm");
            Assert.Equal((2, "[1,12]"), ((int)Sent().body["skilldata"]["skillid"], Sent().body["skilldata"]["cards"].ToJson()));
            // Confirming the reset brings the bar back to its main action panel.
            Assert.True(Active(Bar + "objectActionMain/objectActionMain"));

            // Card3 is id 19, so the discard confirm sends skill 101 with abandonCards [19].
            Click(Me + "Skills/Skill101");
            Click(Me + "Cards/Card3");
            Click(Bar + "objectActionAbandonCard/objectActionAbandonCard/ButtonConfirm");
            Assert.Equal((101, "[19]"), ((int)Sent().body["skilldata"]["skillid"], Sent().body["skilldata"]["abandonCards"].ToJson()));
        });
    }

    [Fact]
    public void OneOfTwoDrawnCardsIsKept()
    {
        string log = Toasts(() =>
        {
            Start();
            // Two cards are drawn, and slot ImageCard1 shows the second id, 12.
            Recv(308, "{'userid':1001,'cardids':[4,12]}");
            Assert.Equal("card_12", GameObject.Find("Root/panelSelectCard/panelSelectCard/Content/Cards/ImageCard1").GetComponent<Image>().sprite.name);
            // Confirming before any card is picked prints the prompt asserted after the play.
            Click("Root/panelSelectCard/panelSelectCard/ButtonConfirm");
            Click("Root/panelSelectCard/panelSelectCard/Content/Cards/ImageCard1");
            Click("Root/panelSelectCard/panelSelectCard/ButtonConfirm");
            // Once a card is picked, confirm sends 309 with the kept id.
            Assert.Equal((309, 12), (Sent().code, (int)Sent().body["cardid"]));
        });
        Assert.Contains("请选择一张卡牌！", log);
    }

    [Fact]
    public void TheAssassinNamesARoleOtherThanHisOwn()
    {
        Toasts(() =>
        {
            Cita_Game game = Start();
            // Roles 5, 1 and 7 are recorded as selected and role 3 as hidden before the turn; the
            // target panel then leaves slot 3 inactive.
            game.GetTableData().selectedHeroRoles.AddRange(new[] { 5, 1, 7 });
            game.GetTableData().hideHeroRoles.Add(3);
            MyTurn(game, 1);
            Click(Me + "Skills/Skill0");
            Assert.Equal("请选择刺杀对象", game.panelImplementActionByHero.textTitle.text);
            Assert.False(game.panelImplementActionByHero.objectHeros[3].activeSelf);
            // Slot 1, then its Comfirm button: the 311 message carries skill 0 and targetHeroid 5,
            // so slot 1 resolves to heroid 5 with this table.
            Click("Root/panelImplementActionByHero/panelImplementActionByHero/objectHeros/1");
            Click("Root/panelImplementActionByHero/panelImplementActionByHero/objectHeros/1/Comfirm");
            Assert.Equal((311, 0, 5), (Sent().code, (int)Sent().body["skilldata"]["skillid"], (int)Sent().body["skilldata"]["targetHeroid"]));
        });
    }

    [Fact]
    public void TheWarlordDestroysABuildingOfTheSeatHePicks()
    {
        Toasts(() =>
        {
            Cita_Game game = Start();
            // Seat 2's buildings are replaced with 5 and 19, so the destroyed id can be traced.
            game.GetPlayerDataByUserid(2003).buildCards = new List<int> { 5, 19 };
            MyTurn(game, 8);
            // Outside the skill, clicking a seat only previews its buildings, and the destroy
            // button stays hidden.
            Click("Root/panelPlayerList/2");
            Assert.False(game.panelPreviewOrDestroyCard.btnDestroy.activeSelf);
            // Skill13 marks seat 2 with a border as a possible target.
            Click(Me + "Skills/Skill13");
            Assert.True(Active("Root/panelPlayerList/2/Content/Border"));
            Click("Root/panelPlayerList/2");
            // Building 0 is id 5, so destroying it sends targetUserid 2003 and destroyCardid 5;
            // the border is cleared afterwards.
            Click("Root/panelPreviewOrDestroyCard/panelPreviewOrDestroyCard/gameObjectCards/0");
            Click("Root/panelPreviewOrDestroyCard/panelPreviewOrDestroyCard/btnDestroy/btnDestroy");
            JsonData skill = Sent().body["skilldata"];
            Assert.Equal((13, 2003, 5), ((int)skill["skillid"], (int)skill["targetUserid"], (int)skill["destroyCardid"]));
            Assert.False(Active("Root/panelPlayerList/2/Content/Border"));
        });
    }

    [Fact]
    public void TheHintBannerNamesWhoActs()
    {
        Toasts(() =>
        {
            Start();
            // A pick request for another user puts his nickname in the banner inside a rich-text
            // colour tag.
            Recv(303, "{'userid':2002}");
            Assert.Equal("<color=#09FFFFFF>Player2</color> 正在选择角色", Text("Root/panelPlayerAcitonHint/panelPlayerAcitonHint/Text"));
            // On an action turn the banner also names the role for heroid 6 in parentheses.
            Recv(305, "{'userid':2003,'heroid':6}");
            Assert.Equal("<color=#09FFFFFF>Player3</color> (商人) 正在行动", Text("Root/panelPlayerAcitonHint/panelPlayerAcitonHint/Text"));
        });
    }

    [Fact]
    public void GameOverShowsTheRowsAndTheUserHearsHisOwnResult()
    {
        Toasts(() =>
        {
            Start();
            // The audio manager is given the two result clips by name, so the clip that was played
            // can be read back.
            Cita_AudioManager.Instance.audioClips = new[] { new AudioClip { name = "music_game_winner" }, new AudioClip { name = "music_game_lose" } };
            // The user's row is second in the list, with iswin 1, 8 points and 5 experience.
            Recv(125, "{'gameOver':[{'playerId':2002,'nickname':'Player2','iswin':2,'scoreSet':{'totalScore':12}},"
                + "{'playerId':1001,'nickname':'Me','iswin':1,'addExp':5,'scoreSet':{'totalScore':8}}]}");
            // No round has been played since Start, so the round count reads 0.
            Assert.Equal("本局游戏共经历 0 轮", Text("Root/panelGameOver/panelGameOver/textTime/textTime"));
            Assert.Equal(new[] { "Me", "8分", "5" }, new[] { Text("Root/panelGameOver/panelGameOver/nickname/1"),
                Text("Root/panelGameOver/panelGameOver/score/1/Text"), Text("Root/panelGameOver/panelGameOver/textExp/textExp") });
            // The third AudioSource ends up holding the lose clip for the user's result.
            Assert.Equal("music_game_lose", Cita_AudioManager.Instance.GetComponents<AudioSource>()[2].clip.name);
            // Continue loads the Hall scene.
            Click("Root/panelGameOver/panelGameOver/Content/Buttons/ButtonContinue");
            Assert.Equal("Hall", EngineHost.LoadedScene);
        });
    }

    [Fact]
    public void TheKingsTaxIsOfferedOnceAndItsCoinsAreAdded()
    {
        Toasts(() =>
        {
            Cita_Game game = Start();
            MyTurn(game, 4);
            // Skill5 is not offered while the user plays heroid 4.
            Assert.False(Active(Me + "Skills/Skill5"));
            // Skill4 is sent right away as 311 with that skill id.
            Click(Me + "Skills/Skill4");
            Assert.Equal((311, 4), (Sent().code, (int)Sent().body["skilldata"]["skillid"]));
            // The result adds 2 coins: 2 + 2 = 4. The skill then disappears, so it cannot be taken
            // a second time.
            Recv(311, "{'userid':1001,'skilldata':{'skillid':4},'skillresult':{'coin':2,'cards':[]}}");
            Assert.Equal(4, game.GetPlayerDataByUserid(1001).coin);
            Assert.False(Active(Me + "Skills/Skill4"));
        });
    }

    [Fact]
    public void TheRecoverRequestGoesThroughTheGamesSenderAndTheAnswerRestoresTheTurn()
    {
        Toasts(() =>
        {
            Cita_Game game = Start();
            // The recover request goes out through the same relay as code 320, with the user id as
            // its body.
            NetManager.Instance().RecoverGame();
            Assert.Equal("{\"code\":320,\"body\":\"1001\"}", GameServerRelay.Sent.Last());
            // The recover data replaces round, table and player state. With the user current and
            // nowMsgCode 308, the card pick reopens on forPickCardList 7 and 8.
            Recv(100, "{'gameRecoverData':{'currentPlayerId':1001,'nowMsgCode':308,'roundNum':3,'forPickCardList':[7,8],"
                + "'tableData':{'killheroId':5},'playerDataList':[{'userid':1001,'nickName':'Me','coin':6,'heroid':4},{'userid':2002,'nickName':'Player2'}]}}");
            Assert.Equal((3, 5, 6), (game.roundNum, game.GetTableData().killheroId, game.GetPlayerDataByUserid(1001).coin));
            Assert.True(Active("Root/panelPlayerAction/panelPlayerAction"));
            // The restored turn still offers no stop button, as at a fresh turn's start.
            Assert.False(game.panelPlayerAction.btnActionStop.interactable);
            Assert.Equal("card_8", GameObject.Find("Root/panelSelectCard/panelSelectCard/Content/Cards/ImageCard1").GetComponent<Image>().sprite.name);
            // Only two players come back, so seat 2 is inactive.
            Assert.False(Active("Root/panelPlayerList/2"));
        });
    }

    // The local rules behind the jobs.

    [Fact]
    public void BuildingNeedsACardTheCoinsAndNoTwinUnlessTheQuarryIsBuilt()
    {
        string log = Toasts(() =>
        {
            Cita_Game game = Start();
            Cita_PlayerData me = MyTurn(game, 4);
            // Each of the first three build attempts is refused locally: no card picked, then card
            // 9 from Card1, then card 12 once 12 is already built. The messages are asserted after
            // the play.
            Click(Bar + "btnBuildCard/btnBuildCard");
            Click(Me + "Cards/Card1");
            Click(Bar + "btnBuildCard/btnBuildCard");
            me.buildCards.Add(12);
            Click(Me + "Cards/Card2");
            Click(Bar + "btnBuildCard/btnBuildCard");
            // None of those refusals reached the relay.
            Assert.Empty(GameServerRelay.Sent);
            // With CaiShiChang built, the same card 12 passes the twin check and 310 is sent.
            me.buildCards.Add(Cita_UniqueCardID.CaiShiChang);
            Click(Bar + "btnBuildCard/btnBuildCard");
            Assert.Equal(310, Sent().code);
        });
        Assert.Contains("请选择需要建造的卡牌！", log);
        Assert.Contains("金币不足，无法建造！", log);
        Assert.Contains("您不能建造相同的建筑！", log);
    }

    [Fact]
    public void TheFactoryTakesOneOffASpecialBuilding()
    {
        Toasts(() =>
        {
            Cita_Game game = Start();
            Cita_PlayerData me = MyTurn(game, 7);
            me.cards = new List<int> { Cita_UniqueCardID.GongChang, Cita_UniqueCardID.BaoLei };
            // Hand and coins are set directly: 7 coins to start.
            me.coin = 7;
            // The server's build echo for card 23 takes 5 coins: 7 - 5 = 2.
            Recv(310, "{'userid':1001,'cardid':23}");
            Assert.Equal(2, me.coin);
            // Card0 can still be built from 2 coins; the echo for card 19 then leaves 0, so that
            // build took both coins.
            Click(Me + "Cards/Card0");
            Click(Bar + "btnBuildCard/btnBuildCard");
            Assert.Equal(310, Sent().code);
            Recv(310, "{'userid':1001,'cardid':19}");
            Assert.Equal(0, me.coin);
        });
    }

    [Fact]
    public void DestroyRefusesNoPickTheKeepAndTooFewCoinsAndForgetsAnOldPick()
    {
        string log = Toasts(() =>
        {
            Cita_Game game = Start();
            MyTurn(game, 8);
            Cita_PanelPreviewOrDestroyCard panel = game.panelPreviewOrDestroyCard;
            // Opens the destroy view on seat 2003's buildings 19 and 4.
            panel.ShowDestroyCards(new List<int> { 19, 4 }, 2003);
            // Confirming with no pick prints the prompt, the first of the two counted below.
            panel.Confirm_DestroyCard();
            // Card 19 is refused as a keep that cannot be destroyed.
            panel.Click_Card(0);
            panel.Confirm_DestroyCard();
            // Card 4 is refused for coins.
            panel.Click_Card(1);
            panel.Confirm_DestroyCard();
            // Reopening the view for another seat forgets the old pick, so confirming prints the
            // prompt a second time.
            panel.ShowDestroyCards(new List<int> { 4 }, 2002);
            panel.Confirm_DestroyCard();
            Assert.Empty(GameServerRelay.Sent);
        });
        Assert.Contains("不能摧毁城墙，请重新选择！", log);
        Assert.Contains("金币不足，无法摧毁！请重新选择！", log);
        // Split yields one piece more than there are occurrences, so Length - 1 counts exactly two
        // prompts.
        Assert.Equal(2, log.Split("请选择需要摧毁的卡牌").Length - 1);
    }

    [Fact]
    public void TheThiefMayNotNameTheAssassinHimselfOrTheKilledRole()
    {
        string log = Toasts(() =>
        {
            Cita_Game game = Start();
            Cita_TableData table = game.GetTableData();
            // Roles 1, 2 and 6 are selected, 6 and 1 are hidden, and 6 is killed; the steal panel
            // then offers two roles.
            table.selectedHeroRoles.AddRange(new[] { 1, 2, 6 });
            table.hideHeroRoles.AddRange(new[] { 6, 1 });
            table.killheroId = 6;
            MyTurn(game, 2);
            Cita_PanelImplementActionByHero panel = game.panelImplementActionByHero;
            panel.ShowPlayerStealHero();
            Assert.Equal(2, panel.objectHeros.Count(o => o.activeSelf));
            // Each of these choices is refused with a printed message, and none sends.
            panel.OnSelectedHero(2);
            panel.OnSelectedHero(0);
            panel.OnSelectedHero(1);
            // The kill panel, reused in the same turn, also refuses slot 0; the relay stays empty
            // throughout.
            panel.ShowPlayerKillHero();
            panel.OnSelectedHero(0);
            Assert.Empty(GameServerRelay.Sent);
        });
        Assert.Contains("被刺杀玩家，不能被偷！", log);
        Assert.Contains("1号刺客不能被偷！", log);
        Assert.Contains("不能刺杀自己！", log);
    }

    [Fact]
    public void ResetHeroInfoGivesEachRoleItsSkillsAndTheBuildingsTheirs()
    {
        // TieJiangPu among the buildings is what puts card skill "100" into cardSkill.
        Cita_PlayerData player = new Cita_PlayerData { buildCards = new List<int> { Cita_UniqueCardID.TieJiangPu } };
        player.ResetHeroInfo(Cita_HeroRole.Architect, true);
        // As Architect with the flag true, buildNum is 3 and the skill keys are 10 and 11.
        Assert.Equal(new[] { 3, 10, 11 }, player.skillKeys.Prepend(player.buildNum));
        // Skill "11" is set true here, while card skill "100" stays false.
        Assert.True(player.skill["11"]);
        Assert.False(player.cardSkill["100"]);
        // Switching to General with false gives buildNum 1 and skills 12 and 13. The skill map
        // holds 2 entries, so the Architect's skills do not linger.
        player.ResetHeroInfo(Cita_HeroRole.General, false);
        Assert.Equal(new[] { 1, 12, 13, 2 }, player.skillKeys.Prepend(player.buildNum).Append(player.skill.Count));
    }

    [Fact]
    public void TheDeckHoldsSixtySevenDistricts()
    {
        // InitCards must run first; InitGameFreeCardids then returns the 67 ids of the full deck.
        Cita_CardHelper.Instance().InitCards();
        Assert.Equal(67, Cita_CardHelper.Instance().InitGameFreeCardids().Count);
    }
}
