/*
 * Handles the local player's input and the board animations in this part of the game control. Card
 * clicks are routed by their cardFrom code into order, build, search or board dialogs. Ball clicks
 * let the player return balls until they are back at their limit, and separate buttons submit or
 * cancel that return or finish the turn. Each accepted choice follows the same order: change the
 * local counters with ChangeEnableActionNum, send a code 301 message whose body is a JSON
 * Gizmos_PlayerActionBean, then show the result locally. The shared fields meSeat,
 * playerActionState, isBooming, isNeedPullBall and pullBalls decide which clicks are accepted.
 */
using DG.Tweening;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class Gizmos_GameControl : AlvaraBaseGameControl
{
    #region card
    /// <summary>
    /// Routes a clicked card by its cardFrom code. Codes 1–3 are face-up cards in the
    /// cards1_show..cards3_show slots, as AddACard and RecoverShowCards tag them. Codes 5–7 are the
    /// piles cards1..cards3, which can be searched. Code 4 opens the local player's own board of
    /// wanted cards. A click that passes the guards and has enough counters opens a dialog, and
    /// each dialog callback reports its choice to the server.
    /// </summary>
    private void ClickTheCard(Gizmos_CardControl cardControl)
    {

        // While isBooming is set or the local player is not in action state 1, only code 4 gets
        // through, so the player can still look at their own board outside their turn.
        if(isBooming || playerActionState != 1 )
        {
            if(cardControl.cardFrom != 4)
            {
                return;
            }
        }

        // In the tutorial a click is accepted only at the step that expects it. Guide 0 at step 1
        // needs a card from code 6, and guide 1 at step 1 needs slot 0 of code 3. Any other click
        // returns here. An accepted click advances the guide with ShowGuideStep and then runs the
        // normal handling below.
        if (mode == RunMode.Tutorial)
        {
            if (guideIndex == 0)
            {
                if (guideStep == 1)
                {
                    if (cardControl.cardFrom == 6)
                    {
                        ShowGuideStep();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            else if (guideIndex == 1)
            {
                if (guideStep == 1)
                {
                    if (cardControl.cardFrom == 3 && cardControl.showCardIndex == 0)
                    {
                        ShowGuideStep();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }

        Gizmos_PlayerBean playerBean = playerControls[meSeat].playerBean;
        switch (cardControl.cardFrom)
        {
            case 1:
            case 2:
            case 3:
                {
                    // The card dialog opens only if the player can still build or order. The
                    // free-build counter counts only for code 1. For example, with
                    // enableBuildCardNum 0, enableOrderNum 0 and enableFreeBuildCard1Num 1, the
                    // dialog opens for a code 1 card but not for codes 2 or 3.
                    if (playerBean.enableBuildCardNum > 0 || playerBean.enableOrderNum > 0 ||
                        (playerBean.enableFreeBuildCard1Num > 0 && cardControl.cardFrom == 1))
                    {
                        audioPlayer.playSound(sound_chooseCard);
                        chooseCardControl.gameObject.SetActive(true);
                        // The first callback orders the card and the second builds it.
                        chooseCardControl.ShowCard(this, cardControl.cardBean,
                            () =>
                            {
                                // Ordering passes counter code 3 and sends actionType 3 with the
                                // slot index. PlayerOrderCard then moves the card locally.
                                ChangeEnableActionNum(playerBean, 3, null);
                                SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
                                {
                                    code = 301,
                                    body = JsonMapper.ToJson(new Gizmos_PlayerActionBean
                                    {
                                        playerId = NetManager.Instance().userData.userid,
                                        playerSeat = meSeat,
                                        actionType = 3,
                                        cardFrom = cardControl.cardFrom,
                                        cardIndex = cardControl.showCardIndex
                                    })
                                }));
                                PlayerOrderCard(meSeat, cardControl.cardFrom, cardControl.showCardIndex);
                            },
                            () =>
                            {
                                // When JudgePlayerDerectBuildCard returns true, the pay view is
                                // skipped and only the counter is changed with code 2. Otherwise
                                // the player picks balls to pay, and the pay callback finishes the
                                // build.
                                if (JudgePlayerDerectBuildCard(cardControl.cardBean, playerBean, cardControl.cardFrom, cardControl.showCardIndex, false))
                                {
                                    ChangeEnableActionNum(playerBean, 2, cardControl.cardBean);
                                    return;
                                }
                                payBallsControl.gameObject.SetActive(true);
                                payBallsControl.ShowPayView(this, cardControl.cardBean, false,
                                        (Gizmos_PayBallActionBean obj) =>
                                        {
                                            // The same actionBean is sent to the server and passed
                                            // to ShowPlayerBuidACard. That way the message and the
                                            // local display use the same cardFrom, cardIndex and
                                            // payBalls.
                                            ChangeEnableActionNum(playerBean, 2, cardControl.cardBean);
                                            Gizmos_PlayerActionBean actionBean = new Gizmos_PlayerActionBean
                                            {
                                                playerId = NetManager.Instance().userData.userid,
                                                playerSeat = meSeat,
                                                actionType = 2,
                                                cardFrom = cardControl.cardFrom,
                                                cardIndex = cardControl.showCardIndex,
                                                payBalls = obj
                                            };
                                            SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
                                            {
                                                code = 301,
                                                body = JsonMapper.ToJson(actionBean)
                                            }));
                                            ShowPlayerBuidACard(actionBean, playerBean);
                                        }, null);
                            });
                    }
                    break;
                }
            case 5:
            case 6:
            case 7:
                {
                    // A search needs enableSearchNum above zero. It is refused with a toast while
                    // isNeedPullBall is set, which RefreshPlayerData sets when BallNum is above
                    // ballMaxNum.
                    if (playerBean.enableSearchNum > 0)
                    {
                        if (isNeedPullBall)
                        {
                            ShowToast("请先退球");
                            return;
                        }
                        // Stores the searched pile code in a class field before the dialog opens.
                        nowSearchCardFrom = cardControl.cardFrom;
                        audioPlayer.playSound(sound_searchCards);
                        // The search is reported with counter code 5 and actionType 5 before any
                        // card is chosen. Both ways of leaving without ordering or building,
                        // closing the dialog or cancelling payment, call PutBackSearchingCards and
                        // then send actionType 8 with counter code 8.
                        ChangeEnableActionNum(playerBean, 5, null);
                        SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
                        {
                            code = 301,
                            body = JsonMapper.ToJson(new Gizmos_PlayerActionBean
                            {
                                playerId = NetManager.Instance().userData.userid,
                                playerSeat = meSeat,
                                actionType = 5,
                                cardFrom = cardControl.cardFrom
                            })
                        }));
                        searchCardsControl.gameObject.SetActive(true);
                        List<GameObject> searchedCards = new List<GameObject>();
                        List<GameObject> cards = null;
                        switch (cardControl.cardFrom)
                        {
                            case 5:
                                cards = cards1;
                                break;
                            case 6:
                                cards = cards2;
                                break;
                            case 7:
                                cards = cards3;
                                break;
                        }
                        // Takes up to searchMaxNum cards from the end of the pile list, which is
                        // the top of the pile, topmost first. Example: with 2 cards and
                        // searchMaxNum 3, i=0 takes index 1, i=1 takes index 0, and i=2 gives -1,
                        // which is skipped, so 2 cards are shown.
                        for (int i = 0; i < playerControls[meSeat].playerBean.searchMaxNum; i++)
                        {
                            if (cards.Count - 1 - i >= 0)
                            {
                                searchedCards.Add(cards[cards.Count - 1 - i]);
                            }
                        }
                        // The callbacks are order (with the index within the searched cards),
                        // build (with that index), and close.
                        searchCardsControl.ShowCard(this, searchedCards,
                            (int chooseIndex) =>
                            {
                                // Ordering from a search passes counter code 6 but sends
                                // actionType 3, with the pile code and the chosen index.
                                ChangeEnableActionNum(playerBean, 6, null);
                                SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
                                {
                                    code = 301,
                                    body = JsonMapper.ToJson(new Gizmos_PlayerActionBean
                                    {
                                        playerId = NetManager.Instance().userData.userid,
                                        playerSeat = meSeat,
                                        actionType = 3,
                                        cardFrom = cardControl.cardFrom,
                                        cardIndex = chooseIndex
                                    })
                                }));
                                PlayerOrderCard(meSeat, cardControl.cardFrom, chooseIndex);
                            },
                            (int chooseIndex) =>
                            {
                                // GetTheCardBean turns the pile code and search index into the
                                // card bean. A build from a search uses counter code 7, where a
                                // build from a slot uses code 2.
                                Gizmos_CardBean newCard = GetTheCardBean(playerBean, cardControl.cardFrom, chooseIndex);
                                if (JudgePlayerDerectBuildCard(newCard, playerBean, cardControl.cardFrom, chooseIndex, true))
                                {
                                    ChangeEnableActionNum(playerBean, 7, newCard);
                                    return;
                                }
                                payBallsControl.gameObject.SetActive(true);
                                // The search path passes true where the other build paths pass
                                // false. It also supplies a cancel callback, which the other paths
                                // leave null.
                                payBallsControl.ShowPayView(this, GetTheCardBean(playerBean, cardControl.cardFrom, chooseIndex), true,
                                        (Gizmos_PayBallActionBean obj) =>
                                        {
                                            ChangeEnableActionNum(playerBean, 7, GetTheCardBean(playerBean, cardControl.cardFrom, chooseIndex));
                                            Gizmos_PlayerActionBean actionBean = new Gizmos_PlayerActionBean
                                            {
                                                playerId = NetManager.Instance().userData.userid,
                                                playerSeat = meSeat,
                                                actionType = 2,
                                                cardFrom = cardControl.cardFrom,
                                                cardIndex = chooseIndex,
                                                payBalls = obj
                                            };
                                            SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
                                            {
                                                code = 301,
                                                body = JsonMapper.ToJson(actionBean)
                                            }));
                                            ShowPlayerBuidACard(actionBean, playerBean);
                                        }, () =>
                                        {
                                            // Cancelling payment puts the searched cards back, the
                                            // same as closing the search dialog.
                                            PutBackSearchingCards(playerBean, true);
                                            SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
                                            {
                                                code = 301,
                                                body = JsonMapper.ToJson(new Gizmos_PlayerActionBean
                                                {
                                                    playerId = NetManager.Instance().userData.userid,
                                                    playerSeat = meSeat,
                                                    actionType = 8
                                                })
                                            }));
                                            ChangeEnableActionNum(playerBean, 8, null);
                                        });
                            },
                            () =>
                            {
                                PutBackSearchingCards(playerBean, true);
                                SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
                                {
                                    code = 301,
                                    body = JsonMapper.ToJson(new Gizmos_PlayerActionBean
                                    {
                                        playerId = NetManager.Instance().userData.userid,
                                        playerSeat = meSeat,
                                        actionType = 8
                                    })
                                }));
                                ChangeEnableActionNum(playerBean, 8, null);
                            });
                    }
                }
                break;
            case 4:
                {
                    audioPlayer.playSound(sound_chooseCard);
                    // Code 4 only opens the board; building from it happens in
                    // ShowPlayerCardBoard's callback.
                    ShowPlayerCardBoard(meSeat);
                }
                break;
        }
    }
    /// <summary>
    /// Shows the board of the given seat. Its callback receives an index into that seat's wantCards
    /// and runs the same direct-build or pay flow with cardFrom fixed at 4. The bean is read from
    /// seatNum, but the message always names meSeat; the only caller here passes meSeat.
    /// </summary>
    private void ShowPlayerCardBoard(int seatNum)
    {
        showCardsBoardControl.gameObject.SetActive(true);
        showCardsBoardControl.ShowCard(this, seatNum,
            (int index) =>
            {
                Gizmos_PlayerBean playerBean = playerControls[seatNum].playerBean;
                Gizmos_CardBean cardBean = playerBean.wantCards[index];
                if (JudgePlayerDerectBuildCard(cardBean, playerBean, 4, index, false))
                {
                    ChangeEnableActionNum(playerBean, 2, cardBean);
                    return;
                }
                payBallsControl.gameObject.SetActive(true);
                payBallsControl.ShowPayView(this, playerControls[seatNum].playerBean.wantCards[index], false,
                        (Gizmos_PayBallActionBean obj) =>
                        {
                            // The bean and card are looked up again from playerControls when
                            // payment is confirmed, rather than taken from the variables captured
                            // when the board was clicked.
                            ChangeEnableActionNum(playerControls[seatNum].playerBean, 2, playerControls[seatNum].playerBean.wantCards[index]);
                            Gizmos_PlayerActionBean actionBean = new Gizmos_PlayerActionBean
                            {
                                playerId = NetManager.Instance().userData.userid,
                                playerSeat = meSeat,
                                actionType = 2,
                                cardFrom = 4,
                                cardIndex = index,
                                payBalls = obj
                            };
                            SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
                            {
                                code = 301,
                                body = JsonMapper.ToJson(actionBean)
                            }));
                            ShowPlayerBuidACard(actionBean, playerControls[seatNum].playerBean);
                        }, null);
            });
    }
    #endregion

    #region ball
    /// <summary>
    /// Ball codes are 1 black, 2 blue, 3 yellow and 4 red. The colour sound plays for any click
    /// while isNeedPullBall is set, even if no ball is removed.
    /// </summary>
    public void Btn_PullBall_Click(int ball)
    {
        if(isBooming || playerActionState != 1)
        {
            return;
        }

        Gizmos_PlayerControl pc = playerControls[meSeat];
        if (playerActionState == 1 && isNeedPullBall)
        {
            switch (ball)
            {
                case 1:
                    audioPlayer.playSound(sound_blackBall);
                    break;
                case 2:
                    audioPlayer.playSound(sound_blueBall);
                    break;
                case 3:
                    audioPlayer.playSound(sound_yellowBall);
                    break;
                case 4:
                    audioPlayer.playSound(sound_redBall);
                    break;
            }
            // A ball is removed only while the player is over the limit: one per click, and only
            // if they hold that colour. Each removed code is stored in pullBalls so it can be sent
            // or put back. Example: holding 12 with ballMaxNum 10 takes two successful clicks, and
            // after the second the submit and cancel buttons appear.
            if (pc.playerBean.BallNum > pc.playerBean.ballMaxNum)
            {
                switch (ball)
                {
                    case 1:
                        if (pc.playerBean.black > 0)
                        {
                            pc.playerBean.black--;
                            pullBalls.Add(1);
                        }
                        break;
                    case 2:
                        if (pc.playerBean.blue > 0)
                        {
                            pc.playerBean.blue--;
                            pullBalls.Add(2);
                        }
                        break;
                    case 3:
                        if (pc.playerBean.yellow > 0)
                        {
                            pc.playerBean.yellow--;
                            pullBalls.Add(3);
                        }
                        break;
                    case 4:
                        if (pc.playerBean.red > 0)
                        {
                            pc.playerBean.red--;
                            pullBalls.Add(4);
                        }
                        break;
                }
                // RefreshPlayerData recomputes isNeedPullBall from the new counts.
                // RefreshPullBallFlags then hides the colour markers once the player is no longer
                // over the limit.
                RefreshPlayerData(meSeat);
                RefreshPullBallFlags();
                if (pc.playerBean.BallNum == pc.playerBean.ballMaxNum)
                {
                    Btn_SubmitPullBalls.SetActive(true);
                    Btn_CancelPullBalls.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Sends actionType 6 with the chosen balls and animates them leaving. The JSON is built before
    /// pullBalls.Clear, so the message carries the list's contents. The animations are staggered by
    /// 0.1 s each, so the third ball starts at 0.2 s.
    /// </summary>
    public void Btn_SubmitPullBalls_Click()
    {
        audioPlayer.playSound(sound_btn);

        Btn_SubmitPullBalls.SetActive(false);
        Btn_CancelPullBalls.SetActive(false);
        SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
        {
            code = 301,
            body = JsonMapper.ToJson(new Gizmos_PlayerActionBean
            {
                playerId = NetManager.Instance().userData.userid,
                playerSeat = meSeat,
                actionType = 6,
                pullBalls = pullBalls
            })
        }));
        for (int i = 0; i < pullBalls.Count; i++)
        {
            int ball = pullBalls[i];
            PlayerPayABall(meSeat, ball, 0.1f*i, true,true);
        }
        pullBalls.Clear();
        // isNeedPullBall is cleared directly here. If the player has no counters left for choosing
        // balls, ordering, searching, building or free building, the turn wraps up: markers are
        // hidden, the finish button is hidden and game over is checked. Otherwise the finish
        // button is shown.
        isNeedPullBall = false;
        Gizmos_PlayerBean playerBean = playerControls[meSeat].playerBean;
        if (playerActionState == 1)
        {
            if (playerBean.enableChooseBallNum == 0 && playerBean.enableOrderNum == 0 &&
                playerBean.enableSearchNum == 0 && playerBean.enableBuildCardNum == 0 && playerBean.enableFreeBuildCard1Num == 0)
            {
                RefreshPlayerActionNum(true);
                Btn_FinishAction.SetActive(false);
                // JudgeGameOver may set hasGameOver. If it becomes true now,
                // CoverForPlayerFinished covers the seat. If the game was already over, the cover
                // flag is shown directly.
                if (!hasGameOver)
                {
                    JudgeGameOver(playerBean);
                    if (hasGameOver)
                    {
                        CoverForPlayerFinished(playerBean.seatNum);
                    }
                }
                else
                {
                    playerControls[meSeat].flag_cover.SetActive(true);
                }
            }
            else
            {
                Btn_FinishAction.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Returns every recorded ball to the bean with AddBall and empties the list. RefreshPlayerData
    /// then recomputes isNeedPullBall from the restored counts, so the player has to choose again.
    /// </summary>
    public void Btn_CancelPullBalls_Click()
    {
        audioPlayer.playSound(sound_btn);

        foreach (var ball in pullBalls)
        {
            playerControls[meSeat].playerBean.AddBall(ball);
        }
        pullBalls.Clear();
        RefreshPlayerData(meSeat);
        RefreshPullBallFlags();
        Btn_SubmitPullBalls.SetActive(false);
        Btn_CancelPullBalls.SetActive(false);
    }

    /// <summary>
    /// Marker indices 0–3 match ball codes 1–4. A marker shows only while the player is over the
    /// limit and still holds that colour; otherwise all four are hidden.
    /// </summary>
    private void RefreshPullBallFlags()
    {
        Gizmos_PlayerControl pc = playerControls[meSeat];
        if (pc.playerBean.BallNum > pc.playerBean.ballMaxNum)
        {
            pullStoneFlag[0].SetActive(pc.playerBean.black > 0);
            pullStoneFlag[1].SetActive(pc.playerBean.blue > 0);
            pullStoneFlag[2].SetActive(pc.playerBean.yellow > 0);
            pullStoneFlag[3].SetActive(pc.playerBean.red > 0);
        }
        else
        {
            pullStoneFlag[0].SetActive(false);
            pullStoneFlag[1].SetActive(false);
            pullStoneFlag[2].SetActive(false);
            pullStoneFlag[3].SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// In the tutorial only the sound plays. Otherwise the counters are hidden and
    /// playerActionState is set to 0, so the guards in ClickTheCard and Btn_PullBall_Click refuse
    /// further clicks. Then actionType 7 is sent, ResetNowPlayerAction runs and game over is
    /// checked as after submitting balls.
    /// </summary>
    public void Btn_FinishAction_Click()
    {
        audioPlayer.playSound(sound_finishBtn);

        if (mode == RunMode.Tutorial)
        {
            return;
        }
        RefreshPlayerActionNum(true);
        playerActionState = 0;
        Btn_FinishAction.SetActive(false);
        SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean
        {
            code = 301,
            body = JsonMapper.ToJson(new Gizmos_PlayerActionBean
            {
                playerId = NetManager.Instance().userData.userid,
                playerSeat = meSeat,
                actionType = 7
            })
        }));
        ResetNowPlayerAction();

        if (!hasGameOver)
        {
            JudgeGameOver(playerControls[meSeat].playerBean);
            if (hasGameOver)
            {
                CoverForPlayerFinished(meSeat);
            }
        }
        else
        {
            playerControls[meSeat].flag_cover.SetActive(true);
        }
    }

    #region action
    /// <summary>
    /// Draws the top card (last element) of pile 1, 2 or 3 into face-up slot cardIndex. The card
    /// leaves the list at once, but the replacement only appears after a 0.5 s flip. Until then the
    /// slot array keeps its old entry. An empty pile, or a code outside 1–3, does nothing.
    /// </summary>
    private void AddACard(int cardFrom, int cardIndex)
    {
        switch (cardFrom)
        {
            case 1:
                {
                    if(cards1.Count>0)
                    {
                        GameObject deskCard = cards1[cards1.Count - 1];
                        cards1.Remove(deskCard);
                        // Unity's Destroy takes effect at the end of the frame, so the next lines
                        // can still read the destroyed card's component and position. The new card
                        // starts edge-on, at 90° for pile 1 and 60° for piles 2 and 3. It then
                        // turns flat over 0.5 s while moving to its slot over 1 s.
                        deskCard.transform.DOLocalRotate(new Vector3(0, 90f, 0), 0.5f).onComplete=()=> {
                            Destroy(deskCard);
                            Gizmos_CardControl gcstr = deskCard.GetComponent<Gizmos_CardControl>();
                            GameObject card = CreateACard(gcstr.cardBean);
                            card.transform.SetParent(layer_activeShow, false);
                            card.transform.position = deskCard.transform.position;
                            card.transform.eulerAngles = new Vector3(0, 90f, 0);
                            Gizmos_CardControl gc = card.GetComponent<Gizmos_CardControl>();
                            gc.cardFrom = 1;
                            gc.showCardIndex = cardIndex;
                            cards1_show[cardIndex] = card;
                            DOTween.Sequence().Append(card.transform.DORotate(Vector3.zero, 0.5f))
                                .Join(card.transform.DOMove(transform_card1_show[cardIndex].position, 1f, false));
                        };
                        // The card that is now on top is raised by 6 local units on y. This runs
                        // at once, not when the flip ends.
                        if(cards1.Count>0)
                        {
                            GameObject upCard = cards1[cards1.Count - 1];
                            Vector3 v = upCard.transform.localPosition;
                            v.y += 6f;
                            upCard.transform.localPosition = v;
                        }
                    }
                }
                break;
            case 2:
                {
                    if (cards2.Count > 0)
                    {
                        GameObject deskCard = cards2[cards2.Count - 1];
                        cards2.Remove(deskCard);
                        deskCard.transform.DOLocalRotate(new Vector3(0, 90f, 0), 0.5f).onComplete = () => {
                            Destroy(deskCard);
                            Gizmos_CardControl gcstr = deskCard.GetComponent<Gizmos_CardControl>();
                            GameObject card = CreateACard(gcstr.cardBean);
                            card.transform.SetParent(layer_activeShow, false);
                            card.transform.position = deskCard.transform.position;
                            card.transform.eulerAngles = new Vector3(0, 60f, 0);
                            Gizmos_CardControl gc = card.GetComponent<Gizmos_CardControl>();
                            gc.cardFrom = 2;
                            gc.showCardIndex = cardIndex;
                            cards2_show[cardIndex] = card;
                            DOTween.Sequence().Append(card.transform.DORotate(Vector3.zero, 0.5f))
                                .Join(card.transform.DOMove(transform_card2_show[cardIndex].position, 1f, false));
                        };
                        if (cards2.Count > 0)
                        {
                            GameObject upCard = cards2[cards2.Count - 1];
                            Vector3 v = upCard.transform.localPosition;
                            v.y += 6f;
                            upCard.transform.localPosition = v;
                        }
                    }
                }
                break;
            case 3:
                {
                    if (cards3.Count > 0)
                    {
                        GameObject deskCard = cards3[cards3.Count - 1];
                        cards3.Remove(deskCard);
                        deskCard.transform.DOLocalRotate(new Vector3(0, 90f, 0), 0.5f).onComplete = () => {
                            Destroy(deskCard);
                            Gizmos_CardControl gcstr = deskCard.GetComponent<Gizmos_CardControl>();
                            GameObject card = CreateACard(gcstr.cardBean);
                            card.transform.SetParent(layer_activeShow, false);
                            card.transform.position = deskCard.transform.position;
                            card.transform.eulerAngles = new Vector3(0, 60f, 0);
                            Gizmos_CardControl gc = card.GetComponent<Gizmos_CardControl>();
                            gc.cardFrom = 3;
                            gc.showCardIndex = cardIndex;
                            cards3_show[cardIndex] = card;
                            DOTween.Sequence().Append(card.transform.DORotate(Vector3.zero, 0.5f))
                                .Join(card.transform.DOMove(transform_card3_show[cardIndex].position, 1f, false));
                        };
                        if (cards3.Count > 0)
                        {
                            GameObject upCard = cards3[cards3.Count - 1];
                            Vector3 v = upCard.transform.localPosition;
                            v.y += 6f;
                            upCard.transform.localPosition = v;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Moves every shown ball from ballIndex onward to the anchor with its own list index over 0.8
    /// s. It then takes the last value from boxBallsData and adds a ball at the next anchor,
    /// growing from zero to full size over 1 s. Example: with 5 balls and ballIndex 2, balls 2–4
    /// tween to anchors 2–4 and the new ball sits at anchor 5. This needs boxBallsData to be
    /// non-empty and an anchor at index showBalls.Count.
    /// </summary>
    private void AddABall(int ballIndex)
    {
        GameObject mBall = null;
        Vector3 mvec = Vector3.zero;
        for (int i=ballIndex; i < showBalls.Count;i++)
        {
            mBall = showBalls[i];
            mvec = transform_balls[i].position;
            mBall.transform.DOMove(mvec, 0.8f);
        }
        int ball = boxBallsData[boxBallsData.Count - 1];
        boxBallsData.RemoveAt(boxBallsData.Count - 1);
        mBall = CreateABall(ball, true);
        mBall.transform.SetParent(layer_activeShow, false);
        mBall.transform.position = transform_balls[showBalls.Count].position;
        mBall.transform.localScale = Vector3.zero;
        mBall.transform.DOScale(1f, 1f);
        showBalls.Add(mBall);
    }

    /// <summary>
    /// Rebuilds a face-up row from beans without animation. The list index is the slot index, for
    /// both placement and showCardIndex. A cardFrom outside 1–3 builds nothing.
    /// </summary>
    private void RecoverShowCards(int cardFrom, List<Gizmos_CardBean> cardBeans)
    {
        for (int i = 0; i < cardBeans.Count; i++)
        {
            Gizmos_CardBean cardBean = cardBeans[i];
            if(cardBean == null)
            {
                // A null entry is an empty slot; the slots after it are still rebuilt.
                continue;
            }
            switch (cardFrom)
            {
                case 1:
                    {
                        GameObject card = CreateACard(cardBean);
                        card.transform.SetParent(layer_activeShow, false);
                        card.transform.position = transform_card1_show[i].transform.position;
                        Gizmos_CardControl gc = card.GetComponent<Gizmos_CardControl>();
                        gc.cardFrom = cardFrom;
                        gc.showCardIndex = i;
                        cards1_show[i] = card;
                    }
                    break;
                case 2:
                    {
                        GameObject card = CreateACard(cardBean);
                        card.transform.SetParent(layer_activeShow, false);
                        card.transform.position = transform_card2_show[i].transform.position;
                        Gizmos_CardControl gc = card.GetComponent<Gizmos_CardControl>();
                        gc.cardFrom = cardFrom;
                        gc.showCardIndex = i;
                        cards2_show[i] = card;
                    }
                    break;
                case 3:
                    {
                        GameObject card = CreateACard(cardBean);
                        card.transform.SetParent(layer_activeShow, false);
                        card.transform.position = transform_card3_show[i].transform.position;
                        Gizmos_CardControl gc = card.GetComponent<Gizmos_CardControl>();
                        gc.cardFrom = cardFrom;
                        gc.showCardIndex = i;
                        cards3_show[i] = card;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Appends each ball in order at the next free anchor, with no tween.
    /// </summary>
    private void RecoverShowBalls(List<int> balls)
    {
        foreach (var ball in balls)
        {
            GameObject showBall = CreateABall(ball, true);
            Gizmos_BallControl bc = showBall.GetComponent<Gizmos_BallControl>();
            showBall.transform.SetParent(layer_activeShow, false);
            showBall.transform.position = transform_balls[showBalls.Count].position;
            showBalls.Add(showBall);
        }
    }

    /// <summary>
    /// Entry i goes to seat i, so the list must not be longer than playerControls. BuildACard
    /// updates the bean at once. Meanwhile a copy flies from the ball box to the seat's card
    /// counter, shrinking to half size over 0.8 s. It is destroyed before the seat's skill box and
    /// data are refreshed. IndexOf(pc) recovers the seat inside the callback.
    /// </summary>
    private void SendStartCards(List<Gizmos_CardBean> starts)
    {
        for (int i = 0; i < starts.Count; i++)
        {
            Gizmos_CardBean cardBean = starts[i];
            GameObject card = CreateACard(cardBean);
            card.transform.SetParent(layer_activeShow, false);
            card.transform.position = transform_ballBox.position;
            var pc = playerControls[i];
            pc.playerBean.BuildACard(cardBean);
            DOTween.Sequence().Append(card.transform.DOMove(pc.image_card_num1.transform.position, 0.8f))
                .Join(card.transform.DOScale(0.5f, 0.8f))
                .onComplete = ()=> {
                    Destroy(card);
                    RefreshPlayerSkillBox(playerControls.IndexOf(pc));
                    RefreshPlayerData(playerControls.IndexOf(pc));
                };
        }
    }
    #endregion

    #region  UI
    /// <summary>
    /// Refreshes the seat's own panel. For the local seat it also sets the HUD digit sprites. A
    /// value above 9 is split into tens and units, so 14 shows sprites 1 and 4. The wanted-card
    /// count and orderMaxNum index numSprites directly.
    /// </summary>
    private void RefreshPlayerData(int seatNum)
    {
        Gizmos_PlayerControl playerControl = playerControls[seatNum];
        Gizmos_PlayerBean playerBean = playerControl.playerBean;
        playerControl.RefreshPlayerGameShowInfo();
        if (seatNum == meSeat)
        {
            image_orderCard_num1.sprite = numSprites[playerBean.wantCards.Count];
            image_orderCard_num2.sprite = numSprites[playerBean.orderMaxNum];

            if (playerBean.black > 9)
            {
                image_blackBall_num2.gameObject.SetActive(true);
                int val1 = playerBean.black / 10;
                int val2 = playerBean.black % 10;
                image_blackBall_num1.sprite = numSprites[val1];
                image_blackBall_num2.sprite = numSprites[val2];
            }
            else
            {
                image_blackBall_num2.gameObject.SetActive(false);
                image_blackBall_num1.sprite = numSprites[playerBean.black];
            }
            if (playerBean.blue > 9)
            {
                image_blueBall_num2.gameObject.SetActive(true);
                int val1 = playerBean.blue / 10;
                int val2 = playerBean.blue % 10;
                image_blueBall_num1.sprite = numSprites[val1];
                image_blueBall_num2.sprite = numSprites[val2];
            }
            else
            {
                image_blueBall_num2.gameObject.SetActive(false);
                image_blueBall_num1.sprite = numSprites[playerBean.blue];
            }
            if (playerBean.yellow > 9)
            {
                image_yellowBall_num2.gameObject.SetActive(true);
                int val1 = playerBean.yellow / 10;
                int val2 = playerBean.yellow % 10;
                image_yellowBall_num1.sprite = numSprites[val1];
                image_yellowBall_num2.sprite = numSprites[val2];
            }
            else
            {
                image_yellowBall_num2.gameObject.SetActive(false);
                image_yellowBall_num1.sprite = numSprites[playerBean.yellow];
            }
            if (playerBean.red > 9)
            {
                image_redBall_num2.gameObject.SetActive(true);
                int val1 = playerBean.red / 10;
                int val2 = playerBean.red % 10;
                image_redBall_num1.sprite = numSprites[val1];
                image_redBall_num2.sprite = numSprites[val2];
            }
            else
            {
                image_redBall_num2.gameObject.SetActive(false);
                image_redBall_num1.sprite = numSprites[playerBean.red];
            }
            // For the total, num1 holds the tens and is hidden below 10, while num2 always holds
            // the units. So 7 shows only num2, and 12 shows num1 1 and num2 2.
            if (playerBean.BallNum > 9)
            {
                image_allBall_num1.gameObject.SetActive(true);
                int val1 = playerBean.BallNum / 10;
                int val2 = playerBean.BallNum % 10;
                image_allBall_num1.sprite = numSprites[val1];
                image_allBall_num2.sprite = numSprites[val2];
            }
            else
            {
                image_allBall_num1.gameObject.SetActive(false);
                image_allBall_num2.sprite = numSprites[playerBean.BallNum];
            }
            // For the limit, num3 holds the tens and num4 the units. Below 10 num4 is hidden and
            // num3 shows the single digit, so 8 appears in num3.
            if (playerBean.ballMaxNum > 9)
            {
                image_allBall_num4.gameObject.SetActive(true);
                int val1 = playerBean.ballMaxNum / 10;
                int val2 = playerBean.ballMaxNum % 10;
                image_allBall_num3.sprite = numSprites[val1];
                image_allBall_num4.sprite = numSprites[val2];
            }
            else
            {
                image_allBall_num4.gameObject.SetActive(false);
                image_allBall_num3.sprite = numSprites[playerBean.ballMaxNum];
            }

            // In this file isNeedPullBall is only recomputed here, and only for the local seat.
            // The search branch and Btn_PullBall_Click read it, and submitting clears it directly.
            isNeedPullBall = playerBean.BallNum > playerBean.ballMaxNum;
        }
    }

    /// <summary>
    /// Reads the counters of turnSeat, not meSeat. With isHide true, every flag shows as off and
    /// every count as 0. The last argument is 1 for buff markers and 2 for action counts.
    /// </summary>
    private void RefreshPlayerActionNum(bool isHide)
    {
        Gizmos_PlayerBean playerData = playerControls[turnSeat].playerBean;

        RefreshFlagShow(buff_forbidSearch, !isHide && playerData.forbidSearch);
        RefreshFlagShow(buff_forbidOrder, !isHide && playerData.forbidOrder);
        RefreshFlagAndTextNum(buff_buildCard2Minus1Ball, image_buildCard2Minus1Ball, isHide ? 0 : playerData.enableBuildCard2Minus1BallNum, 1);
        RefreshFlagAndTextNum(buff_buildOrderCardMinus1Ball, image_buildOrderCardMinus1Ball, isHide ? 0 : playerData.enableBuildOrderCardMinus1BallNum, 1);
        RefreshFlagAndTextNum(buff_buildSearchCardMinus1Ball, image_buildSearchCardMinus1Ball, isHide ? 0 : playerData.enableBuildSearchCardMinus1BallNum, 1);
        RefreshFlagAndTextNum(buff_freeBuildCard1Num, image_freeBuildCard1Num, isHide ? 0 : playerData.enableFreeBuildCard1Num, 1);

        RefreshFlagAndTextNum(flag_chooseNum, image_canChooseNum, isHide ? 0 : playerData.enableChooseBallNum, 2);
        RefreshFlagAndTextNum(flag_orderNum, image_canOrderNum, isHide ? 0 : playerData.enableOrderNum, 2);
        RefreshFlagAndTextNum(flag_searchNum, image_canSearchNum, isHide ? 0 : playerData.enableSearchNum, 2);

        // Highlighting applies only while the local player is in state 1 and the counters are
        // shown. A remaining build counter takes precedence over a free build, and highlighting is
        // applied to meSeat's cards.
        if (playerActionState == 1 && !isHide)
        {
            if (playerData.enableBuildCardNum > 0)
            {
                HighlightBuildCards(meSeat, false);
            }
            else if (playerData.enableFreeBuildCard1Num > 0)
            {
                HighlightBuildCards(meSeat, true);
            }
            else
            {
                CancelHightlightAllCards();
            }
        }
        else
        {
            CancelHightlightAllCards();
        }
    }
    #endregion
}
