using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using Stones;
using UnityEngine;
using Xunit;

/// <summary>Stones, loaded as the start loads it.</summary>
public class StonesTests
{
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

    static PlayerBean Me(StonesGame game) => Get<GameObject>(game, "me").GetComponent<Player>().bean;

    static GameState State(StonesGame game) => Get<GameState>(game, "state");

    static string Logged(Action<StringWriter> play)
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            play(log);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", log.ToString());
        return log.ToString();
    }

    // The first active object under the path whose name starts so, and for which the test holds.
    static string First(string path, string prefix, Func<GameObject, bool> test = null)
    {
        foreach (Transform t in GameObject.Find(path).transform)
            if (t.gameObject.activeSelf && t.name.StartsWith(prefix) && (test == null || test(t.gameObject)))
                return path + "/" + t.name;
        return null;
    }

    // Plays the user's turns: the dearest card he can buy (its highlight is on), else the gems the rule lets him take.
    static int PlayMyTurns(StonesGame game, int turns, Func<bool> done)
    {
        int myTurns = 0;
        for (int second = 0; second < 600 && myTurns < turns && !done(); second++)
        {
            EngineHost.Step(1);
            if (State(game) == GameState.PullStones)
            {
                StonesBean s = Me(game).stones;
                string box = "stoneBox_" + (s.white > 0 ? "white" : s.blue > 0 ? "blue" : s.green > 0 ? "green" : s.red > 0 ? "red" : "brown");
                EngineHost.Click("Root/" + box + "/" + box);
                continue;
            }
            if (State(game) != GameState.PlayerTurn || game.btn_submit.activeSelf)
                continue;
            myTurns++;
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
            EngineHost.Step(1);
            EngineHost.Click("Root/btn_submit/btn_submit");
        }
        return myTurns;
    }

    [Fact]
    public void SinglePlayerTakesGemsBuysAndRobotsPlay()
    {
        Logged(output =>
        {
            StonesGame game = Load("single");
            Assert.Equal(5, PlayMyTurns(game, 5, () => false));
            List<PlayerBean> beans = game.playersLayer.transform.Cast<Transform>().Select(t => t.GetComponent<Player>().bean).ToList();
            Assert.Equal(3, beans.Count(b => b.stones.allStoneNum() + b.whiteCards.Count + b.blueCards.Count + b.greenCards.Count + b.redCards.Count + b.brownCards.Count > 0));
            Assert.True(Me(game).score + Me(game).stones.allStoneNum() > 0);
        });
    }

    [Fact]
    public void ReachingFifteenPointsEndsTheRoundWithTheRanking()
    {
        string log = Logged(output =>
        {
            StonesGame game = Load("single");
            PlayMyTurns(game, 1, () => false);
            Me(game).score = 15;
            PlayMyTurns(game, 3, () => output.ToString().Contains("game over:"));
        });
        Assert.Contains("game over:", log);
        Assert.Matches(@"1\. Me (1[5-9]|2\d) pt", log);
    }
}
