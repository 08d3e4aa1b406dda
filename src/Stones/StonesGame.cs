/*
 * Applies server messages to the client view of a board game with stones, cards and nobles. The
 * JSON envelope is parsed, strictly older messages are dropped by timestamp, and the code field
 * picks a handler. Each handler updates shared board state (card rows, stone bank, nobles, cities,
 * skills, player beans, turn timers) and starts DOTween animations. The isReady flag is set only
 * by the deal and data-sync handlers, and it gates most turn messages so nothing is drawn before
 * the board exists. Most handlers acknowledge through InvokeCompleteMessage. Some instead leave
 * that to the end of an animation chain, or hand off to NetManager for recovery or a data sync.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using LitJson;
using System;

namespace Stones
{
    public partial class StonesGame : AlvaraGameControl
    {
        //收到后台服务的消息
        public override void ReceiveAMessage(string message)
        {
            // The envelope is parsed with Unity's JsonUtility, while most bodies below are parsed
            // with LitJson's JsonMapper. rmb.body is a nested JSON string for most codes, and a
            // bare user id for the noble, stone-return, fortress and award-round prompts.
            ReceiveMessageBean rmb = JsonUtility.FromJson<ReceiveMessageBean>(message);
            
            // Only strictly older messages are discarded. With a stored timeStamp of 500, a
            // message stamped 499 is acknowledged and dropped, while one stamped 500 or 501 is
            // processed. Equal stamps pass, so a repeat of the latest message is handled again.
            if (rmb.timestamp < timeStamp)
            {
                // A dropped message is still acknowledged, so the caller's message flow keeps
                // moving even though nothing changes on screen.
                InvokeCompleteMessage(0);
                return;
            }
            else
            {
                // The stored stamp only moves forward and is updated before dispatch, so later
                // messages are compared against this one even if its handler returns early.
                timeStamp = rmb.timestamp;
            }
            // Cases that need a drawn board first check isReady. Start, game over, data sync,
            // offline and surrender do not check it.
            switch (rmb.code)

            {

                case ReceiveMessageType.MessageType_START:
                    // Only the state changes here; the board itself is built when the deal message
                    // arrives.
                    state = GameState.Start;//等待发牌
                    ShowToast("游戏开始！");
                    InvokeCompleteMessage(1);
                    break;
                case ReceiveMessageType.MessageType_DEALCARD://收到后台发的牌
                    // isReady becomes true here or in a data sync. Until one of them has run, the
                    // turn messages below acknowledge with 0 and return without touching the
                    // board.
                    isReady = true;
                    GameData gd = JsonUtility.FromJson<GameData>(rmb.body);

                    // The three level lists are replaced wholesale from the deal, not merged with
                    // what was there before.
                    cardBeans3 = gd.cardList.levelThree;
                    cardBeans2 = gd.cardList.levelTwo;
                    cardBeans1 = gd.cardList.levelOne;
                    // The east-door rows are read only in that version. needShowEastCard, once
                    // set, later selects the east card group, the east stone counters and the east
                    // return-stone arrows.
                    if(GameRuleSetting.instance().stoneVersion== StoneGameVersion.EastDoorExpand)
                    {
                        cardBeans3_east = gd.cardList.levelThreeEast;
                        cardBeans2_east = gd.cardList.levelTwoEast;
                        cardBeans1_east = gd.cardList.levelOneEast;
                        needShowEastCard = true;
                    }
                    
                    // A fresh StonesBean is built from the six chip counts, so stoneBeans holds
                    // its own copy of these integers rather than a reference to gd.chips.
                    stoneBeans = new StonesBean { white = gd.chips.white, blue = gd.chips.blue, green = gd.chips.green, red = gd.chips.red, brown = gd.chips.brown, gold = gd.chips.gold };//保存宝石数据
                    //发贵族
                    if(gd.nobleList.Count!=0)
                    {
                        // Nobles are drawn only when the deal contains some. Their reveal is
                        // delayed 2.2 seconds, after the stones and deck.
                        nobleBeans = gd.nobleList;
                        // Unity's Invoke looks the method up by its name string. Renaming
                        // initShowNobles, or any other method scheduled below, therefore needs the
                        // string changed too, and a wrong name only shows up at run time.
                        Invoke("initShowNobles", 2.2f);
                    }
                    //发城
                    if (GameRuleSetting.instance().stoneVersion == StoneGameVersion.CityExpand)
                    {
                        // Unlike nobles, cities are stored and scheduled without checking the list
                        // for emptiness.
                        cityBeans = gd.cityList;
                        Invoke("initShowCitys", 2.2f);
                    }
                    //发技能卡
                    if(GameRuleSetting.instance().stoneVersion==StoneGameVersion.TradeWayExpand)
                    {
                        // In the trade-way version, skills are drawn only when some were dealt,
                        // but the player skill marks are shown in either case.
                        if(gd.skillList.Count!=0)
                        {
                            skillBeans = gd.skillList;
                            Invoke("initShowSkills", 2.2f);
                        }
                        showPlayerSkillMark();
                    }
                    // The deal path sets animated to true; the data-sync path sets it to false
                    // before redrawing the same board.
                    animated = true;
                    audioPlayer.playSound(audioPlayer.sounds[0]);

                    // The deck is drawn at once and the rest is staggered. East cards and stones
                    // come at 1.5 s, nobles, cities and skills at 2.2 s, and the face-up cards at
                    // 2.5 s.
                    initStoneCards();//画牌库
                    if(GameRuleSetting.instance().stoneVersion==StoneGameVersion.EastDoorExpand)
                    {
                        Invoke("initEastCards", 1.5f);
                    }
                        
                    Invoke("initStones", 1.5f);//画宝石 
                    Invoke("initShowCards", 2.5f);//展示卡牌 
                    // The acknowledgement with 3 is sent immediately, while the delayed drawing is
                    // still pending.
                    InvokeCompleteMessage(3);
                    break;
                case ReceiveMessageType.MessageType_PRO_PICKCARD://接到开始购买卡牌
                    // A turn prompt that arrives before any deal or sync is acknowledged and
                    // ignored.
                    if(!isReady)
                    {
                        InvokeCompleteMessage(0);
                        return;
                    }
                    // The body names whose turn it is. Its userid finds the seat object, and its
                    // seatnum becomes index_turn.
                    PlayerBean turnpb = JsonMapper.ToObject<PlayerBean>(rmb.body);//当前操作玩家信息
                    foreach (var player in players)
                    {
                        Player ps = player.GetComponent<Player>();
                        if (ps.bean.userid == turnpb.userid)
                        {
                            // Making the seat the last sibling draws it above the other seats in
                            // the UI.
                            player.transform.SetAsLastSibling();
                            HighlightTurePlayer(player);//显示当前玩家的操作提示
                            break;
                        }
                    }
                    // Both countdown fields restart from the room's timeout for every new turn.
                    timeNow = GameRuleSetting.instance().room.timeout;
                    timeAll = GameRuleSetting.instance().room.timeout;
                    index_turn = turnpb.seatnum;
                    //显示操作剩余时间

                    GameObject showtp = players[index_turn];
                    GameObject showtimegj = showtp.transform.GetChild(0).gameObject;
                    img_turn = showtimegj.GetComponent<Image>();
                    // firstSeat records the seat of the first turn seen and is not overwritten
                    // here afterwards; -1 means no turn yet. A data sync replaces it with the
                    // server's value, and the final-round covering compares against it.
                    if (firstSeat == -1)
                    {
                        firstSeat = index_turn;
                    } 
                    // Only the local user gets a hasPost reset, the prompt toast, card
                    // highlighting and the turn sound. Any other user's turn puts this client into
                    // Wait and removes the highlighting.
                    if (turnpb.userid == NetManager.Instance().userData.userid)
                    {
                        // In modes other than Online and History, the state is left unchanged even
                        // on the local user's turn.
                        if (GameRuleSetting.instance().mode == GameMode.Online||GameRuleSetting.instance().mode==GameMode.History)
                        {
                            state = GameState.PlayerTurn;
                        }
                        // Clearing hasPost here matters for the later result: a robot move for
                        // this user is animated only while hasPost is false, and otherwise the
                        // game is recovered.
                        me.GetComponent<Player>().actionBean.hasPost = false;
                        ShowToast("该你选了!");
                        HandleCardHighlight(true);
                        audioPlayer.playSound(audioPlayer.sounds[1]);//轮到你操作的声音
                    }
                    else
                    {
                        state = GameState.Wait;
                        // Seats are announced 1-based, so index_turn 2 is shown as player 3.
                        ShowToast("等待" + (index_turn + 1) + "号玩家选!");

                        HandleCardHighlight(false);
                        
                    }
                    InvokeCompleteMessage(1);
                    break;
                case ReceiveMessageType.MessageType_POST_PICKCARD://用户购买卡牌成功
                    if(!isReady)
                    {
                        InvokeCompleteMessage(0);
                        return;
                    }
                    // Every result first puts this client into Wait, so the local player cannot
                    // act while the move is replayed.
                    state = GameState.Wait;
                    // The result carries the acting userid, an action code, a cardid whose meaning
                    // depends on the action, per-colour stone counts, ccolor, and the
                    // removefortressid, id and isrobot fields used by some actions.
                    ChooseResult chooseResult = JsonMapper.ToObject<ChooseResult>(rmb.body);//购买结果
                    int userid = chooseResult.userid;
                    // For the local user in Online mode, only results marked isrobot are replayed.
                    // The user's own results are acknowledged and skipped here.
                    if (userid == NetManager.Instance().userData.userid && GameRuleSetting.instance().mode == GameMode.Online)
                    {
                        UserActionBean ua = me.GetComponent<Player>().actionBean;                      
                        if (chooseResult.isrobot)
                        {
                            // If hasPost is still set when a robot move arrives for this user,
                            // NetManager recovers the game instead of animating the move, and the
                            // method returns without acknowledging.
                            if (ua.hasPost)
                            {
                                me.GetComponent<Player>().actionBean.hasPost = false;
                                NetManager.Instance().RecoverGame();
                                return;
                            }
                            // Otherwise any selection the user still had open is cancelled before
                            // the robot move is animated.
                            CancelChoose();
                        }
                        else
                        {
                            InvokeCompleteMessage(0);
                            return;
                        }
                    }
                    // thePlayer stays null if no seat has this userid, and the action switch below
                    // is then skipped entirely.
                    GameObject thePlayer = null;
                    foreach (var player in players)
                    {
                        Player ps = player.GetComponent<Player>();
                        if (ps.bean.userid == userid)
                        {
                            thePlayer = player;
                            HighlightTurePlayer(player);//显示当前玩家的操作提示
                            break;
                        }
                    }
                    if (thePlayer)
                    {
                        // action is the acting player's UserActionBean; cases 3 and 7 mark it as a
                        // reserved-card purchase.
                        UserActionBean action = thePlayer.GetComponent<Player>().actionBean;
                        thePlayer.transform.SetAsLastSibling();//置顶
                        // Action codes without a case here leave the inner switch with no effect
                        // and no acknowledgement from this method.
                        switch (chooseResult.action)
                        {
                            case 1://正常购买场上卡牌
                                {
                                    // The bean is read synchronously, before any tween callback
                                    // runs, so its fortress list is the one of the card at cardid
                                    // when the message arrived.
                                    CardBean pickedBean = showCards[chooseResult.cardid].GetComponent<Card>().bean;
                                    // OpenChooseBox returns a tween when the choice board has to
                                    // flip first, and the move animation is then chained to its
                                    // completion. With null, the move animates straight away. Most
                                    // cases below repeat this two-branch pattern.
                                    Tweener tWOpen = OpenChooseBox(thePlayer);//翻转选择板
                                    if (tWOpen != null)
                                    {
                                        tWOpen.onComplete = delegate
                                        {
                                            // playerChoosed runs only when the card tween
                                            // finishes; this case makes no InvokeCompleteMessage
                                            // call itself.
                                            playerChooseCard(thePlayer, chooseResult.cardid).onComplete = delegate
                                            {
                                                playerChoosed(thePlayer);
                                            };
                                        };
                                    }
                                    else//玩家选择牌
                                    {
                                        // Without a board flip the card tween starts immediately,
                                        // and playerChoosed is attached to its end.
                                        Tweener tw = playerChooseCard(thePlayer, chooseResult.cardid);
                                        tw.onComplete = delegate
                                        {
                                            playerChoosed(thePlayer);
                                        };
                                    }
                                    // Only the HonourExPand version tracks fortresses on a normal
                                    // buy. The fortress count read here comes from the card that
                                    // was in showCards at cardid.
                                    if (GameRuleSetting.instance().stoneVersion == StoneGameVersion.HonourExPand && pickedBean.fortresses.Count > 0)
                                    {
                                        // Fortresses on the taken card add to the player's count,
                                        // and the displayed number is refreshed at once, while the
                                        // animations are still playing.
                                        thePlayer.GetComponent<Player>().bean.fortressNum += pickedBean.fortresses.Count;
                                        ShowPlayerFortressNum(thePlayer);
                                    }
                                    break;
                                }
                            case 2://返回获得宝石
                                {
                                    // Stones taken are replayed one tween per stone, appended in
                                    // the fixed order white, blue, green, red, brown. Gold is not
                                    // part of this move. With white 2 and red 1, the sequence
                                    // plays white, white, red and then calls playerChoosed.
                                    Tweener tWOpen = OpenChooseBox(thePlayer);//翻转选择板
                                    if (tWOpen != null)
                                    {
                                        tWOpen.onComplete = delegate
                                        {
                                            //选择板弹回后 拿宝石
                                            Sequence playerChooseStoneSequence = DOTween.Sequence();
                                            for (int i = 0; i < chooseResult.white; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.White));
                                            }
                                            for (int i = 0; i < chooseResult.blue; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Blue));
                                            }
                                            for (int i = 0; i < chooseResult.green; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Green));
                                            }
                                            for (int i = 0; i < chooseResult.red; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Red));
                                            }
                                            for (int i = 0; i < chooseResult.brown; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Brown));
                                            }
                                            // playerChoosed waits for the last stone tween in the
                                            // sequence, not the first.
                                            playerChooseStoneSequence.onComplete = delegate
                                            {
                                                playerChoosed(thePlayer);
                                            };
                                        };
                                    }
                                    else//玩家选择宝石
                                    {
                                        // Same sequence as in the flip branch, built at once
                                        // because no board flip is needed.
                                        Sequence playerChooseStoneSequence = DOTween.Sequence();
                                        for (int i = 0; i < chooseResult.white; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.White));
                                        }
                                        for (int i = 0; i < chooseResult.blue; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Blue));
                                        }
                                        for (int i = 0; i < chooseResult.green; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Green));
                                        }
                                        for (int i = 0; i < chooseResult.red; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Red));
                                        }
                                        for (int i = 0; i < chooseResult.brown; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Brown));
                                        }
                                        playerChooseStoneSequence.onComplete = delegate
                                        {
                                            playerChoosed(thePlayer);
                                        };
                                    }
                                    break;
                                }
                            case 3://购买暗置的卡牌
                                // isWanted is set on the action bean before either branch starts
                                // animating.
                                action.isWanted = true;
                                // The card's bean is captured now so its fortress list can be
                                // applied after the branch below has started the tweens.
                                CardBean wantedBean = showCards[chooseResult.cardid].GetComponent<Card>().bean;
                                Tweener tWOpen1 = OpenChooseBox(thePlayer);//翻转选择板
                                if (tWOpen1 != null)
                                {
                                    tWOpen1.onComplete = delegate
                                    {
                                        Tweener tw = playerChooseCard(thePlayer, chooseResult.cardid);
                                        // The single gold tween starts alongside the card tween
                                        // and is not chained to it, so playerChoosed waits only
                                        // for the card. Only one gold stone is animated, whatever
                                        // the positive gold count is.
                                        if (chooseResult.gold > 0)
                                        {
                                            playerChooseStone(thePlayer, (int) StoneType.Gold);
                                        }
                                        tw.onComplete = delegate
                                        {
                                            playerChoosed(thePlayer);
                                        };
                                    };
                                }
                                else
                                {
                                    // Same as the flip branch, started immediately.
                                    Tweener tw = playerChooseCard(thePlayer, chooseResult.cardid);
                                    if (chooseResult.gold > 0)
                                    {
                                        playerChooseStone(thePlayer, (int) StoneType.Gold);
                                    }
                                    //购买手上牌
                                    tw.onComplete = delegate
                                    {
                                        playerChoosed(thePlayer);
                                    };
                                }
                                // Unlike case 1, fortresses here are counted in every game
                                // version. The count grows by the card's fortress entries, and
                                // PlayerRemoveFortress is called for that card slot before the
                                // number is redrawn.
                                if (wantedBean.fortresses.Count > 0)
                                {
                                    thePlayer.GetComponent<Player>().bean.fortressNum += wantedBean.fortresses.Count;
                                    PlayerRemoveFortress(thePlayer, chooseResult.cardid);
                                    ShowPlayerFortressNum(thePlayer);
                                }
                                break;
                            case 4://预约卡牌
                                {
                                    // Local copies of the player object and its script are
                                    // captured by the delegates below.
                                    GameObject _thePlayer = thePlayer;
                                    Player _playerScript = _thePlayer.GetComponent<Player>();
                                    // pasteColor is only overwritten by a positive ccolor, so 0 or
                                    // a negative value keeps the earlier colour.
                                    if (chooseResult.ccolor > 0)
                                    {
                                        _playerScript.actionBean.pasteColor = chooseResult.ccolor;
                                    }
                                    // The bought card is one of the player's reserved cards: cardid is its
                                    // slot (0-2), or 100 with its id for one reserved from a deck.
                                    CardBean boughtBean = null;
                                    // A slot number indexes wanteds directly. With 100, the list
                                    // is searched by chooseResult.id, and because the loop does
                                    // not stop at the first hit, the last match is kept.
                                    // boughtBean stays null when nothing matches, which skips
                                    // every fortress step below.
                                    if (chooseResult.cardid != 100)
                                    {
                                        boughtBean = _playerScript.bean.wanteds[chooseResult.cardid];
                                    }
                                    else
                                    {
                                        foreach (var wantcard in _playerScript.bean.wanteds)
                                        {
                                            if (wantcard.id == chooseResult.id)
                                            {
                                                boughtBean = wantcard;
                                            }
                                        }
                                    }
                                    // Either branch ends in playerChoosed; they differ only in
                                    // whether the order bookkeeping runs before or after the order
                                    // tween.
                                    Tweener tWOpen = OpenChooseBox(thePlayer);//翻转选择板
                                    if (tWOpen != null)
                                    {
                                        tWOpen.onComplete = delegate
                                        {
                                            // Only in the HonourExPand version, with sState equal
                                            // to sState_OTHER and fortresses on the bought card,
                                            // is a cardid above 11 (the deck case) recorded. The
                                            // action bean gets isOrder with indexOrder 12, and for
                                            // the local player the first order slot's num text is
                                            // set from cards_order.
                                            if (_playerScript.sState == _playerScript.sState_OTHER && GameRuleSetting.instance().stoneVersion == StoneGameVersion.HonourExPand)
                                            {
                                                if (boughtBean != null && boughtBean.fortresses.Count > 0)
                                                {
                                                    if (chooseResult.cardid > 11)
                                                    {
                                                        _playerScript.actionBean.isOrder = true;
                                                        _playerScript.actionBean.indexOrder = 12;
                                                        if (_thePlayer == me)
                                                        {
                                                            me.GetComponent<Player>().actionBean.orders[0].transform.Find("num").GetComponent<Text>().text = "" + cards_order[chooseResult.cardid];
                                                        }
                                                    }
                                                }
                                            }
                                            // The local player's tween is built from
                                            // cards_order[cardid] and other players' from the
                                            // bought bean. For the local player, cardid must
                                            // therefore be a valid cards_order index.
                                            Tweener twOrder = _thePlayer == me ? ChooseOrderCard(_thePlayer, cards_order[chooseResult.cardid]) : otherPlayerChooseOrder(_thePlayer, boughtBean);
                                            twOrder.onComplete = delegate
                                            {
                                                playerChoosed(_thePlayer);
                                            };
                                        };
                                    }
                                    else
                                    {
                                        //预约手上牌
                                        Tweener tw = null;
                                        // No flip is needed, so the order tween starts at once and
                                        // the bookkeeping runs in its completion.
                                        if (_thePlayer == me)
                                        {
                                            tw = ChooseOrderCard(_thePlayer, cards_order[chooseResult.cardid]);
                                        }
                                        else
                                        {
                                            tw = otherPlayerChooseOrder(_thePlayer, boughtBean);
                                        }
                                        tw.onComplete = delegate
                                        {
                                            // Same bookkeeping as in the flip branch, but here it
                                            // runs after the order tween instead of before it.
                                            if (_playerScript.sState == _playerScript.sState_OTHER && GameRuleSetting.instance().stoneVersion == StoneGameVersion.HonourExPand)
                                            {
                                                if (boughtBean != null && boughtBean.fortresses.Count > 0)
                                                {
                                                    if (chooseResult.cardid > 11)
                                                    {
                                                        _playerScript.actionBean.isOrder = true;
                                                        _playerScript.actionBean.indexOrder = 12;
                                                        if (_thePlayer == me)
                                                        {
                                                            me.GetComponent<Player>().actionBean.orders[0].transform.Find("num").GetComponent<Text>().text = "" + cards_order[chooseResult.cardid];
                                                        }
                                                    }
                                                }
                                            }
                                            playerChoosed(_thePlayer);
                                        };
                                    }
                                    // The fortress count is added immediately in every version,
                                    // while the order animation is still running.
                                    if (boughtBean != null && boughtBean.fortresses.Count > 0)
                                    {
                                        thePlayer.GetComponent<Player>().bean.fortressNum += boughtBean.fortresses.Count;
                                        ShowPlayerFortressNum(thePlayer);
                                    }
                                    break;
                                }
                            case 5://购买贵族
                                  //之前选的贵族取消
                                if(GameRuleSetting.instance().stoneVersion==StoneGameVersion.CityExpand)
                                {
                                    if ((thePlayer == me) && (citys_choose != null))
                                    {
                                        FinishChooseCity();
                                    }
                                    // The final false argument is passed to both ReceiveCity and
                                    // ReceiveNoble in this case and in case 17.
                                    ReceiveCity(thePlayer, showCitys[chooseResult.cardid],false);
                                }
                                else
                                {
                                    if ((thePlayer == me) && (nobles_choose != null))
                                    {
                                        FinishChooseNoble();
                                    }
                                    ReceiveNoble(thePlayer, showNobles[chooseResult.cardid], false);
                                }
                                // This case acknowledges directly with 1 rather than through an
                                // animation callback.
                                InvokeCompleteMessage(1);
                                break;
                            case 6://强制宝石数不超总数
                            //减少返回宝石数
                            for (int i = 0; i < chooseResult.white; i++)
                                {
                                    PayStone(thePlayer, (int) StoneType.White);
                                }
                                for (int i = 0; i < chooseResult.blue; i++)
                                {
                                    PayStone(thePlayer, (int) StoneType.Blue);
                                }
                                for (int i = 0; i < chooseResult.green; i++)
                                {
                                    PayStone(thePlayer, (int) StoneType.Green);
                                }
                                for (int i = 0; i < chooseResult.red; i++)
                                {
                                    PayStone(thePlayer, (int) StoneType.Red);
                                }
                                for (int i = 0; i < chooseResult.brown; i++)
                                {
                                    PayStone(thePlayer, (int) StoneType.Brown);
                                }
                                for (int i = 0; i < chooseResult.gold; i++)
                                {
                                    PayStone(thePlayer, (int) StoneType.Gold);
                                }
                                // The acknowledgement is sent before the local player's return
                                // arrows are shown.
                                InvokeCompleteMessage(1);
                                if (thePlayer == me)//是自己，显示放回宝石区域
                                {
                                    // The east arrows are used whenever the east card rows are on
                                    // display.
                                    if(needShowEastCard)
                                    {
                                        showBackStoneArrowEast();
                                    }
                                    else
                                    {
                                        showBackStoneArrow();
                                    }

                                }
                                break;
                            case 7://奖励回合购买暗置的卡牌
                                // Award-round reservation: PlayerOrderInCards moves the card at
                                // cardid into the player's reserved cards, with one gold tween
                                // when gold is positive.
                                action.isWanted = true;
                                Tweener tWOpen2 = OpenChooseBox(thePlayer);//翻转选择板
                                if (tWOpen2 != null)
                                {
                                    tWOpen2.onComplete = delegate
                                    {
                                        // The sequence is created only after the flip completes,
                                        // so the completion handler is attached to it inside this
                                        // delegate.
                                        Sequence playerOrderCardSequence = PlayerOrderInCards(thePlayer, chooseResult.cardid);
                                        if (chooseResult.gold > 0)
                                        {
                                            playerChooseStone(thePlayer, (int) StoneType.Gold);
                                        }
                                        // The finish depends on the player. The local client asks
                                        // NetManager for a data sync instead of acknowledging,
                                        // while other players' moves are acknowledged with 0. If
                                        // nextRoundIsLastRound is set, the ranking animation is
                                        // then allowed.
                                        playerOrderCardSequence.onComplete = delegate
                                        {
                                            if (thePlayer == me)
                                            {
                                                NetManager.Instance().RequestDataSyn();
                                            }
                                            else
                                            {
                                                InvokeCompleteMessage(0);
                                            }
                                            if (nextRoundIsLastRound)
                                            {
                                                canShowRankingAnimation = true;
                                            }
                                        };

                                    };
                                }
                                else
                                {
                                    // Without a flip, the reservation sequence and optional gold
                                    // tween start immediately and finish the same way as the flip
                                    // branch.
                                    Sequence playerOrderCardSequence = PlayerOrderInCards(thePlayer, chooseResult.cardid);
                                    if (chooseResult.gold > 0)
                                    {
                                        playerChooseStone(thePlayer, (int) StoneType.Gold);
                                    }
                                    //购买手上牌
                                    playerOrderCardSequence.onComplete = delegate
                                    {
                                        if (thePlayer == me)
                                        {
                                            NetManager.Instance().RequestDataSyn();
                                        }
                                        else
                                        {
                                            InvokeCompleteMessage(0);
                                        }
                                        if (nextRoundIsLastRound)
                                        {
                                            canShowRankingAnimation = true;
                                        }
                                    };
                                }
                                break;
                            case 8:
                                // Placing a fortress hides the choice view, puts a fortress on the
                                // card at cardid and lowers the player's remaining count by one,
                                // so 3 becomes 2 on the display.
                                view_chooseFortress.SetActive(false);
                                playerPutFortress(thePlayer, chooseResult.cardid);
                                thePlayer.GetComponent<Player>().bean.fortressNum--;
                                ShowPlayerFortressNum(thePlayer);
                                InvokeCompleteMessage(0);
                                break;
                            case 9:
                                // Moving a fortress removes one from removefortressid and places
                                // one at cardid, so fortressNum is deliberately left unchanged.
                                view_chooseFortress.SetActive(false);
                                PlayerRemoveFortress(thePlayer, chooseResult.removefortressid);
                                playerPutFortress(thePlayer, chooseResult.cardid);
                                ShowPlayerFortressNum(thePlayer);
                                InvokeCompleteMessage(0);
                                break;
                            case 10:
                                view_chooseFortress.SetActive(false);
                                GameObject victimPlayer = null;
                                // The owner of the removed fortress is the first seat whose userid
                                // appears in that card's fortresses list, checked before the
                                // removal changes the card.
                                foreach (var player in players)
                                {
                                    Player ps = player.GetComponent<Player>();
                                    if (showCards[chooseResult.removefortressid].GetComponent<Card>().bean.fortresses.Contains(ps.bean.userid))
                                    {
                                        victimPlayer = player;
                                        break;
                                    }
                                }
                                // After the removal, the owner's count goes back up by one;
                                // thePlayer's own count is untouched.
                                PlayerRemoveFortress(thePlayer, chooseResult.removefortressid);
                                victimPlayer.GetComponent<Player>().bean.fortressNum++;
                                ShowPlayerFortressNum(victimPlayer);
                                InvokeCompleteMessage(0);
                                break;
                            case 11:
                                // cardid -1 means the award round was passed, which only shows a
                                // toast and makes no playerChoosed call.
                                if(chooseResult.cardid==-1)
                                {
                                    ShowToast("放弃奖励回合");
                                }
                                else
                                {
                                    // Any other cardid buys showCards[cardid] the same way as case
                                    // 1, except that its fortresses are counted in every version.
                                    CardBean awardBean = showCards[chooseResult.cardid].GetComponent<Card>().bean;
                                    Tweener tWOpens = OpenChooseBox(thePlayer);//翻转选择板
                                if (tWOpens != null)
                                {
                                    tWOpens.onComplete = delegate
                                        {
                                            playerChooseCard(thePlayer, chooseResult.cardid).onComplete = delegate
                                            {
                                                playerChoosed(thePlayer);
                                            };
                                        };
                                }
                                else
                                {
                                    Tweener tw = playerChooseCard(thePlayer, chooseResult.cardid);
                                    tw.onComplete = delegate
                                    {
                                        playerChoosed(thePlayer);
                                            
                                        };
                                }
                                if (awardBean.fortresses.Count > 0)
                                {
                                    thePlayer.GetComponent<Player>().bean.fortressNum += awardBean.fortresses.Count;
                                    ShowPlayerFortressNum(thePlayer);
                                }
                                }
                                break;
                        case 13://交易购买场上卡牌，返回固定颜色宝石
                                 {
                                    // Same stone replay as case 2, one tween per stone from white
                                    // to brown, with playerChoosed after the last one.
                                    Tweener tWOpen = OpenChooseBox(thePlayer);//翻转选择板
                                    if (tWOpen != null)
                                    {
                                        tWOpen.onComplete = delegate
                                        {
                                            //选择板弹回后 拿宝石
                                            Sequence playerChooseStoneSequence = DOTween.Sequence();
                                            for (int i = 0; i < chooseResult.white; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.White));
                                            }
                                            for (int i = 0; i < chooseResult.blue; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Blue));
                                            }
                                            for (int i = 0; i < chooseResult.green; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Green));
                                            }
                                            for (int i = 0; i < chooseResult.red; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Red));
                                            }
                                            for (int i = 0; i < chooseResult.brown; i++)
                                            {
                                                playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Brown));
                                            }
                                            playerChooseStoneSequence.onComplete = delegate
                                            {
                                                playerChoosed(thePlayer);
                                            };
                                        };
                                    }
                                    else//玩家选择宝石
                                    {
                                        Sequence playerChooseStoneSequence = DOTween.Sequence();
                                        for (int i = 0; i < chooseResult.white; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.White));
                                        }
                                        for (int i = 0; i < chooseResult.blue; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Blue));
                                        }
                                        for (int i = 0; i < chooseResult.green; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Green));
                                        }
                                        for (int i = 0; i < chooseResult.red; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Red));
                                        }
                                        for (int i = 0; i < chooseResult.brown; i++)
                                        {
                                            playerChooseStoneSequence.Append(playerChooseStone(thePlayer, (int) StoneType.Brown));
                                        }
                                        playerChooseStoneSequence.onComplete = delegate
                                        {
                                            playerChoosed(thePlayer);
                                        };
                                    }
                                    break;
                                }
                            case 14: {
                            // pasteColor is set here unconditionally, even to 0, unlike case 4.
                            // The card is then taken as in case 1, without fortress counting.
                            Player playerScript = thePlayer.GetComponent<Player>();
                            playerScript.actionBean.pasteColor = chooseResult.ccolor;
                            Tweener tWOpen = OpenChooseBox(thePlayer);//翻转选择板
                            if (tWOpen != null)
                            {
                                tWOpen.onComplete = delegate
                                {
                                    playerChooseCard(thePlayer, chooseResult.cardid).onComplete = delegate
                                    {
                                        playerChoosed(thePlayer);
                                    };
                                };
                            }
                            else//玩家选择牌
                            {
                                Tweener tw = playerChooseCard(thePlayer, chooseResult.cardid);
                                tw.onComplete = delegate
                                {
                                    playerChoosed(thePlayer);
                                };
                            }
                            break;
                            }
                            case 15:
                                //之前选的贵族取消
                                if ((thePlayer == me) && (nobles_choose != null))
                                {
                                    FinishChooseNoble();
                                }
                            ReceiveOrderNoble(thePlayer, showNobles[chooseResult.cardid]);
                            InvokeCompleteMessage(0);
                                break;
                            case 17:
                                //之前选的贵族取消
                                if ((thePlayer == me) && (nobles_choose != null))
                                {
                                    // Takes the noble like the non-city path of case 5, but
                                    // acknowledges with 0 instead of 1 and has no city variant.
                                    FinishChooseNoble();
                                }
                            ReceiveNoble(thePlayer, showNobles[chooseResult.cardid], false);
                            InvokeCompleteMessage(0);
                            break;
                            case 18://奖励回合暗置购买
                              
                                // Award-round reservation from the east-door rows. The flip branch
                                // runs PlayerOrderInEastCards after the flip and finishes exactly
                                // like case 7.
                                action.isWanted = true;
                                Tweener tWOpen3 = OpenChooseBox(thePlayer);//翻转选择板
                                if (tWOpen3 != null)
                                {
                                    tWOpen3.onComplete = delegate
                                    {
                                        Sequence playerOrderCardSequence = PlayerOrderInEastCards(thePlayer, chooseResult.cardid);
                                        if (chooseResult.gold > 0)
                                        {
                                            playerChooseStone(thePlayer, (int) StoneType.Gold);
                                        }
                                        playerOrderCardSequence.onComplete = delegate
                                        {
                                            if (thePlayer == me)
                                            {
                                                NetManager.Instance().RequestDataSyn();
                                            }
                                            else
                                            {
                                                InvokeCompleteMessage(0);
                                            }
                                            if (nextRoundIsLastRound)
                                            {
                                                canShowRankingAnimation = true;
                                            }
                                        };

                                    };
                                }
                                else
                                {
                                    // This is the same as action 7 but uses the east-door card
                                    // rows.
                                    Sequence playerOrderEastCardSequence = PlayerOrderInEastCards(thePlayer, chooseResult.cardid);
                                    if (chooseResult.gold > 0)
                                    {
                                        playerChooseStone(thePlayer, (int) StoneType.Gold);
                                    }
                                    //购买手上牌
                                    playerOrderEastCardSequence.onComplete = delegate
                                    {
                                        if (thePlayer == me)
                                        {
                                            NetManager.Instance().RequestDataSyn();
                                        }
                                        else
                                        {
                                            InvokeCompleteMessage(0);
                                        }
                                        if (nextRoundIsLastRound)
                                        {
                                            canShowRankingAnimation = true;
                                        }
                                    };
                                }
                                break;
                    }
                    }

                    break;
                // The body here is a bare user id parsed with int.Parse, so a non-numeric body
                // throws a FormatException before any state changes.
                case ReceiveMessageType.MessageType_PRO_PICKNOBEL://进入玩家贵族选择
                    if (!isReady)
                    {
                        InvokeCompleteMessage(0);
                        return;
                    }
                    GameObject thePlayer_PickNobel = null;
                    foreach (var player in players)
                    {
                        Player ps = player.GetComponent<Player>();
                        if (ps.bean.userid == int.Parse(rmb.body))
                        {
                            thePlayer_PickNobel = player;
                            HighlightTurePlayer(player);//显示当前玩家的操作提示
                            break;
                        }
                    }
                    // The local player is offered only the cities or nobles returned by
                    // PlayerMatchedCitys or PlayerMatchedNobles. If no seat matched,
                    // thePlayer_PickNobel is null and the waiting toast is shown instead.
                    if (thePlayer_PickNobel == me)
                    {
                        me.GetComponent<Player>().actionBean.hasPost = false;
                        if(GameRuleSetting.instance().stoneVersion==StoneGameVersion.CityExpand)
                        {
                            ChooseCity(PlayerMatchedCitys(thePlayer_PickNobel));
                        }
                        else
                        {
                            ChooseNoble(PlayerMatchedNobles(thePlayer_PickNobel));
                        }
                        
                    }
                    else
                    {
                        // The seat number in the toast comes from index_turn of the last turn
                        // prompt, not from this message's body.
                        ShowToast("等待" + (index_turn + 1) + "号玩家选择一张成就卡");
                    }
                    InvokeCompleteMessage(1);
                    // The timer restarts after the acknowledgement, but both happen within this
                    // same call.
                    timeNow = GameRuleSetting.instance().room.timeout;
                    timeAll = GameRuleSetting.instance().room.timeout;
                    break;
                case ReceiveMessageType.MessageType_PRO_PUllSTONE://收到宝石数量超出时
                    if (!isReady)
                    {
                        InvokeCompleteMessage(0);
                        return;
                    }
                    // The body is again a bare user id, looked up the same way as for the noble
                    // prompt.
                    GameObject thePlayer_PullStone = null;
                    foreach (var player in players)
                    {
                        Player ps = player.GetComponent<Player>();
                        if (ps.bean.userid == int.Parse(rmb.body))
                        {
                            thePlayer_PullStone = player;
                            HighlightTurePlayer(player);//显示当前玩家的操作提示
                            break;
                        }
                    }
                    // Only Online mode prompts the local player to return stones; in other modes
                    // nothing is shown for the local player.
                    if (thePlayer_PullStone == me)
                    {
                        if (GameRuleSetting.instance().mode == GameMode.Online)
                        {
                            me.GetComponent<Player>().actionBean.hasPost = false;
                            // PullStones is the state in which the local player returns stones;
                            // the same state is restored by a data sync with action 11.
                            state = GameState.PullStones;
                            //自己是当前玩家，退还宝石
                            ShowToast("请退还多余的宝石");
                            if(needShowEastCard)
                            {
                                showBackStoneArrowEast();
                            }
                            else
                            {
                                showBackStoneArrow();
                            }
                        }
                       
                    }
                    else
                    {
                        ShowToast("等待" + (index_turn + 1) + "号玩家退还多余的宝石");
                    }
                    InvokeCompleteMessage(1);
                    timeNow = GameRuleSetting.instance().room.timeout;
                    timeAll = GameRuleSetting.instance().room.timeout;
                    break;
                case ReceiveMessageType.MessageType_GAMEOVER:
                    //游戏结束
                    timeNow = 0;
                    timeAll = 0;
                    // Both timers are zeroed and the parsed result goes to GameOver. This case
                    // makes no acknowledgement itself.
                    GameOverData gameover = JsonMapper.ToObject<GameOverData>(rmb.body);
                    GameOver(gameover);
                    break;
                case ReceiveMessageType.MessageType_DATASYN:
                    //数据同步
                    isReady = true;
                    // A sync marks the client ready and rebuilds the whole board from the server
                    // snapshot immediately, with no staggered delays.
                    SynData synData = JsonMapper.ToObject<SynData>(rmb.body);
                    if (synData.msg != null)
                    {
                        ShowToast(synData.msg);
                    }
        // When all three are null, the client leaves the room and loads the Login scene, returning
        // without acknowledging.
        if (synData.game.nobleList == null && synData.game.chips == null && synData.game.frontCard == null)
                    {
                        //长时间重连，且过了房间保留时间
                        NetManager.Instance().RequestLeaveRoom();
                        SceneManager.LoadScene("Login");
                        return;
                    }
                    //同步贵族
        if (synData.game.nobleList != null)
                    {
                        // Nobles are redrawn at once, and cities follow only in the CityExpand
                        // version and only when the snapshot includes them.
                        nobleBeans = synData.game.nobleList;
                        initShowNobles();
                    }
                    //同步城
    if (GameRuleSetting.instance().stoneVersion==StoneGameVersion.CityExpand&&synData.game.cityList!=null)
                    {
                        cityBeans = synData.game.cityList;
                        initShowCitys();
                    }
                    // firstSeat is overwritten from the server, replacing whatever the first turn
                    // prompt recorded.
                    firstSeat= synData.firstseat;
                    //刷新玩家数据
                    foreach (PlayerData playerData in synData.players)
                    {
                        // Each player entry is placed by its seatnum. The seat whose userid
                        // matches synData.player, the acting player, is highlighted before its
                        // data is applied.
                        GameObject player = players[playerData.seatnum];
                        if (playerData.userid == synData.player.userid)
                        {
                            HighlightTurePlayer(player);
                        }
                        SynPlayerData(player, playerData);
                    }

                    //同步牌库
                    cardBeans3 = synData.game.cardList.levelThree;
                    // Card rows are replaced from the snapshot before the deck, stones and face-up
                    // cards are redrawn below.
                    cardBeans2 = synData.game.cardList.levelTwo;
                    cardBeans1 = synData.game.cardList.levelOne;
            // East rows are set only in that version, and needShowEastCard is not cleared anywhere
            // in this method, so once true it stays true.
            if (GameRuleSetting.instance().stoneVersion == StoneGameVersion.EastDoorExpand)
                    {
                        cardBeans1_east = synData.game.cardList.levelOneEast;
                        cardBeans2_east = synData.game.cardList.levelTwoEast;
                        cardBeans3_east = synData.game.cardList.levelThreeEast;
                        needShowEastCard = true;
                    }
                    // Exactly one of the two card groups is active after this choice.
                    if(needShowEastCard)
                    {
                        cardGroup_east.SetActive(true);
                        cardGroup.SetActive(false);
                    }
                    else
                    {
                        cardGroup.SetActive(true);
                        cardGroup_east.SetActive(false);
                    }
                    stoneBeans = new StonesBean { white = synData.game.chips.white, blue = synData.game.chips.blue, green = synData.game.chips.green, red = synData.game.chips.red, brown = synData.game.chips.brown, gold = synData.game.chips.gold };//保存宝石数据
                    // A newFillCardIndex of 0 or more is added to unableCardIndex, while a
                    // negative value leaves the list as it is.
                    newCardIndex = synData.newFillCardIndex;
                    if (newCardIndex >= 0)
                    {
                        unableCardIndex.Add(synData.newFillCardIndex);
                    }
                    if (GameRuleSetting.instance().stoneVersion == StoneGameVersion.TradeWayExpand&&synData.game.skillList!=null)
                    {
                        skillBeans = synData.game.skillList;
                        initShowSkills();
                        showPlayerSkillMark();
                    }
                    // animated is false on this path, in contrast to the deal.
                    animated = false;
                    //重绘规则牌库
                    initStoneCards();
                    // Stones and face-up cards are drawn in the same frame here, unlike the
                    // delayed deal.
                    initStones();//画宝石 
                    SynShowCards(synData.game.frontCard);//展示卡牌 
                    if (needShowEastCard)
                    {
                        // The east layout refreshes stone counters 21 to 26, and the standard
                        // layout refreshes the six StoneType counters from white to gold.
                        showStonesNum(21);
                        showStonesNum(22);
                        showStonesNum(23);
                        showStonesNum(24);
                        showStonesNum(25);
                        showStonesNum(26);
                        initEastCards();
                    }
                    else
                    {
                        showStonesNum((int) StoneType.White);
                        showStonesNum((int) StoneType.Blue);
                        showStonesNum((int) StoneType.Green);
                        showStonesNum((int) StoneType.Red);
                        showStonesNum((int) StoneType.Brown);
                        showStonesNum((int) StoneType.Gold);
                    }

                    // The acting player's seat becomes index_turn, and its first child's Image
                    // becomes img_turn, as in a turn prompt.
                    index_turn = synData.player.seatnum;
                    GameObject showtp_syn = players[index_turn];
                    GameObject showtimegj_syn = showtp_syn.transform.GetChild(0).gameObject;
                    img_turn = showtimegj_syn.GetComponent<Image>();

                    // A score of 15 or more for any player means the final round is under way. For
                    // example, scores of 12, 15 and 9 set isLastRound.
                    bool isLastRound = false;
                    foreach (var player in players)
                    {
                        if (player.GetComponent<Player>().bean.score >= 15)
                        {
                            isLastRound = true;
                            break;
                        }
                    }

                    if (isLastRound)//已经进入决赛情况
                    {
                        GameObject mePlayeraa = players[index_turn];
                        // When the turn is not back at firstSeat, the seat before the current one
                        // is covered. With 4 players and index_turn 0, players[3] is covered; with
                        // index_turn 2, players[1].
                        if (index_turn != firstSeat)
                        {
                            GameObject olderPlayer = null;
                            // At seat 0 the player covered is the one at the last seat
                            // (rule num - 1). Otherwise it is the seat before the current turn.
                            // This covers the players who have already finished the final round.
                            if (index_turn == 0)
                            {
                                olderPlayer = players[GameRuleSetting.instance().gameRule.num - 1];
                            }
                            else
                            {
                                olderPlayer = players[index_turn - 1];
                            }
                            coverPlayer(true, olderPlayer);
                        }

                        // For sync actions 8 and 11, the acting player is covered as well.
                        if (synData.action == 8 || synData.action == 11)
                        {
                            coverPlayer(true, mePlayeraa);
                        }
                    }

                    //初始化倒计时
                    timeNow = synData.timeout;
                    // The countdown resumes from the server's remaining timeout, not the room's
                    // full timeout.
                    timeAll = synData.timeout;



                    // Sync action codes are their own set, separate from ChooseResult.action: 8
                    // pick a card, 10 choose a noble, 11 return stones, 16 place or remove a
                    // fortress, 17 award round, 18 take stones from a skill. Other values change
                    // nothing.
                    if (synData.player.userid == NetManager.Instance().userData.userid)//根据action判断是自己的操作该干什么
                    {
                        switch (synData.action)
                        {
                            case 8://该你选卡牌
                                ShowToast("该你选了");
                                state = GameState.PlayerTurn;
                                HandleCardHighlight(true);
                                break;
                            case 10:
                                // Action 10 always opens the noble choice, even in the CityExpand
                                // version, where the live prompt opens the city choice.
                                ChooseNoble(PlayerMatchedNobles(me));
                                break;
                            case 11:
                                ShowToast("请退还多余的宝石");
                                state = GameState.PullStones;
                                if (needShowEastCard)
                                {
                                    showBackStoneArrowEast();
                                }
                                else
                                {
                                    showBackStoneArrow();
                                }
                                break;
                            case 16:
                                state = GameState.PutFortress;
                                ShowToast("请放置或移除要塞");
                                break;
                            case 17:
                                state = GameState.PlayerTurn;
                                // isAwardRound is set before the award cards are highlighted,
                                // matching the live award-round prompt.
                                isAwardRound = true;
                                HandleAwardCardsHighlight(true);
                                ShowToast("请执行奖励回合");
                                break;
                            case 18:
                                // rejectStoneIndex is not set on this path, unlike in the
                                // CHOOSEEXTSTONE message.
                                state = GameState.ChooseExtStone;
                                
                                ShowToast("技能触发,请取宝石");
                                break;
                        }
                    }
                    else//别人的操作
                    {
                        // For another player's turn the cards are only un-highlighted, and state
                        // keeps its current value.
                        HandleCardHighlight(false);
                    }
                    // The sync is acknowledged with 1 on every path that reaches this point, after
                    // all redrawing has been started.
                    InvokeCompleteMessage(1);
                    break;
            case ReceiveMessageType.MessageType_OFFLINE://用户离开
                // The body is the departing player's PlayerBean, which is handed to
                // RefreshplayerState.
                PlayerBean offlinepb=JsonMapper.ToObject<PlayerBean>(rmb.body);
                RefreshplayerState(offlinepb);
                InvokeCompleteMessage(0);
                break;
            case ReceiveMessageType.MessageType_SURRENDER://用户认输
                SurrenderBean surrenderBean=JsonMapper.ToObject<SurrenderBean>(rmb.body);
                // Only the user who tried to surrender sees how long remains; for others the
                // message is just acknowledged.
                if(surrenderBean.playerId==NetManager.Instance().userData.userid)
                {
                    string toastMsg = null;
                    // leftTime is split into hours, minutes and seconds, and zero parts are
                    // skipped. 3725 gives 1小时2分5秒, and 3600 gives 1小时. With 0, toastMsg stays
                    // null, and concatenating null yields an empty string, so only the suffix is
                    // shown.
                    int totalSeconds=surrenderBean.leftTime;
                    int hour = totalSeconds / 3600;
                    if(hour>0)
                    {
                        toastMsg += hour + "小时";
                        totalSeconds = totalSeconds % 3600;
                    }
                  int  min = totalSeconds / 60;
                    if (min > 0)
                    {
                        toastMsg += min + "分";
                        totalSeconds = totalSeconds % 60;
                    }
                    int sec = totalSeconds;
                    if (sec > 0)
                    {
                        toastMsg += sec + "秒";
                    }
                    ShowToast(toastMsg+ "才允许认输");//展示还有多少时间才能认输
                }
                InvokeCompleteMessage(0);
                break;
            case ReceiveMessageType.MessageType_PUTFORTRESS://收到服务端的开始要塞操作
                if (!isReady)
                {
                    InvokeCompleteMessage(0);
                    return;
                }
                GameObject thePlayer_Honour = null;
                foreach (var player in players)
                {
                    Player ps = player.GetComponent<Player>();
                    // The fortress prompt body is a bare user id, parsed like the other prompts.
                    if (ps.bean.userid == int.Parse(rmb.body))
                    {
                        thePlayer_Honour = player;
                        HighlightTurePlayer(player);//显示当前玩家的操作提示
                        break;
                    }
                }
                if (thePlayer_Honour == me)
                {
                    // Only in Online mode does the local player enter PutFortress; other modes
                    // show nothing for the local player.
                    if (GameRuleSetting.instance().mode == GameMode.Online)
                    {
                        me.GetComponent<Player>().actionBean.hasPost = false;
                        state = GameState.PutFortress;
                        ShowToast("请放置或移除要塞");
                    }
                    
                }
                else
                {
                    ShowToast("等待" + (index_turn + 1) + "号玩家放置或移除要塞");
                }
                InvokeCompleteMessage(1);
                // Fortress turns use a fixed 15-second timer instead of the room timeout. The
                // award-round, skill-stone, noble-reservation and free-pick prompts below use 10.
                timeNow = 15;
                timeAll = 15;
                break;
            case ReceiveMessageType.MessageType_AWARDROUND://收到服务器的奖励回合操作
            if (!isReady)
                {
                    InvokeCompleteMessage(0);
                    return;
                }
                GameObject thePlayer_DoubleTurn = null;
                foreach (var player in players)
                {
                    Player ps = player.GetComponent<Player>();
                    if (ps.bean.userid == int.Parse(rmb.body))
                    {
                        thePlayer_DoubleTurn = player;
                        HighlightTurePlayer(player);//显示当前玩家的操作提示
                        break;
                    }
                }
                if (thePlayer_DoubleTurn == me)
                {
                    if (GameRuleSetting.instance().mode == GameMode.Online)
                    {
                        me.GetComponent<Player>().actionBean.hasPost = false;
                        // isAwardRound flags the turn before the award cards are highlighted, as
                        // the sync path does for action 17.
                        isAwardRound = true;
                        state = GameState.PlayerTurn;
                        HandleAwardCardsHighlight(true);
                        //自己是当前玩家，点击卡牌进行购买
                        ShowToast("请执行奖励回合");
                    }
                 
                }
                else
                {
                    ShowToast("等待" + (index_turn + 1) + "号玩家执行奖励回合");
                }
                InvokeCompleteMessage(1);
                timeNow = 10;
                timeAll = 10;
                break;
            case ReceiveMessageType.MessageType_CHOOSEEXTSTONE://收到服务器选择宝石的操作
            if (!isReady)
                {
                    InvokeCompleteMessage(0);
                    return;
                }
                // The body is a ChooseResult, and its reject field feeds rejectStoneIndex for the
                // local player.
                ChooseResult externalStoneResult = JsonMapper.ToObject<ChooseResult>(rmb.body);//宝石选择结果
                int externalStone_userid = externalStoneResult.userid;

                GameObject theExternalStonePlayer = null;
                foreach (var player in players)
                {
                    Player ps = player.GetComponent<Player>();
                    if (ps.bean.userid == externalStone_userid)
                    {
                        theExternalStonePlayer = player;
                        HighlightTurePlayer(player);//显示当前玩家的操作提示
                        break;
                    }
                }
                if (theExternalStonePlayer == me)
                {
                    if (GameRuleSetting.instance().mode == GameMode.Online)
                    {
                        me.GetComponent<Player>().actionBean.hasPost = false;
                        state = GameState.ChooseExtStone;
                        // The reject value is offset by 14 before being stored, so reject 2 is
                        // stored as 16.
                        rejectStoneIndex = externalStoneResult.reject+14;
                        
                        ShowToast("技能触发,请取宝石");
                    }
                 }
                else
                {
                    ShowToast("等待" + (index_turn + 1) + "号玩家使用技能");
                }
                InvokeCompleteMessage(1);
                timeNow = 10;
                timeAll = 10;
                break;
            case ReceiveMessageType.MessageType_PRO_BOOK_NOBLE://收到服务器的预约贵族的操作（游戏模式为考古一日游）
            if (!isReady)
                {
                    InvokeCompleteMessage(0);
                    return;
                }
                // The turn setup mirrors PRO_PICKCARD, but with a fixed 10-second timer and, for
                // the local player, a noble choice instead of card highlighting.
                PlayerBean turnpb_book = JsonMapper.ToObject<PlayerBean>(rmb.body);//当前操作玩家信息
                foreach (var player in players)
                {
                    Player ps = player.GetComponent<Player>();
                    if (ps.bean.userid == turnpb_book.userid)
                    {
                        player.transform.SetAsLastSibling();
                        HighlightTurePlayer(player);//显示当前玩家的操作提示
                        break;
                    }
                }
                timeNow = 10;
                timeAll = 10;
                index_turn = turnpb_book.seatnum;
                //显示操作剩余时间
                GameObject showtp_book = players[index_turn];
                GameObject showtimegj_book = showtp_book.transform.GetChild(0).gameObject;
                img_turn = showtimegj_book.GetComponent<Image>();
                // As in PRO_PICKCARD, the first seat is recorded only while firstSeat is still -1.
                if (firstSeat == -1)
                {
                    firstSeat = index_turn;
                }
                if (turnpb_book.userid == NetManager.Instance().userData.userid)
                {
                    if (GameRuleSetting.instance().mode == GameMode.Online || GameRuleSetting.instance().mode == GameMode.History)
                    {
                        state = GameState.PlayerTurn;
                    }
                    me.GetComponent<Player>().actionBean.hasPost = false;
                    ShowToast("请选择你要预约的成就卡");
                    // isOrderNoble is set before the choice opens, marking this noble choice as a
                    // reservation.
                    isOrderNoble = true;
                    // The choice is built from every shown noble slot that is non-null and has a
                    // negative owner userid.
                    List<GameObject> matchNobles = new List<GameObject>();
                    foreach (GameObject noble in showNobles)
                    {
                        if (noble != null && noble.GetComponent<Noble>().bean.userid < 0)
                        {
                            matchNobles.Add(noble);
                        }
                    }
                    ChooseNoble(matchNobles);
                    
                    audioPlayer.playSound(audioPlayer.sounds[1]);//轮到你操作的声音
                }
                else
                {
                    state = GameState.Wait;
                    ShowToast("等待" + (index_turn + 1) + "号玩家选择一张成就卡");
                }
                InvokeCompleteMessage(1);
                break;
            case ReceiveMessageType.MessageType_PRO_PICKCARD_FREE://收到服务器免费购买宝石卡的操作
            if (!isReady)
                {
                    InvokeCompleteMessage(0);
                    return;
                }
                // The body is a ChooseResult whose level arrives as a string.
                ChooseResult freePickCardResult = JsonMapper.ToObject<ChooseResult>(rmb.body);
                int freePickUserid = freePickCardResult.userid;
                GameObject theFreePicPlayer = null;
                foreach (var player in players)
                {
                    Player ps = player.GetComponent<Player>();
                    if (ps.bean.userid == freePickUserid)
                    {
                        theFreePicPlayer = player;
                        HighlightTurePlayer(player);//显示当前玩家的操作提示
                        break;
                    }
                }
                if (theFreePicPlayer == me)
                {
                    // Only in Online mode does the local player get the free pick; other modes
                    // show nothing for the local player.
                    if (GameRuleSetting.instance().mode == GameMode.Online)
                    {
                        me.GetComponent<Player>().actionBean.hasPost = false;
                        if (GameRuleSetting.instance().mode == GameMode.Online || GameRuleSetting.instance().mode == GameMode.History)
                        {
                            state = GameState.PlayerTurn;
                        }
                        isFreePickCard = true;
                        ShowToast("请选择一张宝石卡");
                        // level is parsed with int.Parse. Levels 1 and 2 highlight that row and
                        // set canClickCardLevel; any other level sets neither, leaving
                        // isFreePickCard true with no row highlighted.
                        switch (int.Parse(freePickCardResult.level))
                        {
                            case 1:
                                HandleLevelOneCardsHighlight(true);
                                canClickCardLevel = 1;
                                break;
                            case 2:
                                HandleLevelTwoCardsHighlight(true);
                                canClickCardLevel = 2;
                                break;
                            default:
                                break;
                        }



                    }
                }
                else
                {
                    ShowToast("等待" + (index_turn + 1) + "号玩家选择宝石卡");
                }
                InvokeCompleteMessage(1);
                timeNow = 10;
                timeAll = 10;
                break;
            case ReceiveMessageType.MessageType_RECOVERGAME://收到服务端要求恢复游戏的请求
            if (!isReady)
                {
                    InvokeCompleteMessage(0);
                    return;
                }
                // For the local user, the game is recovered through NetManager and the method
                // returns without acknowledging. Recover messages for other users are simply
                // acknowledged.
                PlayerBean recoverp = JsonMapper.ToObject<PlayerBean>(rmb.body);
                if (recoverp.userid == NetManager.Instance().userData.userid)
                {
                    NetManager.Instance().RecoverGame();
                    return;
                }
                InvokeCompleteMessage(0);
                break;
            default:
                //非预料之内的消息，不予处理
                InvokeCompleteMessage(0);
                break;
            }
        }

    }
}
