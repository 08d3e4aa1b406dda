/*
 * Checks Gizmos rules on the master and on the player bean. The scene tests load a single-player
 * game and wait in MyTurn until the user's turn opens. They then send moves through Act as
 * code-301 messages and read the master's players back after a pause. The last two tests call the
 * rule helper and the player bean directly, with no scene. Red builds cards of colour 4, priced at
 * payNum balls of that colour and scoring their level.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The rules the Gizmos jobs rest on: the master's checks, chain effects and end of game, and the player's bean.</summary>
public class GizmosRulesTests
{
    static Gizmos_CardBean Red(int level, int payNum) => new Gizmos_CardBean { color = 4, level = level, type = 3, score = level, payNum = payNum, payColor = 4, orderCardSkillBean = new Gizmos_OrderCardSkillBean() };

    // A single-player game (the start's own), run until the user's first turn.
    static Gizmos_Master MyTurn(out Gizmos_GameControl gc)
    {
        gc = SceneLoader.Load("Gizmos", "single", out _).GetComponent<Gizmos_GameControl>();
        // The wait lasts at most 60 steps and stops once the turn is the user's and his action
        // state is 1; the assertion below fails if that never happens.
        for (int second = 0; second < 60 && !(gc.turnSeat == gc.meSeat && gc.playerActionState == 1); second++)
            EngineHost.Step(1);
        Assert.Equal(gc.meSeat, gc.master.nowSeat);
        return (Gizmos_Master)gc.master;
    }

    static void Act(Gizmos_GameControl gc, Gizmos_PlayerActionBean action, float seconds = 8)
    {
        // Each move is stamped with the user's id, so only the seat in the action says whose move
        // it claims to be.
        action.playerId = NetManager.Instance().userData.userid;
        gc.SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean { code = 301, body = JsonMapper.ToJson(action) }));
        // The steps afterwards let the master handle the move; the default is 8.
        EngineHost.Step(seconds);
    }

    [Fact]
    public void MasterRefusesAMoveOutOfTurnOrBeyondTheAllowance()
    {
        Gizmos_Master master = MyTurn(out Gizmos_GameControl gc);
        Gizmos_PlayerBean me = master.playerBeans[gc.meSeat], other = master.playerBeans[1];
        int others = other.BallNum;
        // A pick claimed for seat 1 during the user's turn changes nothing.
        Act(gc, new Gizmos_PlayerActionBean { playerSeat = 1, actionType = 1 });
        Assert.Equal(others, other.BallNum);

        // Skipping a search that was never opened is refused, and the turn's allowance stays.
        Act(gc, new Gizmos_PlayerActionBean { playerSeat = gc.meSeat, actionType = 8 });
        int mine = me.BallNum;
        Act(gc, new Gizmos_PlayerActionBean { playerSeat = gc.meSeat, actionType = 1 });
        Act(gc, new Gizmos_PlayerActionBean { playerSeat = gc.meSeat, actionType = 1 });
        // Two picks in one turn add only one ball, because a pick is allowed once per turn.
        Assert.Equal(mine + 1, me.BallNum);
    }

    [Fact]
    public void BuildingARedCardFiresTheRedBuildTrigger()
    {
        Gizmos_Master master = MyTurn(out Gizmos_GameControl gc);
        Gizmos_PlayerBean me = master.playerBeans[gc.meSeat];
        // A type-5 card whose build skill adds a score whenever a red card is built.
        Gizmos_CardBean trigger = new Gizmos_CardBean { color = 4, level = 1, type = 5, buildCardSkillBean = new Gizmos_BuildCardSkillBean { redAdd1Score = true } };
        me.BuildACard(trigger);
        master.cards1_show[0] = Red(1, 1);
        me.red = 1;
        int score = me.AllScore;
        // This builds the level-1 show card at index 0, paying the single red ball.
        Act(gc, new Gizmos_PlayerActionBean { playerSeat = gc.meSeat, actionType = 2, cardFrom = 1, cardIndex = 0, payBalls = new Gizmos_PayBallActionBean { payBalls = new List<int> { 4 }, useCardActions = new List<Gizmos_PayBallCardActionBean>() } });
        // The card's point and the trigger's score card.
        Assert.Equal(0, me.red);
        Assert.Equal(score + 1 + 1, me.AllScore);
    }

    [Fact]
    public void GameEndsWhenTheRoundComesBackToTheFirstSeat()
    {
        Gizmos_Master master = MyTurn(out Gizmos_GameControl gc);
        int startSeat = master.startSeat;
        master.playerBeans[gc.meSeat].level3CardsNum = 4;
        // The level-3 count is set to four and action 7 is sent with zero steps, so the first seat
        // recorded below is still the user's.
        Act(gc, new Gizmos_PlayerActionBean { playerSeat = gc.meSeat, actionType = 7 }, 0);
        // The seats after the user's play out the round; his turn does not come again.
        List<int> seats = new List<int>();
        for (int second = 0; second < 120 && !master.isGameOver; second++)
        {
            if (!seats.Contains(master.nowSeat))
                seats.Add(master.nowSeat);
            EngineHost.Step(1);
        }
        Assert.True(master.isGameOver);
        List<int> rest = new List<int>();
        // The expected seats run from the user's seat up to the start seat, exclusive. With 3
        // players, start seat 1 and user seat 2, that gives 2 and then 0.
        for (int seat = gc.meSeat; seat != startSeat; seat = (seat + 1) % gc.playerNum)
            rest.Add(seat);
        Assert.Equal(rest, seats);
        Assert.Equal(startSeat, master.nowSeat);
    }

    [Fact]
    public void ConvertersAndDiscountsMakeACardAffordable()
    {
        Gizmos_PlayerBean player = new Gizmos_PlayerBean { black = 1 };
        Gizmos_CardBean card = Red(1, 1);
        // One black ball cannot pay a red cost of 1.
        Assert.False(Gizmos_Tool.ComputePlayerCanBuildCard(player, card));

        Gizmos_CardBean converter = new Gizmos_CardBean { type = 2, exchangeCardSkillBean = new Gizmos_ExchangeCardSkillBean { exchangeList = new List<Gizmos_ExchangeBallBean> { new Gizmos_ExchangeBallBean { fromColor = 1, toColor = 5, toNum = 1 } } } };
        player.BuildACard(converter);
        // The converter turns colour 1 into one ball of colour 5 and makes the card affordable.
        // Once it is marked as used, it no longer counts.
        Assert.True(Gizmos_Tool.ComputePlayerCanBuildCard(player, card));
        converter.hasUse = true;
        Assert.False(Gizmos_Tool.ComputePlayerCanBuildCard(player, card));

        player.red = 1;
        player.enableBuildCard2Minus1BallNum = 1;
        // One red ball plus the level-2 discount of one pays a cost of 2. A level-3 card gets no
        // discount, so it stays out of reach.
        Assert.True(Gizmos_Tool.ComputePlayerCanBuildCard(player, Red(2, 2)));
        Assert.False(Gizmos_Tool.ComputePlayerCanBuildCard(player, Red(3, 2)));
    }

    [Fact]
    public void UpgradeRaisesLimitsAndItsDiscountComesBackEachTurn()
    {
        Gizmos_PlayerBean player = new Gizmos_PlayerBean();
        int balls = player.ballMaxNum;
        player.BuildACard(new Gizmos_CardBean { type = 1, level = 3, score = 2, appendCardSkillBean = new Gizmos_AppendCardSkillBean { addBallMaxNum = 1, buildCard2Minus1BallNum = 1, forbidSearch = true } });
        // Building the upgrade raises the ball limit by one, grants one level-2 discount, counts
        // one level-3 card and adds its score of 2.
        Assert.Equal(new[] { balls + 1, 1, 1, 2 }, new[] { player.ballMaxNum, player.enableBuildCard2Minus1BallNum, player.level3CardsNum, player.score });
        Assert.True(player.forbidSearch);

        player.enableBuildCard2Minus1BallNum = 0;
        player.enableChooseBallNum = 1;
        // ResetActionNum puts the discount back to the 1 the card granted and sets
        // enableChooseBallNum to 0.
        player.ResetActionNum();
        Assert.Equal(new[] { 1, 0 }, new[] { player.enableBuildCard2Minus1BallNum, player.enableChooseBallNum });
    }
}
