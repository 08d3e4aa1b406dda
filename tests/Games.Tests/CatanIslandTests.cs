using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatanIsland;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>CatanIsland, loaded as the start loads it.</summary>
public class CatanIslandTests
{
    const string Sure = "Root/view_Sure/view_Sure/Btn_Sure";

    static GameControl Load(string mode, int seed = 1)
    {
        GameObject root = SceneLoader.Load("CatanIsland", mode, out string error);
        Assert.Null(error);
        UnityEngine.Random.InitState(seed);
        GameServerRelay.Sent.Clear();
        return root.GetComponent<GameControl>();
    }

    // Runs the play with standard output caught, and returns what it printed; the engine prints exceptions there.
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
        File.WriteAllText("/tmp/catan/log.txt", log.ToString());
        Assert.DoesNotContain("Exception", log.ToString());
        return log.ToString();
    }

    // Clicks the first object of the board layer that the game has lit (put in the raycast).
    static bool ClickLit(string layer, int count)
    {
        for (int i = 0; i < count; i++)
            if (EngineHost.Click("Root/" + layer + "/" + layer + "/" + i))
                return true;
        return false;
    }

    // The human's part of a single game: confirm, discard, place what is lit, roll, build what he can, end the turn.
    static void PlayMyPart(GameControl gc)
    {
        string choose = "Root/chooseResourceControl/chooseResourceControl/";
        if (gc.chooseResourceControl.gameObject.activeSelf)
        {
            CatanPlayerControl me = gc.playerControls[gc.meSeat];
            int[] held = { 0, me.wood, me.brick, me.sheep, me.rice, me.stone };
            for (int n = 0; n < gc.chooseResourceControl.chooseMax; n++)
            {
                int most = Enumerable.Range(1, 5).OrderByDescending(t => held[t]).First();
                held[most]--;
                EngineHost.Click(choose + "Res_" + most);
            }
            EngineHost.Click(choose + "Btn_Sure");
            return;
        }
        if (EngineHost.Click(Sure) || ClickLit("BuildsLayer", 54) || ClickLit("RoadsLayer", 72) || ClickLit("ResourcesLayer", 19)
            || EngineHost.Click("Root/Btn_Dice/Btn_Dice") || EngineHost.Click("Root/Btn_levelUpBuild/Btn_levelUpBuild")
            || EngineHost.Click("Root/Btn_build/Btn_build") || EngineHost.Click("Root/Btn_road/Btn_road"))
            return;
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
            Assert.Contains(gc.playerControls, p => p.allScore >= 10);
        });
        Assert.Contains("game over (local", log);
    }
}
