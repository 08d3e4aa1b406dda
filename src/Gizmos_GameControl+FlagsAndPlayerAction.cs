/*
 * Turns incoming player actions into state changes and animations: flag and count badges, card
 * highlights, choosing a ball, building or ordering cards, paying and exchanging balls, and
 * end-of-turn and game-over checks. PlayerAction dispatches on actionType, and most branches first
 * call ChangeEnableActionNum to spend the player's remaining action allowances before starting an
 * animation chain. Chains are linked through DOTween callbacks; ChangeBoomStatus(true) sets
 * isBooming while one runs and is cleared before JudgeAfterBoom decides whether the turn has run
 * out. The methods share flag1_hold, flag2_hold, exchangeBalls, isFirstAct, isBooming and
 * hasGameOver. In replay mode several branches, and JudgeAfterBoom, schedule
 * InvokeRunNextReplayMsg after a delay so that the next message waits for the current one.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public partial class Gizmos_GameControl : AlvaraBaseGameControl {
    /// <summary>
    /// Brings a flag and its count digit in line with aimNum. The current count is read back from
    /// which numSprites entry the digit image shows, so a sprite's index in numSprites is the count
    /// it stands for. There are three cases: the flag appears (0 to n), disappears (n to 0), or its
    /// count changes (n to m).
    /// </summary>
    private void RefreshFlagAndTextNum(GameObject aimFlag, Image aimText, int aimNum, int flagType) {
        int nowNum = numSprites.IndexOf(aimText.sprite);
        if (aimNum != nowNum) {
            // From zero to a nonzero count the flag appears; it is placed in the next free slot,
            // so slot order follows the order flags were shown, and the holder needs at least
            // flag1_hold.Count + 1 children. PlaceFlags then closes any gap a removed flag left.
            if (nowNum == 0) {
                if (flagType == 1) {
                    aimFlag.transform.position = transform_flags_1.GetChild(flag1_hold.Count).position;
                    flag1_hold.Add(aimFlag);
                    PlaceFlags(flag1_hold, transform_flags_1);
                }
                else {
                    aimFlag.transform.position = transform_flags_2.GetChild(flag2_hold.Count).position;
                    flag2_hold.Add(aimFlag);
                    PlaceFlags(flag2_hold, transform_flags_2);
                }

                if (lightChain.gameObject.activeInHierarchy) {
                    lightChain.target = aimFlag.transform;
                }

                aimFlag.SetActive(true);
                // The count badge is shown only for counts above 1, so a single flag carries no
                // number.
                if (aimNum > 1) {
                    aimText.transform.parent.gameObject.SetActive(true);
                }

                aimText.sprite = numSprites[aimNum];
                //动画                      
                aimFlag.transform.localScale = Vector3.zero;
                DOTween.Sequence().Append(aimFlag.transform.DOScale(1f, 0.5f));
            }
            else if (aimNum == 0) {
                // On dropping to zero, the digit is swapped at once. The flag is removed from its
                // hold list, but the flags that remain are not moved here.
                aimText.sprite = numSprites[aimNum];

                if (flagType == 1) {
                    flag1_hold.Remove(aimFlag);
                }
                else {
                    flag2_hold.Remove(aimFlag);
                }

                // The flag shrinks over 0.5 s and is deactivated only when the tween completes, so
                // the shrink stays visible.
                DOTween.Sequence().Append(aimFlag.transform.DOScale(0, 0.5f)).onComplete += () => { aimFlag.SetActive(false); };
            }
            else {
                //翻转              
                if (lightChain.gameObject.activeInHierarchy) {
                    lightChain.target = aimFlag.transform;
                }

                // The digit turns edge-on (90° about Y) in 0.1 s, its sprite is swapped at that
                // moment, and it turns back over 0.5 s, giving a flip effect.
                if (aimNum > 1) {
                    aimText.transform.parent.gameObject.SetActive(true);
                    DOTween.Sequence()
                            .Append(aimText.transform.DOLocalRotate(new Vector3(0, 90, 0), 0.1f))
                            .AppendCallback(() => { aimText.sprite = numSprites[aimNum]; })
                            .Append(aimText.transform.DOLocalRotate(Vector3.zero, 0.5f));
                }
                else {
                    // When the count falls to 1, the badge is hidden and the sprite is swapped
                    // without animation.
                    aimText.transform.parent.gameObject.SetActive(false);
                    aimText.sprite = numSprites[aimNum];
                }
            }
        }
    }

    // Lays the shown flags out in order on the row's slots.
    private void PlaceFlags(List<GameObject> hold, Transform row) {
        // Slot i of the row receives hold[i], so the row needs at least hold.Count children.
        for (int i = 0; i < hold.Count; i++) {
            hold[i].transform.position = row.GetChild(i).position;
        }
    }

    /// <summary>
    /// Does the same appear and disappear animation as RefreshFlagAndTextNum, but for a flag with
    /// no count, and always in row 1 and flag1_hold. It acts only when activeSelf differs from
    /// isShow. During the 0.5 s shrink the flag is still active, so a show request in that window
    /// does nothing.
    /// </summary>
    private void RefreshFlagShow(GameObject aimFlag, bool isShow) {
        if (aimFlag.activeSelf != isShow) {
            if (isShow) {
                aimFlag.transform.position = transform_flags_1.GetChild(flag1_hold.Count).position;
                flag1_hold.Add(aimFlag);
                PlaceFlags(flag1_hold, transform_flags_1);

                if (lightChain.gameObject.activeInHierarchy) {
                    lightChain.target = aimFlag.transform;
                }

                aimFlag.SetActive(true);
                //动画                      
                aimFlag.transform.localScale = Vector3.zero;
                DOTween.Sequence().Append(aimFlag.transform.DOScale(1f, 0.5f));
            }
            else {
                flag1_hold.Remove(aimFlag);

                DOTween.Sequence().Append(aimFlag.transform.DOScale(0, 0.5f)).onComplete += () => { aimFlag.SetActive(false); };
            }
        }
    }

    /// <summary>
    /// Turns on the highlight of each shown card that Gizmos_Tool.ComputePlayerCanBuildCard allows
    /// the seat's player to build. With justFree, only level-1 cards are checked: row 1 and level-1
    /// reserved cards. It only switches highlights on, so CancelHightlightAllCards is needed to
    /// clear earlier ones.
    /// </summary>
    private void HighlightBuildCards(int seatNum, bool justFree) {
        Gizmos_PlayerBean playerBean = playerControls[seatNum].playerBean;

        //一级卡
        for (int i = 0; i < cards1_show.Count; i++) {
            GameObject card = cards1_show[i];
            // Null entries in the shown-card lists are skipped.
            if (card != null) {
                Gizmos_CardControl control = card.GetComponent<Gizmos_CardControl>();
                if (Gizmos_Tool.ComputePlayerCanBuildCard(playerBean, control.cardBean)) {
                    control.bg_hightlight.SetActive(true);
                }
            }
        }

        if (!justFree) {
            //二级卡
            for (int i = 0; i < cards2_show.Count; i++) {
                GameObject card = cards2_show[i];
                if (card != null) {
                    Gizmos_CardControl control = card.GetComponent<Gizmos_CardControl>();
                    if (Gizmos_Tool.ComputePlayerCanBuildCard(playerBean, control.cardBean)) {
                        control.bg_hightlight.SetActive(true);
                    }
                }
            }
            //三级卡
            for (int i = 0; i < cards3_show.Count; i++) {
                GameObject card = cards3_show[i];
                if (card != null) {
                    Gizmos_CardControl control = card.GetComponent<Gizmos_CardControl>();
                    if (Gizmos_Tool.ComputePlayerCanBuildCard(playerBean, control.cardBean)) {
                        control.bg_hightlight.SetActive(true);
                    }
                }
            }
        }

        //微光卡
        for (int i = 0; i < playerBean.wantCards.Count; i++) {
            // wantedCards[i] is taken as the view of wantCards[i], so both lists must keep the
            // same order.
            Gizmos_CardBean card = playerBean.wantCards[i];
            if (!justFree) {
                if (Gizmos_Tool.ComputePlayerCanBuildCard(playerBean, card)) {
                    wantedCards[i].GetComponent<Gizmos_CardControl>().bg_hightlight.SetActive(true);
                }
            }
            else if (card.level == 1) {
                if (Gizmos_Tool.ComputePlayerCanBuildCard(playerBean, card)) {
                    wantedCards[i].GetComponent<Gizmos_CardControl>().bg_hightlight.SetActive(true);
                }
            }
        }
    }

    private void CancelHightlightAllCards() {
        // Unlike the row lists, wantedCards entries are used without a null check.
        for (int i = 0; i < wantedCards.Count; i++) {
            wantedCards[i].GetComponent<Gizmos_CardControl>().bg_hightlight.SetActive(false);
        }

        //一级卡
        for (int i = 0; i < cards1_show.Count; i++) {
            GameObject card = cards1_show[i];
            if (card != null) {
                Gizmos_CardControl control = card.GetComponent<Gizmos_CardControl>();
                control.bg_hightlight.SetActive(false);
            }
        }

        //二级卡
        for (int i = 0; i < cards2_show.Count; i++) {
            GameObject card = cards2_show[i];
            if (card != null) {
                Gizmos_CardControl control = card.GetComponent<Gizmos_CardControl>();
                control.bg_hightlight.SetActive(false);
            }
        }
        //三级卡
        for (int i = 0; i < cards3_show.Count; i++) {
            GameObject card = cards3_show[i];
            if (card != null) {
                Gizmos_CardControl control = card.GetComponent<Gizmos_CardControl>();
                control.bg_hightlight.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Applies one action message for the seat in actionBean.playerSeat. Most cases first spend the
    /// matching allowance through ChangeEnableActionNum and then run the visible part.
    /// </summary>
    private void PlayerAction(Gizmos_PlayerActionBean actionBean) {
        Gizmos_PlayerControl playerControl = playerControls[actionBean.playerSeat];
        Gizmos_PlayerBean playerBean = playerControl.playerBean;
        //非回放模式下忽略自己发出的操作(切换球库和机器人代打除外)
        if (mode != RunMode.Replay && actionBean.playerSeat == meSeat && actionBean.actionType != 4) {
            // For a robot-played action on the local seat, CancelSelfAction is called and the
            // message is then applied like any other.
            if (actionBean.isrobot) {
                CancelSelfAction();
            }
            else {
                return;
            }
        }

        switch (actionBean.actionType) {
            //选一个球进卡池
            case 1:
                ChangeEnableActionNum(playerBean, 1, null);
                PlayerChooseBall(actionBean.playerSeat, actionBean.chooseBallIndex);
                break;
            //建造一张卡
            case 2:
                // The card is looked up before building so the allowance step can read its level
                // and payNum.
                Gizmos_CardBean buildCard = GetTheCardBean(playerBean, actionBean.cardFrom, actionBean.cardIndex);
                // A cardFrom above 4 means a card taken from a pile (see GetTheCardBean), which
                // spends allowance type 7 instead of 2.
                ChangeEnableActionNum(playerBean, actionBean.cardFrom > 4 ? 7 : 2, buildCard);
                ShowPlayerBuidACard(actionBean, playerBean);
                break;
            //预定卡牌
            case 3:
                // Ordering from a pile uses type 6, which also removes the build allowance that
                // the search granted.
                ChangeEnableActionNum(playerBean, actionBean.cardFrom > 4 ? 6 : 3, null);
                PlayerOrderCard(actionBean.playerSeat, actionBean.cardFrom, actionBean.cardIndex);
                break;
            //切换球库
            case 4:
                // Switching the ball pool spends no allowance.
                PlayerRechARandomBall(actionBean.playerSeat, actionBean.randomBallIndex);
                break;
            //查找卡牌
            case 5:
                ChangeEnableActionNum(playerBean, 5, null);
                // Remembers which pile this search draws from.
                nowSearchCardFrom = actionBean.cardFrom;

                if (mode == RunMode.Replay) Invoke("InvokeRunNextReplayMsg", 1f);
                break;
            //退球
            case 6:
                //球库加减
                for (int i = 0; i < actionBean.pullBalls.Count; i++) {
                    // Returned balls start 0.1 s apart, so three balls start at 0, 0.1 and 0.2 s.
                    int color = actionBean.pullBalls[i];
                    PlayerPayABall(actionBean.playerSeat, color, 0.1f * i, false, true, null);
                }
                // The turn ends only when no animation runs and every allowance counter, free
                // level-1 builds included, is zero.
                if (!isBooming && playerBean.enableChooseBallNum == 0 && playerBean.enableOrderNum == 0 && playerBean.enableSearchNum == 0 && playerBean.enableBuildCardNum == 0 && playerBean.enableFreeBuildCard1Num == 0) {
                    RefreshPlayerActionNum(true);

                    if (!hasGameOver) {
                        if (JudgeGameOver(playerControl.playerBean)) {
                            CoverForPlayerFinished(playerControl.playerBean.seatNum);
                        }
                    }
                    else {
                        playerControl.flag_cover.SetActive(true);
                    }
                }

                if (mode == RunMode.Replay) Invoke("InvokeRunNextReplayMsg", 2f);
                break;
            //舍弃检索找到的卡牌
            case 7:
                // Discarding the searched cards ends the action unconditionally, with no counter
                // check.
                RefreshPlayerActionNum(true);
                ResetNowPlayerAction();

                if (!hasGameOver) {
                    if (JudgeGameOver(playerControl.playerBean)) {
                        CoverForPlayerFinished(playerControl.playerBean.seatNum);
                    }
                }
                else {
                    playerControl.flag_cover.SetActive(true);
                }

                if (mode == RunMode.Replay) Invoke("InvokeRunNextReplayMsg", 1f);
                break;
            //放弃本次检索
            case 8:
                ChangeEnableActionNum(playerBean, 8, null);
                PutBackSearchingCards(playerBean, true);

                if (mode == RunMode.Replay) Invoke("InvokeRunNextReplayMsg", 1f);
                break;
        }
    }

    private void ShowPlayerBuidACard(Gizmos_PlayerActionBean actionBean, Gizmos_PlayerBean playerBean) {
        // isBooming stays set until PlayerBuildCard's chain ends it.
        ChangeBoomStatus(true);

        // Balls are paid one after another, 0.1 s apart. Only the last ball's callback carries on,
        // to the exchange animation when useCardActions is non-empty and otherwise straight to
        // PlayerBuildCard. With nothing to pay, the card is built at once.
        if (actionBean.payBalls.payBalls.Count > 0) {
            for (int i = 0; i < actionBean.payBalls.payBalls.Count; i++) {
                int color = actionBean.payBalls.payBalls[i];
                if (i == actionBean.payBalls.payBalls.Count - 1) {
                    PlayerPayABall(actionBean.playerSeat, color, 0.1f * i, false, actionBean.payBalls.useCardActions.Count == 0, () => {
                        if (actionBean.payBalls.useCardActions.Count > 0) {
                            ShowExchangeList(actionBean.playerSeat, playerBean, actionBean.payBalls.useCardActions, 0, () => { PlayerBuildCard(actionBean.playerSeat, actionBean.cardFrom, actionBean.cardIndex); });
                        }
                        else {
                            PlayerBuildCard(actionBean.playerSeat, actionBean.cardFrom, actionBean.cardIndex);
                        }
                    });
                }
                else {
                    PlayerPayABall(actionBean.playerSeat, color, 0.1f * i, false, actionBean.payBalls.useCardActions.Count == 0, null);
                }
            }
        }
        else {
            PlayerBuildCard(actionBean.playerSeat, actionBean.cardFrom, actionBean.cardIndex);
        }
    }

    /// <summary>
    /// Plays exchangeBeanList from index onward, one entry at a time. Each entry shows its exchange
    /// card through ShowUseCard and animates in that callback. The tween's completion then recurses
    /// with index + 1, or, after the last entry, collapses and destroys every ball in exchangeBalls
    /// before finishCallback runs. The list must hold at least index + 1 entries.
    /// </summary>
    private void ShowExchangeList(int playerSeat, Gizmos_PlayerBean playerBean, List<Gizmos_PayBallCardActionBean> exchangeBeanList, int index, System.Action finishCallback) {
        Gizmos_PayBallCardActionBean actionBean = exchangeBeanList[index];
        //交换卡
        Gizmos_CardBean useCard = playerBean.exchangeCards[actionBean.cardIndex];
        ShowUseCard(playerSeat, useCard, () => {
            audioPlayer.playSound(sound_exchangeBall);
            //全色转换
            if (useCard.exchangeCardSkillBean.exchangeList[0].toColor == 5) {
                List<Gizmos_BallControl> findBallControls = new List<Gizmos_BallControl>();
                // Collects the first actionBean.num balls of color useBall in list order. For
                // example, with num 2 and colors [1,3,1,1], the balls at indices 0 and 2 are
                // taken.
                for (int i = 0; i < exchangeBalls.Count; i++) {
                    Gizmos_BallControl exchangeBallControl = exchangeBalls[i].GetComponent<Gizmos_BallControl>();
                    int colorOfBall = exchangeBallControl.ball;
                    if (colorOfBall == actionBean.useBall) {
                        findBallControls.Add(exchangeBallControl);
                        if (findBallControls.Count == actionBean.num) break;
                    }
                }

                if (lightChain.gameObject.activeInHierarchy) {
                    // At least one ball must match, because index 0 is read.
                    lightChain.target = findBallControls[0].gameObject.transform;
                }

                //变换球颜色
                Sequence seq = DOTween.Sequence();
                // The first tween is appended and the rest are joined, so all matched balls fade
                // to half alpha together. The sprite is swapped at mid-point, and they fade back.
                for (int i = 0; i < findBallControls.Count; i++) {
                    Gizmos_BallControl exchangeBallControl = findBallControls[i];
                    if (i == 0) {
                        seq.Append(exchangeBallControl.ballImage.DOFade(0.5f, 0.25f));
                    }
                    else {
                        seq.Join(exchangeBallControl.ballImage.DOFade(0.5f, 0.25f));
                    }
                }
                seq.AppendCallback(() => {
                    foreach (Gizmos_BallControl exchangeBallControl in findBallControls) {
                        // ballSprites is indexed by color minus one, so color 1 uses entry 0.
                        exchangeBallControl.ballImage.sprite = ballSprites[actionBean.toBall - 1];
                    }
                });
                for (int i = 0; i < findBallControls.Count; i++) {
                    Gizmos_BallControl exchangeBallControl = findBallControls[i];
                    if (i == 0) {
                        seq.Append(exchangeBallControl.ballImage.DOFade(1f, 0.25f));
                    }
                    else {
                        seq.Join(exchangeBallControl.ballImage.DOFade(1f, 0.25f));
                    }
                }
                // The logical color changes only once the whole fade sequence completes.
                seq.onComplete = () => {
                    foreach (Gizmos_BallControl exchangeBallControl in findBallControls) {
                        exchangeBallControl.ball = actionBean.toBall;
                    }
                };
            }
            else {
                int aimIndex = 0;
                Gizmos_BallControl aimBallControl = null;
                // Stops at the first ball of color useBall. When none matches, the loop leaves
                // aimIndex and aimBallControl at the last ball.
                for (int i = 0; i < exchangeBalls.Count; i++) {
                    aimIndex = i;
                    aimBallControl = exchangeBalls[i].GetComponent<Gizmos_BallControl>();
                    int colorOfBall = aimBallControl.ball;
                    if (colorOfBall == actionBean.useBall) break;
                }

                if (lightChain.gameObject.activeInHierarchy) {
                    lightChain.target = aimBallControl.gameObject.transform;
                }

                //生成一个球
                GameObject newBall = CreateABall(actionBean.useBall);
                newBall.transform.SetParent(layer_activeShow, false);
                newBall.transform.position = aimBallControl.transform.position;
                exchangeBalls.Insert(aimIndex + 1, newBall);

                //调整位置
                Sequence seq = DOTween.Sequence();
                // Balls from the insertion point on glide to the slot matching their new index.
                // For example, with aimIndex 1 the balls at 2 and later move to slots 2 and
                // onward, so transform_exchangeBalls needs exchangeBalls.Count children.
                for (int i = aimIndex + 1; i < exchangeBalls.Count; i++) {
                    seq.Join(exchangeBalls[i].transform.DOMove(transform_exchangeBalls.GetChild(i).position, 0.5f));
                }
            }
        })
                .onComplete += () => {
            if (index == exchangeBeanList.Count - 1) {
                //一轮结束
                Sequence seq = DOTween.Sequence();

                foreach (GameObject exchangeBall in exchangeBalls) {
                    // All balls join one sequence that moves them to slot 0 while shrinking. Each
                    // pass assigns the same completion handler to that shared sequence.
                    seq.Join(exchangeBall.transform.DOMove(transform_exchangeBalls.GetChild(0).position, 0.5f)).Join(exchangeBall.transform.DOScale(0f, 0.5f)).onComplete = () => {
                        // Removes from the front total times, emptying exchangeBalls before the
                        // continuation runs.
                        int total = exchangeBalls.Count;
                        for (int i = 0; i < total; i++) {
                            GameObject ball = exchangeBalls[0];
                            Destroy(ball);
                            exchangeBalls.RemoveAt(0);
                        }

                        if (finishCallback != null) {
                            finishCallback();
                        }
                    };
                }
            }
            else {
                ShowExchangeList(playerSeat, playerBean, exchangeBeanList, index + 1, finishCallback);
            }
        };
    }

    /// <summary>
    /// Spends the allowance for actionType and then refreshes the action display. For types 1, 2, 3
    /// and 5, a missing allowance calls RecoverGame in online and watch modes and returns early,
    /// skipping the first-action reset and the refresh.
    /// </summary>
    private void ChangeEnableActionNum(Gizmos_PlayerBean playerBean, int actionType, Gizmos_CardBean theCard = null) {
        switch (actionType) {
            case 1:
                if (playerBean.enableChooseBallNum > 0) {
                    playerBean.enableChooseBallNum -= 1;
                }
                else {
                    if (mode == RunMode.Online || mode == RunMode.Watch) {
                        NetManager.Instance().RecoverGame();
                    }

                    return;
                }

                break;
            case 2:
                if (playerBean.enableBuildCardNum > 0) {
                    playerBean.enableBuildCardNum -= 1;
                }
                else {
                    // With no build allowance left, a level-1 card can still go ahead when a free
                    // level-1 build remains.
                    if (theCard.level == 1 && playerBean.enableFreeBuildCard1Num > 0) { }
                    else {
                        if (mode == RunMode.Online || mode == RunMode.Watch) {
                            NetManager.Instance().RecoverGame();
                        }

                        return;
                    }
                }

                //消耗一次购买权限
                if (theCard.level == 1 && playerBean.enableFreeBuildCard1Num > 0) {
                    playerBean.enableFreeBuildCard1Num -= 1;
                }
                else {
                    int payBallNum = theCard.payNum;
                    if (payBallNum > 0) {
                        //先使用优先购买函数
                        if (playerBean.wantCards.Contains(theCard)) {
                            while (payBallNum > 0 && playerBean.enableBuildOrderCardMinus1BallNum > 0) {
                                playerBean.enableBuildOrderCardMinus1BallNum -= 1;
                                payBallNum -= 1;
                            }
                        }

                        if (theCard.level == 2) {
                            while (payBallNum > 0 && playerBean.enableBuildCard2Minus1BallNum > 0) {
                                playerBean.enableBuildCard2Minus1BallNum -= 1;
                                payBallNum -= 1;
                            }
                        }
                    }
                }

                break;
            case 3:
                if (playerBean.enableOrderNum > 0) {
                    playerBean.enableOrderNum -= 1;
                }
                else {
                    if (mode == RunMode.Online || mode == RunMode.Watch) {
                        NetManager.Instance().RecoverGame();
                    }

                    return;
                }

                break;
            case 5:
                if (playerBean.enableSearchNum > 0) {
                    playerBean.enableSearchNum -= 1;
                }
                else {
                    if (mode == RunMode.Online || mode == RunMode.Watch) {
                        NetManager.Instance().RecoverGame();
                    }

                    return;
                }

                break;
            case 6:
                // Ordering a searched card takes back both the order and the build allowance the
                // search granted.
                playerBean.addSearchOrder = false;
                playerBean.enableOrderNum -= 1;
                playerBean.enableBuildCardNum -= 1;
                break;
            case 7:
                // Building a searched card spends the build allowance the search granted and takes
                // back its order allowance if one was given. Here the level-2 discount is applied
                // whatever the card's level.
                playerBean.enableBuildCardNum -= 1;
                if (playerBean.addSearchOrder) {
                    playerBean.addSearchOrder = false;
                    playerBean.enableOrderNum -= 1;
                }

                //消耗一次购买权限
                if (theCard.level == 1 && playerBean.enableFreeBuildCard1Num > 0) {
                    playerBean.enableFreeBuildCard1Num -= 1;
                }
                else {
                    int payBallNum = theCard.payNum;
                    if (payBallNum > 0) {
                        //先使用优先购买函数
                        while (payBallNum > 0 && playerBean.enableBuildSearchCardMinus1BallNum > 0) {
                            playerBean.enableBuildSearchCardMinus1BallNum -= 1;
                            payBallNum -= 1;
                        }

                        while (payBallNum > 0 && playerBean.enableBuildCard2Minus1BallNum > 0) {
                            playerBean.enableBuildCard2Minus1BallNum -= 1;
                            payBallNum -= 1;
                        }
                    }
                }

                break;
            case 8:
                // Giving up a search takes back both allowances the search granted.
                if (playerBean.addSearchOrder) {
                    playerBean.addSearchOrder = false;
                    playerBean.enableOrderNum -= 1;
                }

                playerBean.enableBuildCardNum -= 1;
                break;
        }

        // The player's first action of the turn zeroes these four counters.
        // enableFreeBuildCard1Num is left untouched, and a search then gets its grants added
        // below.
        if (isFirstAct) {
            isFirstAct = false;
            //清空可执行的行为次数
            playerBean.enableOrderNum = 0;
            playerBean.enableSearchNum = 0;
            playerBean.enableBuildCardNum = 0;
            playerBean.enableChooseBallNum = 0;
        }

        //最后的收尾
        if (actionType == 5) {
            // A search grants one build and, when the reserve has room and ordering is allowed,
            // one order. addSearchOrder records that order grant so that types 6, 7 and 8 can take
            // it back.
            if (playerBean.wantCards.Count < playerBean.orderMaxNum && !playerBean.forbidOrder) {
                playerBean.addSearchOrder = true;
                playerBean.enableOrderNum += 1;
            }

            playerBean.enableBuildCardNum += 1;
        }

        //只有搜索或者舍弃搜索的卡牌会造成行为刷新
        if (actionType == 5 || actionType == 8) {
            // The turn ends when no animation runs and every counter is zero; otherwise only the
            // display is refreshed.
            if (!isBooming && playerBean.enableChooseBallNum == 0 && playerBean.enableOrderNum == 0 && playerBean.enableSearchNum == 0 && playerBean.enableBuildCardNum == 0 && playerBean.enableFreeBuildCard1Num == 0) {
                RefreshPlayerActionNum(true);

                if (playerActionState == 1) Btn_FinishAction.SetActive(false);

                if (!hasGameOver) {
                    if (JudgeGameOver(playerBean)) {
                        CoverForPlayerFinished(playerBean.seatNum);
                    }
                }
                else {
                    playerControls[playerBean.seatNum].flag_cover.SetActive(true);
                }
            }
            else {
                RefreshPlayerActionNum(false);
            }
        }
        else {
            RefreshPlayerActionNum(false);
        }
    }

    /// <summary>
    /// isBooming marks an animation chain in progress; while it is set, the finish button cannot be
    /// pressed when playerActionState is 1. Clearing it in tutorial mode advances the guide at
    /// three specific index and step pairs.
    /// </summary>
    private void ChangeBoomStatus(bool boomStatus) {
        isBooming = boomStatus;

        if (isBooming) {
            if (playerActionState == 1) {
                Btn_FinishAction.GetComponent<Button>().interactable = false;
            }
        }
        else {
            if (mode == RunMode.Tutorial) {
                if (guideIndex == 0 && guideStep == 2) {
                    ShowGuideStep();
                }
                else if (guideIndex == 0 && guideStep == 3) {
                    ShowGuidePage();
                }
                else if (guideIndex == 1 && guideStep == 7) {
                    ShowGuideGameOver();
                }
            }
        }
    }

    /// <summary>
    /// Runs after an action's animations. The end-of-turn check happens only when randomBallNum is
    /// 0 and no ball return is pending. In replay mode the next message is always scheduled after
    /// 0.5 s.
    /// </summary>
    private void JudgeAfterBoom(Gizmos_PlayerBean playerBean) {
        if (playerActionState == 0)
            Btn_FinishAction.SetActive(false);

        if (playerBean.randomBallNum == 0) {
            //可能有撤回退球的情况
            if (playerActionState == 1) {
                Btn_FinishAction.GetComponent<Button>().interactable = true;
                // A pending ball return shows the pull-ball flags, hides all three buttons and
                // shows a toast asking the player to return balls.
                if (isNeedPullBall) {
                    RefreshPullBallFlags();
                    Btn_FinishAction.SetActive(false);
                    Btn_SubmitPullBalls.SetActive(false);
                    Btn_CancelPullBalls.SetActive(false);
                    ShowToast("请退球");
                }
            }

            if (!isBooming && !isNeedPullBall && playerBean.enableChooseBallNum == 0 && playerBean.enableOrderNum == 0 && playerBean.enableSearchNum == 0 && playerBean.enableBuildCardNum == 0 && playerBean.enableFreeBuildCard1Num == 0) {
                if (playerActionState == 1) Btn_FinishAction.SetActive(false);

                RefreshPlayerActionNum(true);

                if (!hasGameOver) {
                    if (JudgeGameOver(playerBean)) {
                        CoverForPlayerFinished(playerBean.seatNum);
                    }
                }
                else {
                    playerControls[playerBean.seatNum].flag_cover.SetActive(true);
                }
            }
        }

        if (mode == RunMode.Replay) Invoke("InvokeRunNextReplayMsg", 0.5f);
    }

    /// <summary>
    /// 玩家选择球
    /// </summary>
    /// <param name="seatNum"></param>
    /// <param name="ballIndex"></param>
    private void PlayerChooseBall(int seatNum, int ballIndex) {
        // The ball's color is added to the player's data at once. The ball then flies over 0.8 s
        // to that color's counter, and on arrival it is destroyed and the player refreshed. Any
        // chooseCards are then triggered in order; otherwise the chain ends here.
        float time = 0.8f;

        GameObject ball = showBalls[ballIndex];
        showBalls.Remove(ball);
        int ballColor = ball.GetComponent<Gizmos_BallControl>().ball;

        Gizmos_PlayerControl playerControl = playerControls[seatNum];
        playerControl.playerBean.AddBall(ballColor);

        // Drawn after its siblings so the flying ball stays on top.
        ball.transform.SetAsLastSibling();
        ChangeBoomStatus(true);

        Transform aimPositionOfBall = null;
        // Only colors 1 to 4 have a target; any other leaves aimPositionOfBall null.
        switch (ballColor) {
            case 1:
                aimPositionOfBall = playerControl.image_black_num1.transform;
                break;
            case 2:
                aimPositionOfBall = playerControl.image_blue_num1.transform;
                break;
            case 3:
                aimPositionOfBall = playerControl.image_yellow_num1.transform;
                break;
            case 4:
                aimPositionOfBall = playerControl.image_red_num1.transform;
                break;
        }

        ball.transform.DOMove(aimPositionOfBall.position, time).onComplete = () => {
            audioPlayer.playSound(sound_receiveBall);

            Destroy(ball);

            RefreshPlayerData(seatNum);

            if (playerControl.playerBean.chooseCards.Count > 0) {
                StartChooseBoom(seatNum, playerControl.playerBean.chooseCards[0], ballColor);
            }
            else {
                ChangeBoomStatus(false);
                JudgeAfterBoom(playerControl.playerBean);
            }
        };

        // Called at once, before the flight finishes.
        AddABall(ballIndex);
    }

    /// <summary>
    /// 开始决策引爆顺序
    /// </summary>
    /// <param name="seatNum"></param>
    /// <param name="card"></param>
    /// <param name="ballColor"></param>
    private void StartChooseBoom(int seatNum, Gizmos_CardBean card, int ballColor) {
        // Walks chooseCards from card to the end. Each card not yet used is triggered by
        // PlayerBoomACard and the walk continues in its callback, while used cards are skipped at
        // once. For example, with three cards where the second is used, it triggers 0, skips 1,
        // triggers 2, then ends. The position is found again with IndexOf at each step.
        Gizmos_PlayerControl playerControl = playerControls[seatNum];
        Gizmos_PlayerBean playerBean = playerControl.playerBean;

        if (!card.hasUse) {
            PlayerBoomACard(seatNum, card, ballColor, false, null, () => {
                int cardIndex = playerBean.chooseCards.IndexOf(card);
                if (cardIndex != playerBean.chooseCards.Count - 1) {
                    cardIndex++;
                    StartChooseBoom(seatNum, playerBean.chooseCards[cardIndex], ballColor);
                }
                else {
                    ChangeBoomStatus(false);
                    JudgeAfterBoom(playerBean);
                }
            });
        }
        else {
            int cardIndex = playerBean.chooseCards.IndexOf(card);
            if (cardIndex != playerBean.chooseCards.Count - 1) {
                cardIndex++;
                StartChooseBoom(seatNum, playerBean.chooseCards[cardIndex], ballColor);
            }
            else {
                ChangeBoomStatus(false);
                JudgeAfterBoom(playerBean);
            }
        }
    }

    /// <summary>
    /// Sources 1 to 3 are the shown rows and 4 is the player's reserved cards. Sources 5 to 7 are
    /// the piles counted from the end, so with cards1.Count 10, index 0 gives element 9 and index 2
    /// gives element 7. Any other value returns null.
    /// </summary>
    private Gizmos_CardBean GetTheCardBean(Gizmos_PlayerBean playerBean, int cardFrom, int cardIndex) {
        GameObject card = null;
        Gizmos_CardControl cardControl = null;
        Gizmos_CardBean cardBean = null;

        switch (cardFrom) {
            case 1:
                card = cards1_show[cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                break;
            case 2:
                card = cards2_show[cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                break;
            case 3:
                card = cards3_show[cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                break;
            case 4:
                cardBean = playerBean.wantCards[cardIndex];
                break;
            case 5:
                card = cards1[cards1.Count - 1 - cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                break;
            case 6:
                card = cards2[cards2.Count - 1 - cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                break;
            case 7:
                card = cards3[cards3.Count - 1 - cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                break;
        }

        return cardBean;
    }

    private bool JudgeGameOver(Gizmos_PlayerBean playerBean) {
        // Game over needs four or more level-3 cards, or more than 15 cards across the five lists.
        // hasGameOver is only ever set here, and callers that find it set cover the player's flag
        // instead of checking again.
        if (playerBean.level3CardsNum > 3 || playerBean.appendCards.Count + playerBean.exchangeCards.Count + playerBean.orderCards.Count + playerBean.chooseCards.Count + playerBean.buildCards.Count > 15) {
            hasGameOver = true;
            return true;
        }

        return false;
    }
}
