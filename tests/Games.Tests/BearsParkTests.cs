/*
 * Drives the BearsPark scene the way play would, then checks its rules by reading the master's
 * private fields through reflection. Load clears the relay's record of sent messages. Act stamps
 * each move as the user's own, wraps it as a code 301 message, passes it to the game control's
 * SendMsg and advances the engine clock. MyTurn and Choose let the local single-player game reach
 * the user's turn and answer it as the built-in AI would. The online test feeds messages marked as
 * coming from the server through the relay, and most checks read the text captured by Logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;
using static Output;

/// <summary>BearsPark, loaded as the start loads it, and the rules its jobs rest on.</summary>
public class BearsParkTests
{
	/// <summary>
	/// Clearing the relay's Sent list after the scene has loaded means a later check such as
	/// Sent[0] sees only messages sent by the test itself.
	/// </summary>
	static BearsPark_GameControl Load(string mode)
	{
		GameObject root = SceneLoader.Load("BearsPark", mode, out string error);
		Assert.Null(error);
		GameServerRelay.Sent.Clear();
		return root.GetComponent<BearsPark_GameControl>();
	}

	// A field of the master that only its own client would know.
	static T Get<T>(BearsPark_Master master, string name) => (T)typeof(BearsPark_Master).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(master);

	/// <summary>
	/// The cast to BearsPark_Master throws in any mode whose master is another type. The private
	/// playerBeans list is indexed by seat.
	/// </summary>
	static BearsPark_PlayerBean Me(BearsPark_GameControl gc) => Get<List<BearsPark_PlayerBean>>((BearsPark_Master)gc.master, "playerBeans")[gc.meSeat];

	/// <summary>
	/// Both robot flags are cleared and the seat is set to the user's, so the master treats the
	/// message as the user's own move rather than a robot's.
	/// </summary>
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
		// This allows at most 60 one-second steps. State 1 means the user is asked to act, and the
		// assert then confirms that the master also gives the turn to the user's seat.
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
		// While a taken park area still waits to be laid, the AI places the first area in the
		// user's hand.
		if (Get<bool>(master, "needPutMap"))
			return BearsPark_AI.ComputPutMap(me, me.maps[0].type);
		List<int> resources = Get<List<int>>(master, "coveredResources");
		bool choose = Get<PlayerActionType>(master, "playerActionType") == PlayerActionType.ChooseResource;
		// The area comes from pile 1 while maps1 still holds any, otherwise from pile 2.
		if (choose && resources.Contains((int)PlayerActionType.ChooseMap))
			return new BearsPark_ActionBean { actionType = (int)DamnitAPlaceActionType.GetAMap, mapIndex = master.maps1.Count > 0 ? 1 : 2 };
		// While choosing a covered reward, no tile is laid. Otherwise the AI returns null when no
		// tile in hand fits.
		BearsPark_ActionBean put = choose ? null : BearsPark_AI.ComputPutACard(me);
		if (put != null)
			return put;
		List<BearsPark_CardBean>[] piles = { master.wcCards, master.playgrounds, master.foodStreets, master.rivers, master.houses_bjx, master.houses_xm, master.houses_gbx, master.houses_wwx };
		// FindIndex gives -1 when every pile is empty, so type becomes 0 and the first fence's
		// type is used instead. For example, with no toilets but some playgrounds left, the index
		// is 1 and the type is 2.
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
			// The loop is capped at 3000 engine seconds and stops as soon as the captured output
			// reports a game over.
			for (int second = 0; second < 3000 && !output.ToString().Contains("game over ("); second++)
			{
				EngineHost.Step(1);
				BearsPark_Master master = (BearsPark_Master)gc.master;
				// The user acts only on his own turn, and only while the master waits for an
				// action or for an area to be laid.
				if (gc.turnSeat == gc.meSeat && (Get<PlayerActionType>(master, "playerActionType") != PlayerActionType.Idle || Get<bool>(master, "needPutMap")))
				{
					// Zero seconds are passed here because the loop's own step advances the clock.
					Act(gc, Choose(gc), 0);
					myActions++;
				}
			}
			Assert.True(Me(gc).finishedCards.Count > 3);
			Assert.True(myActions > 10);
		});
		Assert.Contains("game over (local", log);
	}

	static void Deliver(int code, string body)
	{
		// The fromserver flag makes the relay hand the message to the game as a server broadcast,
		// and the one-second step lets it be applied.
		GameServerRelay.Deliver(JsonMapper.ToJson(new MessageBaseBean { code = code, body = body, fromserver = true }));
		EngineHost.Step(1);
	}

	[Fact]
	public void OnlineRoomReachesTheControlAndMovesGoToTheRoom()
	{
		string log = Logged(output =>
		{
			BearsPark_GameControl gc = Load("online");
			// A PlayerActionCue for seat 0 must set both the turn and action state 1, the same
			// state that MyTurn waits for in local play.
			Deliver((int)BearsParkMessageCode.PlayerActionCue, "{\"code\":1,\"seatNum\":0}");
			Assert.Equal(new[] { 0, 1 }, new[] { gc.turnSeat, gc.playerActionState });
			Act(gc, new BearsPark_ActionBean { playerId = 1001, actionType = (int)DamnitAPlaceActionType.GetACard, cardType = 1 });
			// In online mode the move is not played locally: it leaves through the relay as a code
			// 301 message.
			Assert.Contains("\"code\":301", GameServerRelay.Sent[0]);

			NetManager.Instance().userData.roomMemberDataList[1].offLine = true;
			// Code 112 carries the whole member list; the offline flag on member 1 must reach
			// playersInfo[1].
			Deliver(112, JsonMapper.ToJson(NetManager.Instance().userData.roomMemberDataList));
			Assert.True(gc.playersInfo[1].offLine);
			Deliver(118, "{\"userid\":1001,\"targetuserid\":2002,\"giftid\":3}");
			Deliver(118, "{\"userid\":2003,\"targetuserid\":1001,\"giftid\":4}");
			// Code 125 is the result message, and the game-over line it causes is checked below.
			Deliver(125, "{\"useStep\":9,\"players\":[{\"playerId\":2002,\"nickname\":\"Player2\",\"score\":20,\"sortnum\":0}]}");
		});
		Assert.Contains("gift 3: 1001 -> 2002", log);
		Assert.Contains("gift 4: 2003 -> 1001", log);
		Assert.Contains("game over (online", log);
	}

	/// <summary>
	/// A type-1 tile with a single cell at its origin, so it fits any free cell.
	/// </summary>
	static BearsPark_CardBean Toilet() => new BearsPark_CardBean { type = 1, pices = { new BearsPark_CardPiceBean { xy = new[] { 0, 0 } } } };

	// The user lays a toilet on the first free cell of his park that gives the reward (0 for none).
	static BearsPark_MapPiceBean LayAToilet(BearsPark_GameControl gc, int reward)
	{
		BearsPark_PlayerBean me = Me(gc);
		// Find returns null when no free cell carries that reward, and the mapXy read below would
		// then throw.
		BearsPark_MapPiceBean cell = me.allMapPices.Find(p => !p.filled && p.actionType == reward);
		// The tile is put in hand first so that PutACard has a type-1 tile to lay.
		me.cards_wc.Add(Toilet());
		Act(gc, new BearsPark_ActionBean { actionType = (int)DamnitAPlaceActionType.PutACard, cardType = 1, xy = cell.mapXy }, 0);
		return cell;
	}

	[Fact]
	public void ARewardCoveredIsTakenAndAHigherOneServesForALowerTile()
	{
		BearsPark_Master master = MyTurn(out BearsPark_GameControl gc);
		BearsPark_MapPiceBean cell = LayAToilet(gc, (int)MapPiceActionType.GetACard2);
		Assert.True(cell.filled);
		// Covering a GetACard2 cell must not end the turn. It leaves the master choosing from
		// coveredResources, which holds the single value 2.
		Assert.Equal(PlayerActionType.ChooseResource, Get<PlayerActionType>(master, "playerActionType"));
		Assert.Equal(new List<int> { 2 }, Get<List<int>>(master, "coveredResources"));
		int toilets = master.wcCards.Count;
		// A reward of 2 is used here to take a type-1 tile, so the pile shrinks by one and the
		// hand ends with just that new toilet.
		Act(gc, new BearsPark_ActionBean { actionType = (int)DamnitAPlaceActionType.GetACard, cardType = 1 });
		Assert.Equal(toilets - 1, master.wcCards.Count);
		Assert.Single(Me(gc).cards_wc);
		Assert.NotEqual(gc.meSeat, master.nowSeat);
	}

	[Fact]
	public void ATakenParkAreaIsLaidBesideThePark()
	{
		BearsPark_Master master = MyTurn(out BearsPark_GameControl gc);
		LayAToilet(gc, (int)MapPiceActionType.GetAMap);
		// The area expected from pile 1 is the last one in maps1.
		BearsPark_MapBean area = master.maps1[master.maps1.Count - 1];
		Act(gc, new BearsPark_ActionBean { actionType = (int)DamnitAPlaceActionType.GetAMap, mapIndex = 1 }, 0);
		Assert.True(Get<bool>(master, "needPutMap"));
		Act(gc, new BearsPark_ActionBean { actionType = (int)DamnitAPlaceActionType.PutAMap, mapType = area.type, xy = new[] { 1, 0 } });
		BearsPark_PlayerBean me = Me(gc);
		// After the park area is laid at placement (1, 0), the park holds two areas and 32 cells.
		Assert.Equal(new[] { 2, 32 }, new[] { me.finishedMaps.Count, me.allMapPices.Count });
		// Placement x is scaled by 4. A cell at (a, b) in the area lands at (4 + a, b) in the
		// park.
		Assert.Equal(new[] { 4 + area.pices[5].xy[0], area.pices[5].xy[1] }, area.pices[5].mapXy);
		Assert.NotEqual(gc.meSeat, master.nowSeat);
	}

	static List<string> Cells(BearsPark_CardBean card) => card.pices.ConvertAll(p => p.xy[0] + "," + p.xy[1]);

	[Fact]
	public void TurningATileTurnsItAloneAboutItsFirstCell()
	{
		BearsPark_Master master = MyTurn(out _);
		List<string> template = Cells(BearsPark_GameDatas.cards[2]);
		// Turn 1 must change only this pile's copy. The next tile in the pile and the template in
		// GameDatas keep their cells, so piles do not share cell lists with the data.
		BearsPark_Tool.ChangeCardBeanForRotateCard(master.foodStreets[0], 1);
		Assert.Equal(new List<string> { "0,0", "0,1", "-1,0" }, Cells(master.foodStreets[0]));
		Assert.Equal(template, Cells(master.foodStreets[1]));
		Assert.Equal(template, Cells(BearsPark_GameDatas.cards[2]));
		// Turns 4-7 flip the tile first.
		BearsPark_Tool.ChangeCardBeanForRotateCard(master.foodStreets[1], 4);
		Assert.Equal(new List<string> { "0,0", "-1,0", "0,1" }, Cells(master.foodStreets[1]));
	}

	[Fact]
	public void AnAchievementGivesItsTopCardOncePerPlayer()
	{
		BearsPark_Master master = MyTurn(out BearsPark_GameControl gc);
		BearsPark_PlayerBean me = Me(gc);
		// The achievements are replaced by one stack of two type-1 cards, scores 2 then 6. With
		// two toilets already finished, laying a third meets the goal.
		master.goldCardBeansList.Clear();
		master.goldCardBeansList.Add(new List<BearsPark_GoldCardBean> { new BearsPark_GoldCardBean { type = 1, score = 2 }, new BearsPark_GoldCardBean { type = 1, score = 6 } });
		me.finishedCards.AddRange(new[] { Toilet(), Toilet() });
		int score = me.score;
		LayAToilet(gc, 0);
		// The card taken is the later one in the list, worth 6, and its score is added to the
		// player's.
		Assert.Equal(6, me.goldCards.Single().score);
		Assert.Equal(score + 6, me.score);
		// A second judgement must not call back, because the player already holds a card from this
		// stack.
		BearsPark_Tool.JudgePlayerReceiveAGoldCard(me, master.goldCardBeansList, (i, cards, maps) => Assert.Fail("twice"));
	}

	[Fact]
	public void AFullAreaWinsTheTopBearStatueOnItsPit()
	{
		BearsPark_Master master = MyTurn(out BearsPark_GameControl gc);
		BearsPark_PlayerBean me = Me(gc);
		BearsPark_MapBean area = me.finishedMaps[0];
		List<BearsPark_MapPiceBean> open = area.pices.FindAll(p => !p.filled && p.actionType == 0);
		// Every cell of the first area is filled except its pit and one free cell with no reward.
		// The test relies on that cell being the first such cell LayAToilet finds.
		foreach (BearsPark_MapPiceBean p in area.pices)
			p.filled = p.actionType != (int)MapPiceActionType.SignScoreCard && p != open[0];
		// The statue expected is the last one in scoreCards.
		BearsPark_ScoreCardBean statue = master.scoreCards[master.scoreCards.Count - 1];
		int score = me.score;
		LayAToilet(gc, 0);
		BearsPark_MapPiceBean pit = area.pices.Find(p => p.actionType == (int)MapPiceActionType.SignScoreCard);
		Assert.True(area.isFull && pit.filled);
		Assert.Same(statue, me.scoreCards.Single());
		// The won statue records the pit's park coordinates, and its score is added to the
		// player's.
		Assert.Equal(pit.mapXy, statue.xyOnMap);
		Assert.Equal(score + statue.score, me.score);
	}

	[Fact]
	public void GameEndsWhenTheRoundComesBackToTheSeatThatFilledItsPark()
	{
		string log = Logged(output =>
		{
			BearsPark_Master master = MyTurn(out BearsPark_GameControl gc);
			BearsPark_PlayerBean me = Me(gc);
			// With the start area marked full and three more full areas at x 1 to 3, the park
			// counts as filled before the toilet is laid.
			me.finishedMaps[0].isFull = true;
			for (int i = 1; i < 4; i++)
				me.finishedMaps.Add(new BearsPark_MapBean { isFull = true, placeXy = new[] { i, 0 } });
			LayAToilet(gc, 0);
			List<int> seats = new List<int>();
			// Each seat that holds the turn is recorded, for at most 120 seconds or until game
			// over.
			for (int second = 0; second < 120 && !output.ToString().Contains("game over ("); second++)
			{
				if (!seats.Contains(master.nowSeat))
					seats.Add(master.nowSeat);
				EngineHost.Step(1);
			}
			Assert.Equal(gc.meSeat, master.gameOverSeat);
			// Seats 0, 1 and 2 play in order, and the game ends with the turn back on the seat
			// that filled its park.
			Assert.Equal(new List<int> { 0, 1, 2 }, seats);
			Assert.Equal(gc.meSeat, master.nowSeat);
		});
		Assert.Contains("game over (local", log);
	}

	[Fact]
	public void RankingIsByScoreThenByCellsLaid()
	{
		BearsPark_Master master = MyTurn(out BearsPark_GameControl gc);
		List<BearsPark_PlayerBean> players = Get<List<BearsPark_PlayerBean>>(master, "playerBeans");
		// Seats 0 and 1 tie at 10 and seat 2 leads with 12. Seat 1 gets a tile from the data and
		// seat 0 the one-cell toilet, so the tie is broken by cells laid.
		players[0].score = players[1].score = 10;
		players[2].score = 12;
		players[1].finishedCards.Add(BearsPark_GameDatas.cards[1]);
		players[0].finishedCards.Add(Toilet());
		BearsPark_GameOverBean over = JsonMapper.ToObject<BearsPark_GameOverBean>(master.GetGameOverBodyJsonString(null, new AlvaraBaseGameOverBean()));
		// The expected order is 2, then 1 (more cells than the toilet's one), then 0, with sortnum
		// numbering the places 0, 1, 2.
		Assert.Equal(new[] { 2, 1, 0 }, over.players.ConvertAll(p => p.seatNum));
		Assert.Equal(new[] { 0, 1, 2 }, over.players.ConvertAll(p => p.sortnum));
	}
}
