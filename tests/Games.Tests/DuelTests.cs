/*
 * Drives the Duel scene through server messages and checks what it shows and sends. Each test
 * loads a mode with Load, which also empties the relay's sent list. It then feeds a game-data
 * table and further messages through Deliver, which wraps each one as a server envelope and steps
 * the engine once. Me and Oppo build two fixed players whose numbers feed the game-over rows and
 * the end-of-game scoring. Scored runs that scoring directly on players whose scores start at
 * zero, so what it returns is just what the rules added. Panel text and visibility are read back
 * by scene path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Output;

/// <summary>Duel, loaded as the start loads it, with the server's messages delivered through the room relay.</summary>
public class DuelTests
{
    const string Canvas = "Canvas/";

    /// <summary>
    /// Load empties the relay's sent list after loading, so later assertions on Sent see only what
    /// the test's own clicks and messages caused.
    /// </summary>
    static Duel_Game Load(string mode)
    {
        GameObject root = SceneLoader.Load("Duel", mode, out string error);
        Assert.Null(error);
        GameServerRelay.Sent.Clear();
        return root.GetComponent<Duel_Game>();
    }

    static void Deliver(int code, object body)
    {
        // IncludeFields is needed because the beans are built from public fields, which
        // System.Text.Json otherwise skips. The serialized body then travels as a string inside
        // the envelope.
        string json = JsonSerializer.Serialize(body, new JsonSerializerOptions { IncludeFields = true });
        GameServerRelay.Deliver(JsonSerializer.Serialize(new { code, body = json, fromserver = true }));
        // One step lets the scene handle the message before the test reads the result.
        EngineHost.Step(1);
    }

    /// <summary>
    /// Self player, id 1001: one of two wonders built, two progress tokens, card lists keyed by
    /// category, and a three-entry military track.
    /// </summary>
    static Duel_PlayerInfo Me() => new Duel_PlayerInfo
    {
        playerId = 1001, nickname = "Me", forcePoint = 4, rGold = 8, score = 20,
        wonders = new Dictionary<int, Duel_WonderCardBean> { { 501, new Duel_WonderCardBean { isBuilt = true } }, { 502, new Duel_WonderCardBean() } },
        ownScience = new Dictionary<int, int> { { 1, 1 }, { 2, 0 }, { 3, 2 } },
        ownDevelop = new List<int> { 401, 406 },
        earCards = new Dictionary<int, List<int>> { { 1, new List<int> { 101, 102, 103 } }, { 2, new List<int> { 104, 105 } }, { 7, new List<int> { 321, 326 } } },
        militaryGoldPunishment = new[] { 0, 2, 5 },
    };

    /// <summary>
    /// Opponent, id 2002: three built wonders, 11 gold, and one card in each of categories 1, 2 and
    /// 7.
    /// </summary>
    static Duel_PlayerInfo Oppo() => new Duel_PlayerInfo
    {
        playerId = 2002, nickname = "Player2", forcePoint = 1, rGold = 11, score = 25,
        wonders = new Dictionary<int, Duel_WonderCardBean> { { 503, new Duel_WonderCardBean { isBuilt = true } }, { 504, new Duel_WonderCardBean { isBuilt = true } }, { 505, new Duel_WonderCardBean { isBuilt = true } } },
        ownDevelop = new List<int> { 403 },
        earCards = new Dictionary<int, List<int>> { { 1, new List<int> { 107 } }, { 2, new List<int> { 108 } }, { 7, new List<int> { 327 } } },
        militaryGoldPunishment = new[] { 0, 2, 5 },
    };

    static void Table(int conflictIndicator, Duel_PlayerInfo me, Duel_PlayerInfo oppo)
    {
        // Players are sent in self-then-opponent order.
        Deliver(Duel_Game.CODE_GAME_DATA, new Duel_Game.Duel_GameData { tableGameData = new Duel_TableGameData { conflictIndicator = conflictIndicator }, playerInfos = new List<Duel_PlayerInfo> { me, oppo } });
    }

    /// <summary>
    /// The player list puts 2002 before 1001, and only 1001 gets 30 experience plus gold and
    /// standing.
    /// </summary>
    static void GameOver(int winner, Duel_GameOverData.Duel_WinType winType) => Deliver(Duel_Game.CODE_GAME_OVER, new Duel_GameOverData
    {
        winner = winner, winType = winType,
        playerlist = new List<Duel_GameOverData.Duel_GameOverPlayerInfo> { new Duel_GameOverData.Duel_GameOverPlayerInfo { playerId = 2002, addExp = 10 }, new Duel_GameOverData.Duel_GameOverPlayerInfo { playerId = 1001, addExp = 30, addGold = 20, addStanding = 5 } },
    });

    /// <summary>
    /// Each label is a child named like its parent, so "PanelGameOver/textName_1" reads
    /// Canvas/PanelGameOver/textName_1/textName_1.
    /// </summary>
    static string Text(string path) => GameObject.Find(Canvas + path + "/" + path.Substring(path.LastIndexOf('/') + 1)).GetComponent<Text>().text;

    /// <summary>
    /// GameObject.Find returns only active objects, so this is true only when the object both
    /// exists and is active.
    /// </summary>
    static bool Active(string path) => GameObject.Find(Canvas + path) != null;

    [Fact]
    public void GameOverPanelShowsWinnerFirstWithBadgeAndRewards()
    {
        Logged(() =>
        {
            Load("online");
            Table(9, Me(), Oppo());
            GameOver(2002, Duel_GameOverData.Duel_WinType.Military);
            // The winner, 2002, fills row 1 even though the table lists Me first. Its row reads
            // war 1, gold 11, three built wonders, science 0 and the unchanged 25, because a
            // military win adds no end-of-game scoring.
            Assert.Equal(new[] { "Player2", "1", "11", "3", "0", "25" }, new[] { Text("PanelGameOver/textName_1"), Text("PanelGameOver/textWar_1"), Text("PanelGameOver/textGold_1"), Text("PanelGameOver/textWonder_1"), Text("PanelGameOver/textScience_1"), Text("PanelGameOver/textScore_1") });
            // Me's row shows one built wonder out of two and the 20 it started with.
            Assert.Equal(new[] { "Me", "4", "8", "1", "2", "20" }, new[] { Text("PanelGameOver/textName_2"), Text("PanelGameOver/textWar_2"), Text("PanelGameOver/textGold_2"), Text("PanelGameOver/textWonder_2"), Text("PanelGameOver/textScience_2"), Text("PanelGameOver/textScore_2") });
            // The win badge goes with the winner's row, and the self icon goes with 1001's row,
            // which is second here.
            Assert.True(Active("PanelGameOver/imageWinType_1/imageWinType_1"));
            Assert.False(Active("PanelGameOver/imageWinType_2/imageWinType_2"));
            Assert.True(Active("PanelGameOver/iconSelf_2/iconSelf_2"));
            // Only 1001's 30 experience is shown, not the winner's 10.
            Assert.Equal("30<color=#28CA00FF>经验</color>", Text("PanelGameOver/textEXP"));
            // The self player lost, so the lose clip is on the long audio source.
            Assert.Equal("Sound_GameLose", Duel_AudioManager.Instance.longAudioSource.clip.name);
        });
    }

    [Fact]
    public void ScoreVictoryAddsTheEndOfGameScoring()
    {
        Load("online");
        Table(4, Me(), Oppo());
        GameOver(1001, Duel_GameOverData.Duel_WinType.Score);
        // Me: 20 + military 5 + Mathematics 2 tokens * 3 + shipowners 5 + builders 3 wonders * 2 + gold 8 / 3.
        // Player2: 25 + moneylenders 11 / 3 + gold 11 / 3.
        Assert.Equal("44", Text("PanelGameOver/textScore_1"));
        Assert.Equal("31", Text("PanelGameOver/textScore_2"));
    }

    [Fact]
    public void ContinueLeavesTheRoomWhenWatchingAndIsBlockedInReplay()
    {
        Load("replay");
        Table(0, Me(), Oppo());
        GameOver(1001, Duel_GameOverData.Duel_WinType.Surrender);
        // In replay the click is handled, but no scene is loaded.
        Assert.True(EngineHost.Click(Canvas + "PanelGameOver/Content/Buttons/BtnContinue"));
        Assert.Null(EngineHost.LoadedScene);

        Load("watch");
        Table(0, Me(), Oppo());
        GameOver(1001, Duel_GameOverData.Duel_WinType.Surrender);
        // Share only writes to the log here, and Logged returns that output.
        Assert.Contains("share score", Logged(() => EngineHost.Click(Canvas + "PanelGameOver/Content/Buttons/BtnShare")));
        Assert.True(EngineHost.Click(Canvas + "PanelGameOver/Content/Buttons/BtnContinue"));
        // Continue sends exactly one leave message, code 111, with an empty action and the user id
        // 1001.
        Assert.Equal(new[] { "{\"code\":111,\"body\":\"{\\\"action\\\":\\\"\\\",\\\"userid\\\":1001}\"}" }, GameServerRelay.Sent);
        Assert.Equal("Hall", EngineHost.LoadedScene);
        // After leaving, the static run mode is Online again.
        Assert.Equal(RunMode.Online, Duel_Game.runMode);
    }

    [Fact]
    public void TutorialNoticeConfirmsAStepOrQuitsTheTutorial()
    {
        Load("guide");
        int step = Duel_Guide.Instance().step;
        // Confirm hides the notice and moves the tutorial on by exactly one step.
        Assert.True(EngineHost.Click(Canvas + "PanelGuideNotice/BtnConfirm"));
        Assert.False(Active("PanelGuideNotice"));
        Assert.Equal(step + 1, Duel_Guide.Instance().step);

        Load("guide");
        // Cancel quits to the Hall and sends exactly one message; Sent was emptied by the Load
        // just above.
        Assert.True(EngineHost.Click(Canvas + "PanelGuideNotice/BtnCancel"));
        Assert.Equal("Hall", EngineHost.LoadedScene);
        Assert.Single(GameServerRelay.Sent);
    }

    [Fact]
    public void ConflictMoveTakesTheLostGoldFromTheOpponent()
    {
        Logged(() =>
        {
            Duel_Game game = Load("online");
            Table(1, Me(), Oppo());
            // The marker moves from 1 to 4 toward the opponent, passing one gold token worth 2.
            Deliver(Duel_Game.CODE_CONFLICT_MOVE, new Duel_Game.Duel_ConflictMoveData { playerId = 1001, startPosition = 1, endPosition = 4, losedGold = new[] { 2 } });
            // Eight more steps let the move play out before the checks.
            EngineHost.Step(8);
            Assert.Equal(4, game.GetTableGameData().conflictIndicator);
            // The opponent's 11 gold drops by the 2 lost, to 9. The change label shows -2 followed
            // by a trailing space.
            Assert.Equal(9, game.GetOppoPlayerInfo().rGold);
            Assert.Equal("9", Text("PanelPlayerOpponentInfo/textGold"));
            Assert.Equal("-2金币 ", Text("PanelPlayerOpponentInfo/textChange"));
            // Once the move is done, the centre content is no longer active.
            Assert.False(Active("PanelLeftConflict/transCenterContent/transCenterContent"));
        });
    }

    [Fact]
    public void ProgressTokenRowShowsTheTokensAndOpensOne()
    {
        Load("online");
        Table(0, Me(), Oppo());
        // With tokens 401 and 406 owned, slot 1 shows and opens 406, while slot 2 stays hidden.
        Assert.True(Active("PanelPlayerSelfInfo/PanelDevelopCard/1"));
        Assert.False(Active("PanelPlayerSelfInfo/PanelDevelopCard/2"));
        Assert.Equal("spriteDevelop5", GameObject.Find(Canvas + "PanelPlayerSelfInfo/PanelDevelopCard/1").GetComponent<Image>().sprite.name);
        Assert.True(EngineHost.Click(Canvas + "PanelPlayerSelfInfo/PanelDevelopCard/1"));
        Assert.Equal("406", Text("PanelSeeDevelopCard/textDevelop"));
    }

    // The end-of-game scoring of a table with the indicator, the players' own scores set to 0; returns what each gained.
    static int[] Scored(int conflictIndicator, Duel_PlayerInfo me, Duel_PlayerInfo oppo)
    {
        Duel_Game game = Load("online");
        // Both scores are zeroed before the table is sent, so the returned scores equal exactly
        // what the scoring added.
        me.score = oppo.score = 0;
        Table(conflictIndicator, me, oppo);
        // Transform.Find also reaches the inactive game-over panel, so CalculateScore runs without
        // any game-over message.
        GameObject.Find("Canvas").transform.Find("PanelGameOver").GetComponent<Duel_PanelGameOver>().CalculateScore();
        return new[] { game.GetSelfPlayerInfo().score, game.GetOppoPlayerInfo().score };
    }

    /// <summary>
    /// A player with only an id has no gold, tokens, cards or wonders, so only the rule under test
    /// can score.
    /// </summary>
    static Duel_PlayerInfo Bare(int playerId) => new Duel_PlayerInfo { playerId = playerId };

    [Theory]
    [InlineData(0, 0, 0)]
    [InlineData(2, 2, 0)]
    [InlineData(3, 5, 0)]
    [InlineData(6, 10, 0)]
    [InlineData(-1, 0, 2)]
    [InlineData(-5, 0, 5)]
    [InlineData(-9, 0, 10)]
    public void MilitaryPointsGoToTheSideTheMarkerStandsOn(int conflictIndicator, int self, int oppo)
    {
        // The sign of the marker picks who scores and its distance picks how much. Both 2 and -1
        // give 2, both 3 and -5 give 5, both 6 and -9 give 10, and 0 gives nobody anything.
        Assert.Equal(new[] { self, oppo }, Scored(conflictIndicator, Bare(1001), Bare(2002)));
    }

    [Fact]
    public void MathematicsGivesItsOwnerThreePointsATokenAndGoldOneInThree()
    {
        Duel_PlayerInfo oppo = Bare(2002);
        oppo.ownDevelop = new List<int> { 401, 403, 406 };
        oppo.rGold = 8;
        // Three tokens including 406 give 3 × 3 = 9, and 8 gold gives 8 / 3 = 2.
        Assert.Equal(new[] { 0, 9 + 2 }, Scored(0, Bare(1001), oppo));
        Duel_PlayerInfo me = Bare(1001);
        me.ownDevelop = new List<int> { 406 };
        // 406 alone gives 3, and the opponent without it gets nothing from this rule.
        Assert.Equal(new[] { 3, 0 }, Scored(0, me, Bare(2002)));
    }

    // Me: 3 brown, 2 grey, 1 blue, 1 wonder built, 8 gold; Player2: 1 brown, 1 grey, 3 blue, 3 wonders, 11 gold.
    [Theory]
    [InlineData(321, 5)]  // shipowners: brown and grey of the city with more (mine)
    [InlineData(322, 3)]  // magistrates: blue of the city with more (the opponent's)
    [InlineData(326, 6)]  // builders: two a wonder of the city with more
    [InlineData(327, 3)]  // moneylenders: one for three coins of the richer
    public void GuildScoresFromTheCityThatHasMore(int guild, int points)
    {
        Duel_PlayerInfo me = Me();
        // Clearing the tokens removes Mathematics, so only the guild and gold score.
        me.ownDevelop.Clear();
        me.earCards = new Dictionary<int, List<int>> { { 1, new List<int> { 1, 2, 3 } }, { 2, new List<int> { 4, 5 } }, { 3, new List<int> { 6 } }, { 7, new List<int> { guild } } };
        Duel_PlayerInfo oppo = Oppo();
        oppo.ownDevelop.Clear();
        oppo.earCards = new Dictionary<int, List<int>> { { 1, new List<int> { 7 } }, { 2, new List<int> { 8 } }, { 3, new List<int> { 9, 10, 11 } } };
        // Each side also scores its gold: 8 / 3 = 2 for Me and 11 / 3 = 3 for the opponent, who
        // owns no guild here.
        Assert.Equal(new[] { points + 8 / 3, 11 / 3 }, Scored(0, me, oppo));
    }

    [Fact]
    public void OpponentsMoveTakesMyGoldDownToZero()
    {
        Logged(() =>
        {
            Duel_Game game = Load("online");
            Duel_PlayerInfo me = Me();
            me.rGold = 3;
            Table(-1, me, Oppo());
            // The marker moves from -1 to -6 toward Me, passing tokens of 2 and 5, but Me holds
            // only 3 gold.
            Deliver(Duel_Game.CODE_CONFLICT_MOVE, new Duel_Game.Duel_ConflictMoveData { playerId = 2002, startPosition = -1, endPosition = -6, losedGold = new[] { 2, 5 } });
            EngineHost.Step(12);
            // Gold stops at 0, and the opponent gains nothing from the loss.
            Assert.Equal(new[] { 0, 11 }, new[] { game.GetSelfPlayerInfo().rGold, game.GetOppoPlayerInfo().rGold });
            Assert.Equal("0", Text("PanelPlayerSelfInfo/textGold"));
            // The change label shows the 3 actually taken, not the 7 on the tokens.
            Assert.Equal("-3金币 ", Text("PanelPlayerSelfInfo/textChange"));
        });
    }

    [Fact]
    public void TrackHidesTheMilitaryTokensAlreadyTaken()
    {
        Logged(() =>
        {
            Load("online");
            Duel_PlayerInfo me = Me();
            me.militaryGoldPunishment = new[] { 0, 0, 5 };
            Duel_PlayerInfo oppo = Oppo();
            // A short list from the server is not read past its end.
            oppo.militaryGoldPunishment = new[] { 0 };
            Table(-3, me, oppo);
            const string gold = "PanelLeftConflict/objectAll/objectAll/LoseGold/";
            // Index 1 of each track holds the 2 token and index 2 the 5 token, and a 0 there hides
            // that token. So Me's two is gone and its five stays, while both of the opponent's
            // tokens stay shown.
            Assert.Equal(new[] { false, true, true, true }, new[] { Active(gold + "ImageSelfLosedTwo"), Active(gold + "ImageSelfLosedFive"), Active(gold + "ImageOppoLosedTwo"), Active(gold + "ImageOppoLosedFive") });
        });
    }
}
