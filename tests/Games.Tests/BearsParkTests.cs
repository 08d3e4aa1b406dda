using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>BearsPark, loaded as the start loads it, and the rules its jobs rest on.</summary>
public class BearsParkTests
{
	static BearsPark_GameControl Load(string mode)
	{
		GameObject root = SceneLoader.Load("BearsPark", mode, out string error);
		Assert.Null(error);
		GameServerRelay.Sent.Clear();
		return root.GetComponent<BearsPark_GameControl>();
	}

	// A field of the master that only its own client would know.
	static T Get<T>(BearsPark_Master master, string name) => (T)typeof(BearsPark_Master).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(master);

	static BearsPark_PlayerBean Me(BearsPark_GameControl gc) => Get<List<BearsPark_PlayerBean>>((BearsPark_Master)gc.master, "playerBeans")[gc.meSeat];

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
		Assert.DoesNotContain("Exception", log.ToString());
		return log.ToString();
	}

	static void Act(BearsPark_GameControl gc, BearsPark_ActionBean action, float seconds = 3)
	{
		action.isrobot = action.isRobort = false;
		action.seatNum = gc.meSeat;
		gc.SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean { code = 301, body = JsonMapper.ToJson(action) }));
		EngineHost.Step(seconds);
	}

	// A single-player game run until the user's first turn.
	static BearsPark_Master MyTurn(out BearsPark_GameControl gc)
	{
		gc = Load("single");
		for (int second = 0; second < 60 && gc.playerActionState != 1; second++)
			EngineHost.Step(1);
		Assert.Equal(gc.meSeat, gc.master.nowSeat);
		return (BearsPark_Master)gc.master;
	}

	// The user's next action as a player would choose it: lay a tile, take what it covered (a green tile, or a
	// park area and lay it), or take a green tile when nothing fits.
	static BearsPark_ActionBean Choose(BearsPark_GameControl gc)
	{
		BearsPark_Master master = (BearsPark_Master)gc.master;
		BearsPark_PlayerBean me = Me(gc);
		if (Get<bool>(master, "needPutMap"))
			return BearsPark_AI.ComputPutMap(me, me.maps[0].type);
		List<int> resources = Get<List<int>>(master, "coveredResources");
		bool choose = Get<PlayerActionType>(master, "playerActionType") == PlayerActionType.ChooseResource;
		if (choose && resources.Contains((int)PlayerActionType.ChooseMap))
			return new BearsPark_ActionBean { actionType = (int)DamnitAPlaceActionType.GetAMap, mapIndex = master.maps1.Count > 0 ? 1 : 2 };
		BearsPark_ActionBean put = choose ? null : BearsPark_AI.ComputPutACard(me);
		if (put != null)
			return put;
		List<BearsPark_CardBean>[] piles = { master.wcCards, master.playgrounds, master.foodStreets, master.rivers, master.houses_bjx, master.houses_xm, master.houses_gbx, master.houses_wwx };
		int type = Array.FindIndex(piles, p => p.Count > 0) + 1;
		return new BearsPark_ActionBean { actionType = (int)DamnitAPlaceActionType.GetACard, cardType = type > 0 ? type : master.fences[0].type };
	}

	[Fact]
	public void SinglePlayerGameIsPlayedToTheRanking()
	{
		string log = Logged(output =>
		{
			BearsPark_GameControl gc = Load("single");
			int myActions = 0;
			for (int second = 0; second < 3000 && !output.ToString().Contains("game over ("); second++)
			{
				EngineHost.Step(1);
				BearsPark_Master master = (BearsPark_Master)gc.master;
				if (gc.turnSeat == gc.meSeat && (Get<PlayerActionType>(master, "playerActionType") != PlayerActionType.Idle || Get<bool>(master, "needPutMap")))
				{
					Act(gc, Choose(gc), 0);
					myActions++;
				}
			}
			Assert.True(Me(gc).finishedCards.Count > 3);
			Assert.True(myActions > 10);
		});
		Assert.Contains("game over (local", log);
	}
}
