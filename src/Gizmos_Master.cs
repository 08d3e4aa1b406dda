/*
 * Runs the server side of one card-and-ball game. It deals three tiers of card decks into face-up
 * slots and six balls from a box, then takes turn actions as JSON. Each action is checked against
 * per-turn allowance counters on the current player's bean, applied, and broadcast with message
 * code 4. PlayerAction is the hub: it validates an action, spends allowances through
 * ChangeEnableActionNum, moves cards or balls, and lets the player's unused card effects fire
 * through PlayerBoomACard. It then either ends the turn after the accumulated wait or lets the AI
 * act again. Decks and the ball box are drawn from their last element, and returned items go in at
 * index 0, while the search, pull-ball and first-action flags are shared across calls.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Seat bookkeeping (nowSeat, startSeat, gameOverSeat, playerActionState, mode), timers, Delay and
/// message sending come from the base class; this class adds the game rules on top.
/// </summary>
public class Gizmos_Master : AlvaraBaseMaster
{
    /// <summary>
    /// Treated as indexed by seat: PlayerAction reads playerBeans[actionBean.playerSeat] and
    /// StartGame pairs playerBeans[i] with cardsStart[i], so list order must match seat order.
    /// </summary>
    public List<Gizmos_PlayerBean> playerBeans;
    /// <summary>
    /// 开局卡堆
    /// </summary>
    public List<Gizmos_CardBean> cardsStart;

    /// <summary>
    /// 一级牌库
    /// </summary>
	public List<Gizmos_CardBean> cards1;
    /// <summary>
    /// 二级牌库
    /// </summary>
    public List<Gizmos_CardBean> cards2;
    /// <summary>
    /// 三级牌库
    /// </summary>
    public List<Gizmos_CardBean> cards3;

    /// <summary>
    /// 一级备选
    /// </summary>
    public List<Gizmos_CardBean> cards1_show;
    /// <summary>
    /// 二级备选
    /// </summary>
    public List<Gizmos_CardBean> cards2_show;
    /// <summary>
    /// 三级备选
    /// </summary>
    public List<Gizmos_CardBean> cards3_show;

    /// <summary>
    /// 弹球匣
    /// </summary>
    public List<int> boxBalls;
    /// <summary>
    /// 选球区
    /// </summary>
    public List<int> showBalls;

    /// <summary>
    /// True while the current player holds more balls than ballMaxNum. While it is set, the turn
    /// cannot end by running out of allowances, only by playerActionState reaching 0. It is
    /// recomputed after ball gains by CheckPullBalls and after a pull action.
    /// </summary>
    public bool isNeedPullBall = false;

    /// <summary>
    /// Set when a turn opens and cleared by the first action that spends an allowance. That action
    /// also zeroes the four base allowances, so each turn gets one base action and any further ones
    /// come only from card effects or a search. AutoAction counts a timeout against a human only
    /// while it is still set.
    /// </summary>
    private bool isFirstAct = false;

    /// <summary>
    /// 搜牌起始牌库，0-不能搜牌
    /// </summary>
    private int nowSearchCardFrom = 0;

    /// <summary>
    /// Time.time at which the latest random-ball message is due to go out; PlayerBoomARandomBall
    /// spaces each later message after it.
    /// </summary>
    private float lastRandomBallTime;

    /// <summary>
    /// Show rows start as fixed-size lists of nulls (4, 3 and 2 slots) so AddACard and the build
    /// and order paths can write slots by index; a null slot means its deck ran out.
    /// </summary>
    public Gizmos_Master():base(){
        cards1_show = new List<Gizmos_CardBean> { null, null, null, null};
        cards2_show = new List<Gizmos_CardBean> { null, null, null};
        cards3_show = new List<Gizmos_CardBean> { null, null};

        showBalls = new List<int>();
    }

    /// <summary>
    /// Builds one bean per incoming player in the given order and copies its base info; any earlier
    /// beans are dropped.
    /// </summary>
    public override void InitPlayers(List<AlvaraBasePlayerBean> players)
    {
        playerBeans = new List<Gizmos_PlayerBean>();
        foreach (var player in players)
        {
            var playerBean1 = new Gizmos_PlayerBean();
            playerBean1.RefreshBaseInfo(player);
            playerBeans.Add(playerBean1);
        }
    }

    /// <summary>
    /// Order matters here: each deck list must exist before AddACard deals from it, and boxBalls
    /// must be filled before the six show balls are taken from its end.
    /// </summary>
    public override void InitGameData()
    {
        Gizmos_Datas datas = new Gizmos_Datas();

        // Slot 0 gets the last card of the list RandomChange returned, slot 1 the new last card,
        // and so on; SendGameDatas relies on this order to rebuild the full deck.
        cards1 = RandomChange(datas.cards1);
        for (int index = 0; index < 4; index++)
        {
            AddACard(1, index);
        }

        cards2 = RandomChange(datas.cards2);
        for (int index = 0; index < 3; index++)
        {
            AddACard(2, index);
        }

        cards3 = RandomChange(datas.cards3);
        for (int index = 0; index < 2; index++)
        {
            AddACard(3, index);
        }

        List<int> balls = new List<int>();

        // Thirteen rounds of values 1 to 4 give 52 balls, 13 of each value.
        for (int index = 0; index < 13; index++)
        {
            for (int index2 = 1; index2 < 5; index2++)
            {
                balls.Add(index2);
            }
        }
        boxBalls = RandomChange(balls);
        for (int index = 0; index < 6; index++)
        {
            AddAShowBall();
        }

        // One starting card per player, taken from the front of the reordered list; GetRange
        // throws if the data holds fewer start cards than playerNum.
        cardsStart = RandomChange(datas.cardsStart).GetRange(0, playerNum);
    }

    /// <summary>
    /// Fixed timeline from the call: deck and ball data go out at 1 s, every player builds its
    /// starting card at 5 s, and the first turn opens at 7 s.
    /// </summary>
    public override void StartGame()
    {
        Delay(1.0f, () => {
            SendGameDatas(); 
        });
        Delay(5.0f, () => {
            for (int index = 0; index < playerBeans.Count; index++)
            {
                var playerBean1 = playerBeans[index];
                // Seat i gets cardsStart[i]. Building here bypasses PlayerBuildCard, so no card
                // effects fire and no allowance is spent.
                playerBean1.BuildACard(cardsStart[index]);
            }
            SendStartCards();
        });
        Delay(7.0f, () => {
            PlayerTurn();
        });
    }

    /// <summary>
    /// Picks an action for the current seat through Gizmos_AI, broadcasts it with code 4 and
    /// applies it through PlayerAction. PlayerAction schedules another call after each robot step
    /// until the turn ends.
    /// </summary>
    public override void AutoAction()
    {
        var playerBean = playerBeans[nowSeat];
        
        // In mode 2 a human who reaches here has not acted in time. The miss counts only while
        // isFirstAct is still set, meaning nothing was spent this turn. Three counted misses kick
        // the player, and the AI still moves for that seat afterwards.
        if (mode == 2 && !playerBean.isrobot) //自动化超时
        {
            if (isFirstAct)
                playerBean.noActionCount++;

            if (playerBean.noActionCount == 3)
            {
                playerBean.noActionCount = 0;
                KickPlayer(playerBean.playerId);
            }
        }

        // With no search open the AI chooses freely; during a search only follow-ups on the
        // searched cards are tried.
        if(nowSearchCardFrom == 0)
        {
            Gizmos_PlayerActionBean playerAction = Gizmos_AI.ComputePlayerAction(playerBean,this);
            SendMessage(4, JsonMapper.ToJson(playerAction));
            PlayerAction(playerAction);
        }
        else
        {
            AutoActionAfterSearch(playerBean, nowSearchCardFrom);
        }
    }


    /// <summary>
    /// Tries search follow-ups in a fixed order and applies the first one the AI returns. The order
    /// is a free level-1 build (only when the level-1 deck, cardFrom 5, is searched), then a build
    /// from the searched cards, then an order. The fallback is action 8, which puts the searched
    /// cards back, so every call ends with one action applied.
    /// </summary>
    private void AutoActionAfterSearch(Gizmos_PlayerBean playerBean, int cardFrom)
    {
        Gizmos_PlayerActionBean playerAction = null;

        if (cardFrom == 5 && playerBean.enableFreeBuildCard1Num > 0)
        {
            playerAction = Gizmos_AI.ComputePlayerSearchFreeBuildCard1(playerBean, this);
            if (playerAction != null)
            {
                SendMessage(4, JsonMapper.ToJson(playerAction));
                PlayerAction(playerAction);
                return;
            }
        }
        playerAction = Gizmos_AI.ComputePlayerSearchBuildCard(playerBean, this, cardFrom);
        if (playerAction != null)
        {
            SendMessage(4, JsonMapper.ToJson(playerAction));
            PlayerAction(playerAction);
            return;
        }
        playerAction = Gizmos_AI.ComputePlayerOrderCard(playerBean, this);
        if (playerAction != null)
        {
            SendMessage(4, JsonMapper.ToJson(playerAction));
            PlayerAction(playerAction);
            return;
        }

        // isrobot = true keeps this closing step from resetting the player's noActionCount in
        // PlayerAction.
        playerAction = new Gizmos_PlayerActionBean()
        {
            playerId = playerBean.playerId,
            playerSeat = playerBean.seatNum,
            isrobot = true,
            actionType = 8,
        };
        SendMessage(4, JsonMapper.ToJson(playerAction));
        PlayerAction(playerAction);
    }

    /// <summary>
    /// Clears the search and pull-ball state shared with PlayerAction and has the current bean
    /// reset its cards and allowances; isFirstAct and the seat are left alone.
    /// </summary>
    public override void ResetNowPlayerAction()
    {
        var playerBean = playerBeans[nowSeat];
        nowSearchCardFrom = 0;
        isNeedPullBall = false;
        playerBean.ResetCards();
        playerBean.ResetActionNum();
    }

    #region 刷新玩家

    /// <summary>
    /// Matches by position: players[index] updates playerBeans[index], so the list must be in seat
    /// order and no longer than playerBeans.
    /// </summary>
    public override void RefreshPlayers(List<AlvaraBasePlayerBean> players)
    {
        for (int index = 0; index < players.Count; index++)
        {
            playerBeans[index].RefreshBaseInfo(players[index]);
        }
    }

    #endregion

    public override string GetMasterName()
    {
        return "gizmosmaster";
    }

    #region 计算排名

    /// <summary>
    /// Ranking data for the server: score is AllScore, score1 CardNum and score2 BallNum, the same
    /// fields the local sort in GetGameOverBodyJsonString compares in that order.
    /// </summary>
    public override List<AlvaraJaveOrderPlayerBean> GetPlayersCompareData()
    {
        List<AlvaraJaveOrderPlayerBean> orderPlayerBeans = new List<AlvaraJaveOrderPlayerBean>();
        foreach (var playerBean in playerBeans)
        {
            AlvaraJaveOrderPlayerBean newOrderPlayerBean = new AlvaraJaveOrderPlayerBean()
            {
                playerId = playerBean.playerId,
                score = playerBean.AllScore,
                score1 = playerBean.CardNum,
                score2 = playerBean.BallNum,
            };
            orderPlayerBeans.Add(newOrderPlayerBean);
        }

        return orderPlayerBeans;
    }

    /// <summary>
    /// Returns new base beans holding only id, robot and offline flags, built fresh from each
    /// player bean.
    /// </summary>
    public override List<AlvaraBasePlayerBean> GetPlayersInfo()
    {
        List<AlvaraBasePlayerBean> result = new List<AlvaraBasePlayerBean>();
        foreach (var player in playerBeans)
        {
            AlvaraBasePlayerBean newPlayer = new AlvaraBasePlayerBean()
            {
                playerId = player.playerId,
                isrobot = player.isrobot,
                offLine = player.offLine,
            };
            result.Add(newPlayer);
        }

        return result;
    }

    /// <summary>
    /// Rejects a message from anyone but the current seat before anything else; in mode 2 the raw
    /// JSON is then relayed with code 4 and applied by PlayerAction.
    /// </summary>
    public override void ReceivePlayerActionMessage(string jsonString)
    {
        Gizmos_PlayerActionBean playerAction = JsonMapper.ToObject<Gizmos_PlayerActionBean>(jsonString);
        if (playerAction.playerSeat != nowSeat)
        {
            ActionError(playerAction.playerId);
            return;
        }
        if(mode == 2)
            SendMessage(4, jsonString);

        PlayerAction(playerAction);
    }

    public override void  ReceiveRequestRecoverMessage(int playerId)
    {
        // Sends the full state snapshot only to the asking player.
        SendRecoverDatas(playerId);
    }

    #endregion

    #region ----------------游戏局数结算----------------

    /// <summary>
    /// Mode 2 takes the order from the server's results. Each player bean gets sortnum and extra
    /// info from the entry with the same userid, and beans without an entry are left out. The list
    /// is then sorted by ascending sortnum. Other modes compute the order here.
    /// </summary>
    public override string GetGameOverBodyJsonString(List<AlvaraJavaGameOverPlayerBean> playerAddsBean, AlvaraBaseGameOverBean gameOverBean)
    {
        List<Gizmos_PlayerBean> orderedPlayerBeans = new List<Gizmos_PlayerBean>();
        if (mode == 2)
        {
            foreach (var playerBean in playerBeans)
            {
                foreach (var addBean in playerAddsBean)
                {
                    if (playerBean.playerId == addBean.userid)
                    {
                        playerBean.sortnum = addBean.sortnum;
                        playerBean.SetAddInfo(addBean);
                        orderedPlayerBeans.Add(playerBean);
                        break;
                    }
                }
            }
            orderedPlayerBeans.Sort((Gizmos_PlayerBean a, Gizmos_PlayerBean b) => {
                if (a.sortnum > b.sortnum)
                    return 1;
                else if (a.sortnum == b.sortnum)
                    return 0;
                else
                    return -1;
            });
        }
        else
        {
            foreach (var playerBean in playerBeans)
            {
                orderedPlayerBeans.Add(playerBean);
            }
            // Descending order: higher AllScore first, ties broken by more CardNum, then more
            // BallNum. Returning 1 when a is smaller puts a after b. Example: two players on 10
            // points with 5 and 7 cards end up with the 7-card player first.
            orderedPlayerBeans.Sort((Gizmos_PlayerBean a, Gizmos_PlayerBean b) => {
                if (a.AllScore < b.AllScore)
                    return 1;
                else if (a.AllScore == b.AllScore)
                {
                    if (a.CardNum < b.CardNum)
                        return 1;
                    else if (a.CardNum == b.CardNum)
                    {
                        if (a.BallNum < b.BallNum)
                            return 1;
                        else if (a.BallNum == b.BallNum)
                            return 0;
                        else
                            return -1;
                    }
                    else
                        return -1;
                }
                else
                    return -1;
            });
            // sortnum becomes the 0-based place, so the winner gets 0.
            for (int index = 0; index < orderedPlayerBeans.Count; index++)
                orderedPlayerBeans[index].sortnum = index;
        }

        Gizmos_GameOverBean newGameOverBean = new Gizmos_GameOverBean()
        {
            useTime = gameOverBean.useTime,
            useStep = gameOverBean.useStep,
            players = orderedPlayerBeans,
        };

        return JsonMapper.ToJson(newGameOverBean);
    }

    #endregion
    #region 发送游戏数据
    /// <summary>
    /// Sends each deck as one list in its order before dealing: the remaining deck, then the show
    /// slots in reverse. Example: a reordered level-1 list [a..j] dealt j, i, h, g to slots 0 to 3,
    /// leaving [a..f]. Appending slots 3 down to 0 gives [a..f, g, h, i, j] again. Balls are
    /// rebuilt the same way from showBalls. StartGame sends this at 1 s, before any card or ball
    /// moves.
    /// </summary>
    private void SendGameDatas()
    {
        List<Gizmos_CardBean> cards1Real = new List<Gizmos_CardBean>();
        cards1Real.AddRange(cards1);
        for (var index = cards1_show.Count - 1; index > -1; index--)
            cards1Real.Add(cards1_show[index]);

        List<Gizmos_CardBean> cards2Real = new List<Gizmos_CardBean>();
        cards2Real.AddRange(cards2);
        for (var index = cards2_show.Count - 1; index > -1; index--)
            cards2Real.Add(cards2_show[index]);

        List<Gizmos_CardBean> cards3Real = new List<Gizmos_CardBean>();
        cards3Real.AddRange(cards3);
        for (var index = cards3_show.Count - 1; index > -1; index--)
            cards3Real.Add(cards3_show[index]);

        List<int> boxBallsReal = new List<int>();
        boxBallsReal.AddRange(boxBalls);
        for (var index = showBalls.Count - 1; index > -1; index--)
            boxBallsReal.Add(showBalls[index]);

        Gizmos_GameDataBean gameData = new Gizmos_GameDataBean()
        {
            cards1 = cards1Real,
            cards2 = cards2Real,
            cards3 = cards3Real,
            boxBalls = boxBallsReal,
        };

        SendMessage(1, JsonMapper.ToJson(gameData));
    }

    /// <summary>
    /// Code 2 carries cardsStart in seat order, matching the builds StartGame makes at 5 s.
    /// </summary>
    private void SendStartCards()
    {
        SendMessage(2, JsonMapper.ToJson(cardsStart));
    }

    /// <summary>
    /// Opens the current seat's turn with one build and one ball choice. It adds one order only if
    /// ordering is allowed and wantCards is below orderMaxNum, and one search unless searching is
    /// forbidden. Other allowances, such as free level-1 builds, are not touched here. Code 3 tells
    /// clients which seat is active.
    /// </summary>
    private void PlayerTurn()
    {
        var playerBean = playerBeans[nowSeat];

        isFirstAct = true;
        playerBean.enableBuildCardNum = 1;
        if (!playerBean.forbidOrder && playerBean.wantCards.Count < playerBean.orderMaxNum)
            playerBean.enableOrderNum = 1;
        playerBean.enableChooseBallNum = 1;
        if (!playerBean.forbidSearch)
            playerBean.enableSearchNum = 1;

        TurnNowPlayer(playerBeans[nowSeat].isrobot);
        SendMessage(3, (nowSeat.ToString()));
    }

    #endregion

    #region 发送恢复数据
    /// <summary>
    /// Code 100 snapshot for one player. It holds the shared piles, show slots, every player bean,
    /// the timer and turn state, and the search, pull-ball and first-action flags, so the client
    /// can resume mid-turn, even inside an open search.
    /// </summary>
    private void SendRecoverDatas(int playerId)
    {
        AlvaraBaseMessageBean messageBean = new AlvaraBaseMessageBean()
        {
            fromserver = true,
            code = 100,
            body = JsonMapper.ToJson(new Gizmos_RecoverDataBean()
            {
                leftTime = leftTime,
                playerId = playerId,
                currentSeatNum = nowSeat,
                startSeat = startSeat,
                currentActionState = playerActionState,
                cards1 = cards1,
                cards2 = cards2,
                cards3 = cards3,
                cards1_show = cards1_show,
                cards2_show = cards2_show,
                cards3_show = cards3_show,
                boxBalls = boxBalls,
                showBalls = showBalls,
                playersData = playerBeans,

                nowSearchCardFrom = nowSearchCardFrom,
                isNeedPullBall = isNeedPullBall,
                isFirstAct = isFirstAct,
            }),
        };
        SendMessage(JsonMapper.ToJson(messageBean));
    }

    #endregion

    #region 玩家操作

    /// <summary>
    /// Every action, human or AI, goes through here. Each case first validates and returns early
    /// through ActionError or ChangeEnableActionNum. It then applies its effects and adds their
    /// time to waitDuration, which delays the end of the turn or the next AI step. The seat is
    /// checked again because AutoAction calls this directly.
    /// </summary>
    private void PlayerAction(Gizmos_PlayerActionBean actionBean)
    {
        Gizmos_PlayerBean playerBean = playerBeans[actionBean.playerSeat];
        if(actionBean.playerSeat != nowSeat)
        {
            ActionError(playerBean.playerId);
            return;
        }

        // Actions flagged isrobot leave the timeout count untouched.
        if(!actionBean.isrobot)
            playerBean.noActionCount = 0;

        var waitDuration = 1.0f;
        switch (actionBean.actionType)
        {
            // Choose ball: the index must fall inside showBalls before any allowance is spent.
            case 1:
                if (actionBean.chooseBallIndex < 0 || actionBean.chooseBallIndex >= showBalls.Count)
                {
                    ActionError(playerBean.playerId);
                    return;
                }
                if (ChangeEnableActionNum(playerBean, 1, null))
                    return;
                waitDuration += PlayerChooseBall(playerBean, actionBean.chooseBallIndex);
                break;
            // Build: the target card and every exchange card named for payment are checked before
            // any allowance or ball changes, so a rejected request changes nothing here.
            case 2:
                var theBuildCard = GetTheCardBean(playerBean, actionBean.cardFrom, actionBean.cardIndex);
                if (theBuildCard == null)
                {
                    ActionError(playerBean.playerId);
                    return;
                }
                foreach (var payBallCard in actionBean.payBalls.useCardActions)
                {
                    if (payBallCard.cardIndex < 0 || payBallCard.cardIndex >= playerBean.exchangeCards.Count)
                    {
                        ActionError(playerBean.playerId);
                        return;
                    }
                }
                // Cards from an open search (cardFrom 5 to 7) spend the search's grants through
                // rule 7; other sources use rule 2.
                if (ChangeEnableActionNum(playerBean, actionBean.cardFrom > 4 ? 7 : 2, theBuildCard))
                    return;
                // Paid balls go back to the bottom of the box (index 0), so they are drawn only
                // after the rest.
                foreach (var payBallIndex in actionBean.payBalls.payBalls) //支付筹码
                {
                    PlayerPayBall(playerBean, payBallIndex);
                }
                foreach (var payBallCard in actionBean.payBalls.useCardActions) //支付接洽
                {
                    // Each exchange card used adds 1.5 s and is marked used.
                    waitDuration += 1.5f;
                    playerBean.exchangeCards[payBallCard.cardIndex].hasUse = true;
                }
                waitDuration += PlayerBuildCard(playerBean, actionBean.cardFrom, actionBean.cardIndex); //卡牌购买
                // The built card has already left the deck, so one card fewer than searchMaxNum is
                // put back.
                if (actionBean.cardFrom > 4)
                    PutBackSearchingCards(playerBean, false);//放回没买到的搜牌中的其他牌
                break;
            // Order: same card check as a build but with no payment. An order from an open search
            // uses rule 6, which takes back both grants the search made.
            case 3:
                if (GetTheCardBean(playerBean, actionBean.cardFrom, actionBean.cardIndex) == null)
                {
                    ActionError(playerBean.playerId);
                    return;
                }
                if (ChangeEnableActionNum(playerBean, actionBean.cardFrom > 4 ? 6 : 3, null))
                    return;
                waitDuration += PlayerOrderCard(playerBean, actionBean.cardFrom, actionBean.cardIndex);
                if (actionBean.cardFrom > 4)
                    PutBackSearchingCards(playerBean, false);//放回没预约到的搜牌中的其他牌
                break;
            // Search opens the deck given by cardFrom (5 to 7 for levels 1 to 3) and grants one
            // extra build, plus one extra order when ordering is possible. addSearchOrder marks
            // that extra order so later steps can withdraw it. These grants are added after
            // ChangeEnableActionNum has zeroed the base allowances on a first action, so they
            // survive.
            case 5:
                if (ChangeEnableActionNum(playerBean, 5, null))
                    return;
                nowSearchCardFrom = actionBean.cardFrom;
                if (!playerBean.forbidOrder && playerBean.wantCards.Count < playerBean.orderMaxNum)
                {
                    playerBean.addSearchOrder = true;
                    playerBean.enableOrderNum++;
                }
                playerBean.enableBuildCardNum++;
                break;
            // Pull discards the listed balls to the bottom of the box without spending any
            // allowance. The flag stays set while the player still holds more than ballMaxNum.
            case 6:
                foreach (var pullBall in actionBean.pullBalls)
                {
                    PlayerPayBall(playerBean, pullBall);
                }
                isNeedPullBall = playerBean.BallNum > playerBean.ballMaxNum;
                break;
            // Ends the turn outright: the check below treats playerActionState 0 as done, whatever
            // allowances or pulls remain.
            case 7:
                playerActionState = 0;
                break;
            // Close search: valid only while a search is open; withdraws the search's grants and
            // puts every searched card back.
            case 8:
                if (nowSearchCardFrom == 0)
                {
                    ActionError(playerBean.playerId);
                    return;
                }
                if (ChangeEnableActionNum(playerBean, 8, null))
                    return;
                PutBackSearchingCards(playerBean, true); //放回搜牌中的找到的牌，或者全部放回
                break;
        }

        // The turn ends when playerActionState is 0, or when no pull is needed and all five
        // allowances are used up. Example: a first build that triggers nothing leaves every base
        // allowance at 0, so the turn ends. If a built card's effect granted a ball choice
        // instead, the turn stays open for it.
        if (playerActionState == 0 || (!isNeedPullBall && playerBean.enableChooseBallNum == 0 && playerBean.enableOrderNum == 0 && playerBean.enableSearchNum == 0 && playerBean.enableBuildCardNum == 0 && playerBean.enableFreeBuildCard1Num == 0))
        {
            StopTimer();

            Delay(waitDuration, () => {
                // Once any player meets JudgeGameOver, gameOverSeat is set and the check stops.
                // Each later seat just marks its last turn done, and the game ends when play
                // reaches startSeat, which completes the round.
                if (gameOverSeat == -1)
                {
                    if (JudgeGameOver(playerBean)) //结束判定
                    {
                        gameOverSeat = nowSeat;
                        playerBean.hasFinishLastTurn = true;
                    }
                }
                else
                {
                    playerBean.hasFinishLastTurn = true; //最后一轮结束判定
                }

                ToNextSeat();
                if (gameOverSeat != -1 && nowSeat == startSeat)
                {
                    isGameOver = true;

                    if (mode == 2)
                        SendGameOverMsgToServer();
                    else
                        SendGameOverMsg(null);                 
                }
                else
                    PlayerTurn();
            });
        }
        else if (playerBean.isrobot || playerActionState == 2)
        {
            // Robots, and any seat with playerActionState 2, keep acting through AutoAction after
            // the wait; otherwise the human sends the next action.
            Delay(waitDuration, () => {
                AutoAction();
            });
        }
    }

    /// <summary>
    /// Moves cards one at a time from the top (end) of the searched deck to the bottom (index 0),
    /// then closes the search. isClose moves searchMaxNum cards because none was taken; otherwise
    /// one fewer moves. Example: searchMaxNum 3 and one card built leaves two top cards to move;
    /// the upper goes first, so the lower ends at index 0. The loop stops early if the deck
    /// empties.
    /// </summary>
    private void PutBackSearchingCards(Gizmos_PlayerBean playerBean, bool isClose)
    {
        var searchActionNum = 1;
        if (isClose)
            searchActionNum = 0;

        List<Gizmos_CardBean> cardsReal = null;
        switch (nowSearchCardFrom)
        {
            case 5:
                cardsReal = cards1;
                break;
            case 6:
                cardsReal = cards2;
                break;
            case 7:
                cardsReal = cards3;
                break;
        }

        for (var index = 0; index < playerBean.searchMaxNum - searchActionNum; index++)
        {
            if (cardsReal.Count > 0)
            {
                var cardTemp = cardsReal[cardsReal.Count - 1];
                cardsReal.Remove(cardTemp);
                cardsReal.Insert(0, cardTemp);
            }
            else
                break;
        }

        nowSearchCardFrom = 0;
    }

    /// <summary>
    /// Spends the allowance an action type needs and returns true when the action is rejected,
    /// after ActionError has been sent. Types 1, 2, 3 and 5 check their counter first. Types 6, 7
    /// and 8 are search follow-ups that subtract without checking. After any accepted type, a first
    /// action of the turn zeroes the four base allowances.
    /// </summary>
    private bool ChangeEnableActionNum(Gizmos_PlayerBean playerBean, int actionType, Gizmos_CardBean theCard)
    {
        switch (actionType)
        {
            case 1:
                if (playerBean.enableChooseBallNum > 0)
                    playerBean.enableChooseBallNum--;
                else
                {
                    ActionError(playerBean.playerId);
                    return true;
                }
                break;
            case 2:
                // A build needs a build allowance or, for a level-1 card, a free level-1 build
                // allowance.
                if (playerBean.enableBuildCardNum > 0)
                {
                    playerBean.enableBuildCardNum--;
                }
                else if (theCard.level == 1 && playerBean.enableFreeBuildCard1Num > 0)
                {
                    //enableBuildCardNum省略
                }
                else
                {
                    ActionError(playerBean.playerId);
                    return true;
                }

                // A level-1 card uses up a free build allowance whenever one is left, even when
                // the build allowance was also spent above; other cards spend discounts against
                // payNum.
                if (theCard.level == 1 && playerBean.enableFreeBuildCard1Num > 0)
                {
                    playerBean.enableFreeBuildCard1Num--;
                }
                else
                {
                    // Discounts are spent one per unit of payNum: first the ordered-card discount
                    // if the card is in wantCards, then the level-2 discount for level-2 cards.
                    // Example: an ordered level-2 card with payNum 3, one ordered-card discount
                    // and five level-2 discounts. One ordered-card and two level-2 discounts are
                    // spent, leaving three level-2 discounts.
                    var payednum = theCard.payNum;
                    if (payednum > 0)
                    {
                        if (playerBean.wantCards.Contains(theCard))
                        {
                            while (payednum > 0 && playerBean.enableBuildOrderCardMinus1BallNum > 0)
                            {
                                payednum--;
                                playerBean.enableBuildOrderCardMinus1BallNum--;
                            }
                        }
                    }
                    if (payednum > 0)
                    {
                        if (theCard.level == 2)
                        {
                            while (payednum > 0 && playerBean.enableBuildCard2Minus1BallNum > 0)
                            {
                                payednum--;
                                playerBean.enableBuildCard2Minus1BallNum--;
                            }
                        }
                    }
                }
                break;
            case 3:
                if (playerBean.enableOrderNum > 0)
                    playerBean.enableOrderNum--;
                else
                {
                    ActionError(playerBean.playerId);
                    return true;
                }

                break;
            case 5:
                if (playerBean.enableSearchNum > 0)
                    playerBean.enableSearchNum--;
                else
                {
                    ActionError(playerBean.playerId);
                    return true;
                }
                break;
            case 6:
                // Order from a search: takes back the extra order and the extra build the search
                // granted.
                playerBean.addSearchOrder = false;
                playerBean.enableOrderNum--;
                playerBean.enableBuildCardNum--;
                break;
            case 7:
                // Build from a search spends the search's extra build and withdraws its extra
                // order if still pending. It then spends a free level-1 allowance, or else the
                // search-card discount followed by the level-2 discount against payNum.
                playerBean.enableBuildCardNum--;
                if (playerBean.addSearchOrder)
                {
                    playerBean.addSearchOrder = false;
                    playerBean.enableOrderNum--;
                }

                if (theCard.level == 1 && playerBean.enableFreeBuildCard1Num > 0)
                {
                    playerBean.enableFreeBuildCard1Num--;
                }
                else
                {
                    var payednum = theCard.payNum;
                    if (payednum > 0)
                    {
                        while (payednum > 0 && playerBean.enableBuildSearchCardMinus1BallNum > 0)
                        {
                            payednum--;
                            playerBean.enableBuildSearchCardMinus1BallNum--;
                        }
                        while (payednum > 0 && playerBean.enableBuildCard2Minus1BallNum > 0)
                        {
                            payednum--;
                            playerBean.enableBuildCard2Minus1BallNum--;
                        }
                    }
                }
                break;
            case 8:
                // Closing a search withdraws both grants it made, the order only if still pending.
                if (playerBean.addSearchOrder)
                {
                    playerBean.addSearchOrder = false;
                    playerBean.enableOrderNum--;
                }
                playerBean.enableBuildCardNum--;
                break;
        }

        // Zeroing comes after the spend, so the only allowances left are those added later: by
        // card effects fired in PlayerAction, or by the search case, which adds its grants after
        // this returns.
        if (isFirstAct)
        {
            isFirstAct = false;
            playerBean.enableOrderNum = 0;
            playerBean.enableSearchNum = 0;
            playerBean.enableBuildCardNum = 0;
            playerBean.enableChooseBallNum = 0;
        }

        return false;
    }

    /// <summary>
    /// Takes the chosen show ball and refills the row from the top of the box. Each unused
    /// choose-ball card then reacts to the ball's value. randomWaitNum counts cards that fired, so
    /// their random draws are scheduled one after another. Returns 1 s plus the time of each card
    /// that fired.
    /// </summary>
    private float PlayerChooseBall(Gizmos_PlayerBean playerBean, int ballIndex)
    {
        float wait = 1.0f;
        int theBall = showBalls[ballIndex];
        showBalls.RemoveAt(ballIndex);
        playerBean.AddBall(theBall);
        AddAShowBall();
        int randomWaitNum = 0;
        foreach (var card in playerBean.chooseCards)
        {
            if (!card.hasUse)
            {
                var thewait = PlayerBoomACard(playerBean, card, theBall, false, false, null, randomWaitNum);
                if (thewait > 0)
                {
                    wait += thewait;
                    randomWaitNum++;
                }
            }
        }

        // Gaining a ball can push the player over ballMaxNum, which keeps the turn open until a
        // pull.
        CheckPullBalls(playerBean);

        return wait;
    }

    /// <summary>
    /// Maps cardFrom to a card: 1 to 3 are show slots by index, 4 is the player's wantCards, and 5
    /// to 7 are the level-1 to 3 decks counted from the top. Example: with 10 cards in cards1,
    /// cardFrom 5 and cardIndex 2 give cards1[7]. Returns null for any other cardFrom, an
    /// out-of-range index or an empty slot.
    /// </summary>
    private Gizmos_CardBean GetTheCardBean(Gizmos_PlayerBean playerBean, int cardFrom, int cardIndex)
    {
        Gizmos_CardBean cardBean = null;
        switch (cardFrom)
        {
            case 1:
                cardBean = CardAt(cards1_show, cardIndex);
                break;
            case 2:
                cardBean = CardAt(cards2_show, cardIndex);
                break;
            case 3:
                cardBean = CardAt(cards3_show, cardIndex);
                break;
            case 4:
                cardBean = CardAt(playerBean.wantCards, cardIndex);
                break;
            case 5:
                cardBean = CardAt(cards1, cards1.Count - 1 - cardIndex);
                break;
            case 6:
                cardBean = CardAt(cards2, cards2.Count - 1 - cardIndex);
                break;
            case 7:
                cardBean = CardAt(cards3, cards3.Count - 1 - cardIndex);
                break;
        }

        return cardBean;
    }

    /// <summary>
    /// Bounds-checked lookup: a null list or out-of-range index gives null instead of throwing,
    /// which callers treat as an invalid request.
    /// </summary>
    private static Gizmos_CardBean CardAt(List<Gizmos_CardBean> cards, int index)
    {
        if (cards == null || index < 0 || index >= cards.Count)
            return null;
        return cards[index];
    }

    /// <summary>
    /// Moves the card to the player. Show slots are refilled from their deck's top, or left null
    /// when it is empty, and ordered or searched cards are removed from their lists. Every other
    /// unused built card of the player then gets a chance to react. Starts from 2 s and adds each
    /// reaction's time; isOrdered is set for cardFrom 4, isSearch for 5 to 7.
    /// </summary>
    private float PlayerBuildCard(Gizmos_PlayerBean playerBean, int cardFrom, int cardIndex)
    {
        float wait = 2.0f;
        Gizmos_CardBean cardBean = GetTheCardBean(playerBean, cardFrom, cardIndex);

        switch (cardFrom)
        {
            case 1:
                playerBean.BuildACard(cardBean);
                cards1_show[cardIndex] = null;
                AddACard(cardFrom, cardIndex);
                break;
            case 2:
                playerBean.BuildACard(cardBean);
                cards2_show[cardIndex] = null;
                AddACard(cardFrom, cardIndex);
                break;
            case 3:
                playerBean.BuildACard(cardBean);
                cards3_show[cardIndex] = null;
                AddACard(cardFrom, cardIndex);
                break;
            case 4:
                playerBean.BuildACard(cardBean);
                playerBean.wantCards.Remove(cardBean);
                break;
            case 5:
                playerBean.BuildACard(cardBean);
                cards1.Remove(cardBean);
                break;
            case 6:
                playerBean.BuildACard(cardBean);
                cards2.Remove(cardBean);
                break;
            case 7:
                playerBean.BuildACard(cardBean);
                cards3.Remove(cardBean);
                break;
        }

        foreach (var card in playerBean.buildCards)
        {
            if (card != cardBean && !card.hasUse)
            {
                wait += PlayerBoomACard(playerBean, card, 0, cardFrom == 4, (cardFrom > 4), cardBean, 0);
            }
        }

        return wait;
    }

    /// <summary>
    /// Puts the card into wantCards and refills or removes as a build does. A searched card is
    /// removed by the same top-based index GetTheCardBean used. Every unused order-effect card then
    /// gets a chance to fire, and the ball limit is rechecked because some effects draw balls.
    /// </summary>
    private float PlayerOrderCard(Gizmos_PlayerBean playerBean, int cardFrom, int cardIndex)
    {
        float wait = 1.0f;
        Gizmos_CardBean cardBean = GetTheCardBean(playerBean, cardFrom, cardIndex);

        switch (cardFrom)
        {
            case 1:
                playerBean.wantCards.Add(cardBean);
                cards1_show[cardIndex] = null;
                AddACard(cardFrom, cardIndex);
                break;
            case 2:
                playerBean.wantCards.Add(cardBean);
                cards2_show[cardIndex] = null;
                AddACard(cardFrom, cardIndex);
                break;
            case 3:
                playerBean.wantCards.Add(cardBean);
                cards3_show[cardIndex] = null;
                AddACard(cardFrom, cardIndex);
                break;
            case 5:
                playerBean.wantCards.Add(cardBean);
                cards1.RemoveAt(cards1.Count - 1 - cardIndex);
                break;
            case 6:
                playerBean.wantCards.Add(cardBean);
                cards2.RemoveAt(cards2.Count - 1 - cardIndex);
                break;
            case 7:
                playerBean.wantCards.Add(cardBean);
                cards3.RemoveAt(cards3.Count - 1 - cardIndex);
                break;
        }

        foreach (var card in playerBean.orderCards)
        {
            if (!card.hasUse)
            {
                wait += PlayerBoomACard(playerBean, card, 0, false, (cardFrom > 4), null, 0);
            }
        }

        CheckPullBalls(playerBean);

        return wait;
    }

    /// <summary>
    /// Tries one card's effect and returns the time it adds, or 0 when nothing fires. A card that
    /// fires is marked hasUse and grants only its first matching effect, since each branch returns
    /// at once. Base time is 1 s, or 2 s when the action came from a search.
    /// </summary>
    private float PlayerBoomACard(Gizmos_PlayerBean playerBean, Gizmos_CardBean boomCardBean, int ball, bool isOrdered, bool isSearch, Gizmos_CardBean buildCardBean, int randomWaitNum)
    {
        float wait = 1.0f;
        if (isSearch)
            wait++;

        switch (boomCardBean.type)
        {
            case 3:
                var orderCardSkill = boomCardBean.orderCardSkillBean;
                if (orderCardSkill.choose1Ball)
                {
                    boomCardBean.hasUse = true;
                    playerBean.enableChooseBallNum++;
                    return wait;
                }
                else if (orderCardSkill.random1Ball)
                {
                    boomCardBean.hasUse = true;
                    // The draw is delayed past the cards that fired before it: with randomWaitNum
                    // 1 and wait 1 it is due at 1 + 1 + 0.5 = 2.5 s.
                    PlayerBoomARandomBall(playerBean, randomWaitNum * wait  + wait + 0.5f);
                    return wait + 0.5f;
                }
                else if (orderCardSkill.random3Ball)
                {
                    boomCardBean.hasUse = true;
                    // Three draws 0.1 s apart; PlayerBoomARandomBall still pushes each one past
                    // any draw already scheduled.
                    PlayerBoomARandomBall(playerBean, 1.0f);
                    PlayerBoomARandomBall(playerBean, 1.1f);
                    PlayerBoomARandomBall(playerBean, 1.2f);
                    return wait + 0.5f + 0.2f;
                }
                else if (orderCardSkill.add1Score)
                {
                    boomCardBean.hasUse = true;
                    playerBean.scoreCardsNum++;
                    return wait;
                }
                break;
            // Choose-ball cards fire when the chosen ball's value is in their list; the draw is
            // staggered by randomWaitNum, as for random1Ball.
            case 4:
                if (boomCardBean.chooseBallSkillToRandomColors.Contains(ball))
                {
                    boomCardBean.hasUse = true;
                    PlayerBoomARandomBall(playerBean, randomWaitNum * wait + 1.5f);
                    return wait;
                }
                break;
            // Build-effect cards test the card just built. Color 5 passes every color test, and
            // colors 1 to 4 match the black, blue, yellow and red flags. Tests run in a fixed
            // order (choose ball, +1 score, +2 score, extra order, extra search, free level-1
            // build, then ordered and level-2 bonuses), and the first match wins.
            case 5:
                var buildCardSkill = boomCardBean.buildCardSkillBean;
                if (buildCardSkill.blackChooseBall)
                {
                    if (buildCardBean.color == 1 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableChooseBallNum++;
                        return wait;
                    }
                }
                if (buildCardSkill.blueChooseBall)
                {
                    if (buildCardBean.color == 2 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableChooseBallNum++;
                        return wait;
                    }
                }
                if (buildCardSkill.yellowChooseBall)
                {
                    if (buildCardBean.color == 3 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableChooseBallNum++;
                        return wait;
                    }
                }
                if (buildCardSkill.redChooseBall)
                {
                    if (buildCardBean.color == 4 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableChooseBallNum++;
                        return wait;
                    }
                }
                if (buildCardSkill.blackAdd1Score)
                {
                    if (buildCardBean.color == 1 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.scoreCardsNum ++;
                        return wait;
                    }
                }
                if (buildCardSkill.blueAdd1Score)
                {
                    if (buildCardBean.color == 2 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.scoreCardsNum++;
                        return wait;
                    }
                }
                if (buildCardSkill.yellowAdd1Score)
                {
                    if (buildCardBean.color == 3 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.scoreCardsNum++;
                        return wait;
                    }
                }
                if (buildCardSkill.redAdd1Score)
                {
                    if (buildCardBean.color == 4 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.scoreCardsNum++;
                        return wait;
                    }
                }
                if (buildCardSkill.blackAdd2Score)
                {
                    if (buildCardBean.color == 1 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.scoreCardsNum += 2;
                        return wait;
                    }
                }
                if (buildCardSkill.blueAdd2Score)
                {
                    if (buildCardBean.color == 2 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.scoreCardsNum += 2;
                        return wait;
                    }
                }
                if (buildCardSkill.yellowAdd2Score)
                {
                    if (buildCardBean.color == 3 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.scoreCardsNum += 2;
                        return wait;
                    }
                }
                if (buildCardSkill.redAdd2Score)
                {
                    if (buildCardBean.color == 4 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.scoreCardsNum += 2;
                        return wait;
                    }
                }
                // Extra-order effects fire only while ordering is allowed and wantCards has room;
                // otherwise the card stays unused and can still fire on a later build.
                if (playerBean.wantCards.Count < playerBean.orderMaxNum && !playerBean.forbidOrder && buildCardSkill.blackAppendOrder)
                {
                    if (buildCardBean.color == 1 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableOrderNum++;
                        return wait;
                    }
                }
                if (playerBean.wantCards.Count < playerBean.orderMaxNum && !playerBean.forbidOrder && buildCardSkill.blueAppendOrder)
                {
                    if (buildCardBean.color == 2 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableOrderNum++;
                        return wait;
                    }
                }
                if (playerBean.wantCards.Count < playerBean.orderMaxNum && !playerBean.forbidOrder && buildCardSkill.yellowAppendOrder)
                {
                    if (buildCardBean.color == 3 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableOrderNum++;
                        return wait;
                    }
                }
                if (playerBean.wantCards.Count < playerBean.orderMaxNum && !playerBean.forbidOrder && buildCardSkill.redAppendOrder)
                {
                    if (buildCardBean.color == 4 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableOrderNum++;
                        return wait;
                    }
                }
                // Extra-search effects are skipped when searching is forbidden, leaving the card
                // unused.
                if (!playerBean.forbidSearch && buildCardSkill.blackAppendSearch)
                {
                    if (buildCardBean.color == 1 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableSearchNum++;
                        return wait;
                    }
                }
                if (!playerBean.forbidSearch && buildCardSkill.blueAppendSearch)
                {
                    if (buildCardBean.color == 2 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableSearchNum++;
                        return wait;
                    }
                }
                if (!playerBean.forbidSearch && buildCardSkill.yellowAppendSearch)
                {
                    if (buildCardBean.color == 3 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableSearchNum++;
                        return wait;
                    }
                }
                if (!playerBean.forbidSearch && buildCardSkill.redAppendSearch)
                {
                    if (buildCardBean.color == 4 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableSearchNum++;
                        return wait;
                    }
                }
                if (buildCardSkill.blackAppendFreeBuyBuildLevel1Card)
                {
                    if (buildCardBean.color == 1 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableFreeBuildCard1Num++;
                        return wait;
                    }
                }
                if (buildCardSkill.blueAppendFreeBuyBuildLevel1Card)
                {
                    if (buildCardBean.color == 2 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableFreeBuildCard1Num++;
                        return wait;
                    }
                }
                if (buildCardSkill.yellowAppendFreeBuyBuildLevel1Card)
                {
                    if (buildCardBean.color == 3 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableFreeBuildCard1Num++;
                        return wait;
                    }
                }
                if (buildCardSkill.redAppendFreeBuyBuildLevel1Card)
                {
                    if (buildCardBean.color == 4 || buildCardBean.color == 5)
                    {
                        boomCardBean.hasUse = true;
                        playerBean.enableFreeBuildCard1Num++;
                        return wait;
                    }
                }
                // These bonuses ignore color: the first two need a card built from wantCards
                // (cardFrom 4), the last a level-2 card.
                if (buildCardSkill.buildOrderCardChoose2Ball && isOrdered)
                {
                    boomCardBean.hasUse = true;
                    playerBean.enableChooseBallNum += 2;
                    return wait;
                }
                if (buildCardSkill.buildOrderCardAdd2Score && isOrdered)
                {
                    boomCardBean.hasUse = true;
                    playerBean.scoreCardsNum += 2;
                    return wait;
                }
                if (buildCardSkill.buildCard2Choose2Ball && buildCardBean.level == 2)
                {
                    boomCardBean.hasUse = true;
                    playerBean.enableChooseBallNum += 2;
                    return wait;
                }
                break;
        }

        return 0.0f;
    }

    /// <summary>
    /// Draws a random ball from the box and gives it to the player at once. Clients are told later
    /// with code 4 and actionType 4, carrying the box index the draw used. Example: the previous
    /// draw is due 1.2 s from now and 1.0 s is asked, so this one goes out at 1.25 s.
    /// </summary>
    private void PlayerBoomARandomBall(Gizmos_PlayerBean playerBean, float waitDuration)
    {
        int index = RandomInt(0, boxBalls.Count, 0);
        int theBall = boxBalls[index];
        boxBalls.RemoveAt(index);
        playerBean.AddBall(theBall);

        // The client takes the draws by index in the order they were made, so none is sent before an earlier one.
        waitDuration = System.Math.Max(waitDuration, lastRandomBallTime - Time.time + 0.05f);
        lastRandomBallTime = Time.time + waitDuration;
        Delay(waitDuration, () =>
        {
            Gizmos_PlayerActionBean gizmosPlayerActionBean = new Gizmos_PlayerActionBean
            {
                playerSeat = nowSeat,
                actionType = 4,
                randomBallIndex = index,
            };
            SendMessage(4, JsonMapper.ToJson(gizmosPlayerActionBean));
        });
    }

    private void CheckPullBalls(Gizmos_PlayerBean playerBean)
    {
        isNeedPullBall = playerBean.BallNum > playerBean.ballMaxNum;
    }

    /// <summary>
    /// The game-ending condition is four or more level-3 cards, or 16 or more cards across the five
    /// card lists.
    /// </summary>
    private bool JudgeGameOver(Gizmos_PlayerBean playerBean)
    {
        if (playerBean.level3CardsNum > 3 || playerBean.appendCards.Count + playerBean.exchangeCards.Count + playerBean.orderCards.Count + playerBean.chooseCards.Count + playerBean.buildCards.Count > 15)
            return true;

        return false;
    }

    /// <summary>
    /// Takes the ball from the player and returns it to the box bottom, where it is drawn last.
    /// </summary>
    private void PlayerPayBall(Gizmos_PlayerBean playerBean, int ball)
    {
        playerBean.MinusBall(ball);
        boxBalls.Insert(0, ball);
    }

    /// <summary>
    /// Moves the top ball of the box (its last element) to the end of showBalls; the box must not
    /// be empty.
    /// </summary>
    private void AddAShowBall()
    {
        int ball = boxBalls[boxBalls.Count - 1];
        boxBalls.RemoveAt(boxBalls.Count - 1);
        showBalls.Add(ball);
    }

    /// <summary>
    /// Fills the given slot of a level's row with that deck's top card (last element). With an
    /// empty deck the slot keeps its current value, which callers have already set to null.
    /// </summary>
    private void AddACard(int level, int index)
    {
        switch (level)
        {
            case 1:
                if (cards1.Count > 0)
                {
                    Gizmos_CardBean cardBean = cards1[cards1.Count - 1];
                    cards1.Remove(cardBean);
                    cards1_show[index] = cardBean;
                }
                break;
            case 2:
                if (cards2.Count > 0)
                {
                    Gizmos_CardBean cardBean = cards2[cards2.Count - 1];
                    cards2.Remove(cardBean);
                    cards2_show[index] = cardBean;
                }
                break;
            case 3:
                if (cards3.Count > 0)
                {
                    Gizmos_CardBean cardBean = cards3[cards3.Count - 1];
                    cards3.Remove(cardBean);
                    cards3_show[index] = cardBean;
                }
                break;
        }
    }
	#endregion
}
