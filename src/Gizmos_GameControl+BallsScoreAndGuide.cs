using System;
using DG.Tweening;
using UnityEngine;

public partial class Gizmos_GameControl : AlvaraBaseGameControl
{
    #region 球
    /// <summary>
    /// A ball leaves a player: into the box (at the front of boxBallsData, as the Master puts it) or
    /// into the exchange row, where a build's converters work on it. alreadyDeducted: the player's
    /// count was lowered before.
    /// </summary>
    void PlayerPayABall(int seat, int ball, float delay, bool alreadyDeducted, bool toBox, Action done = null)
    {
        Gizmos_PlayerControl playerControl = playerControls[seat];
        if (!alreadyDeducted)
            playerControl.playerBean.MinusBall(ball);
        boxBallsData.Insert(0, ball);
        RefreshPlayerData(seat);

        GameObject go = CreateABall(ball);
        go.transform.SetParent(layer_activeShow, false);
        go.transform.position = BallCounter(playerControl, ball).position;
        Vector3 aim = transform_ballBox.position;
        if (!toBox)
        {
            exchangeBalls.Add(go);
            aim = transform_exchangeBalls.GetChild(exchangeBalls.Count - 1).position;
        }
        DOTween.Sequence().AppendInterval(delay)
            .AppendCallback(() => { audioPlayer.playSound(sound_pullBall); })
            .Append(go.transform.DOMove(aim, 0.5f))
            .onComplete = () =>
            {
                if (toBox)
                    Destroy(go);
                if (done != null)
                    done();
            };
    }

    /// <summary>
    /// A random ball won by a chain (the Master's actionType 4) flies from the box to the player;
    /// the turn can close once the last one has arrived.
    /// </summary>
    void PlayerRechARandomBall(int seat, int boxIndex)
    {
        Gizmos_PlayerControl playerControl = playerControls[seat];
        int ball = boxBallsData[boxIndex];
        boxBallsData.RemoveAt(boxIndex);
        playerControl.playerBean.AddBall(ball);

        GameObject go = CreateABall(ball);
        go.transform.SetParent(layer_activeShow, false);
        go.transform.position = transform_ballBox.position;
        go.transform.DOMove(BallCounter(playerControl, ball).position, 0.5f).onComplete = () =>
        {
            audioPlayer.playSound(sound_receiveBall);
            Destroy(go);
            playerControl.playerBean.randomBallNum--;
            RefreshPlayerData(seat);
            JudgeAfterBoom(playerControl.playerBean);
        };
    }

    Transform BallCounter(Gizmos_PlayerControl playerControl, int ball)
    {
        switch (ball)
        {
            case 1:
                return playerControl.image_black_num1.transform;
            case 2:
                return playerControl.image_blue_num1.transform;
            case 3:
                return playerControl.image_yellow_num1.transform;
            default:
                return playerControl.image_red_num1.transform;
        }
    }
    #endregion

    #region 卡牌效果
    /// <summary>
    /// Shows a card of the player firing (1 s); onShown runs while it is up.
    /// </summary>
    Sequence ShowUseCard(int seat, Gizmos_CardBean card, Action onShown)
    {
        GameObject go = CreateACard(card);
        go.transform.SetParent(layer_activeShow, false);
        go.transform.position = playerControls[seat].image_card_num1.transform.position;
        go.transform.localScale = Vector3.zero;
        cardLightChain.transform.position = go.transform.position;
        cardLightChain.SetActive(true);
        Sequence seq = DOTween.Sequence().Append(go.transform.DOScale(0.6f, 0.2f))
            .AppendCallback(() =>
            {
                audioPlayer.playSound(sound_reachSkill);
                if (onShown != null)
                    onShown();
            })
            .AppendInterval(0.6f)
            .Append(go.transform.DOScale(0f, 0.2f));
        seq.onComplete = () =>
        {
            cardLightChain.SetActive(false);
            Destroy(go);
        };
        return seq;
    }

    /// <summary>
    /// The client's copy of Gizmos_Master.PlayerBoomACard: the same effect table, applied to the
    /// player at once and then shown. Random balls are not drawn here: randomBallNum waits for the
    /// Master's actionType 4. Always calls done.
    /// </summary>
    void PlayerBoomACard(int seat, Gizmos_CardBean card, int ballColor, bool isOrder, Gizmos_CardBean nowCard, Action done)
    {
        Gizmos_PlayerBean playerBean = playerControls[seat].playerBean;
        int addScore = 0;
        bool fired = false;
        switch (card.type)
        {
            case 3:
                var orderSkill = card.orderCardSkillBean;
                fired = true;
                if (orderSkill.choose1Ball)
                    playerBean.enableChooseBallNum++;
                else if (orderSkill.random1Ball)
                    playerBean.randomBallNum++;
                else if (orderSkill.random3Ball)
                    playerBean.randomBallNum += 3;
                else if (orderSkill.add1Score)
                    addScore = 1;
                else
                    fired = false;
                break;
            case 4:
                if (card.chooseBallSkillToRandomColors.Contains(ballColor))
                {
                    fired = true;
                    playerBean.randomBallNum++;
                }
                break;
            case 5:
                fired = BuildBoom(playerBean, card.buildCardSkillBean, isOrder, nowCard, ref addScore);
                break;
        }
        if (!fired)
        {
            done();
            return;
        }
        card.hasUse = true;
        playerBean.scoreCardsNum += addScore;
        if (lightChain.gameObject.activeInHierarchy)
            lightChain.target = playerControls[seat].image_card_num1.transform;
        ShowUseCard(seat, card, () =>
        {
            PlayerAddScoreCard(seat, addScore);
            RefreshPlayerData(seat);
            RefreshPlayerSkillBox(seat);
            RefreshPlayerActionNum(false);
        }).onComplete += () => { done(); };
    }

    /// <summary>
    /// A build trigger, in the Master's order: the colour skills (on a card of that colour or an
    /// any-colour card), then building a filed card, then building a level-2 card.
    /// </summary>
    bool BuildBoom(Gizmos_PlayerBean p, Gizmos_BuildCardSkillBean s, bool isOrder, Gizmos_CardBean nowCard, ref int addScore)
    {
        bool[][] colorSkills =
        {
            new[] { s.blackChooseBall, s.blueChooseBall, s.yellowChooseBall, s.redChooseBall },
            new[] { s.blackAdd1Score, s.blueAdd1Score, s.yellowAdd1Score, s.redAdd1Score },
            new[] { s.blackAdd2Score, s.blueAdd2Score, s.yellowAdd2Score, s.redAdd2Score },
            new[] { s.blackAppendOrder, s.blueAppendOrder, s.yellowAppendOrder, s.redAppendOrder },
            new[] { s.blackAppendSearch, s.blueAppendSearch, s.yellowAppendSearch, s.redAppendSearch },
            new[] { s.blackAppendFreeBuyBuildLevel1Card, s.blueAppendFreeBuyBuildLevel1Card, s.yellowAppendFreeBuyBuildLevel1Card, s.redAppendFreeBuyBuildLevel1Card },
        };
        for (int kind = 0; kind < 6; kind++)
        {
            if (kind == 3 && (p.wantCards.Count >= p.orderMaxNum || p.forbidOrder) || kind == 4 && p.forbidSearch)
                continue;
            for (int color = 1; color < 5; color++)
            {
                if (!colorSkills[kind][color - 1] || (nowCard.color != color && nowCard.color != 5))
                    continue;
                switch (kind)
                {
                    case 0: p.enableChooseBallNum++; break;
                    case 1: addScore = 1; break;
                    case 2: addScore = 2; break;
                    case 3: p.enableOrderNum++; break;
                    case 4: p.enableSearchNum++; break;
                    case 5: p.enableFreeBuildCard1Num++; break;
                }
                return true;
            }
        }
        if (s.buildOrderCardChoose2Ball && isOrder)
            p.enableChooseBallNum += 2;
        else if (s.buildOrderCardAdd2Score && isOrder)
            addScore = 2;
        else if (s.buildCard2Choose2Ball && nowCard.level == 2)
            p.enableChooseBallNum += 2;
        else
            return false;
        return true;
    }
    #endregion

    #region 得分
    /// <summary>
    /// Shows points won by a player (the score is already counted).
    /// </summary>
    void PlayerAddScore(int seat, int add)
    {
        if (add <= 0)
            return;
        audioPlayer.playSound(sound_addScore);
        ShowScore(seat);
    }

    /// <summary>
    /// Shows score cards won by a player (already counted).
    /// </summary>
    void PlayerAddScoreCard(int seat, int num)
    {
        if (num <= 0)
            return;
        audioPlayer.playSound(sound_addScoreCard);
        ShowScore(seat);
    }

    void ShowScore(int seat)
    {
        GameObject go = Instantiate(Prefab_Score);
        go.transform.SetParent(layer_activeShow, false);
        go.transform.position = playerControls[seat].image_headIcon.transform.position;
        go.transform.localScale = Vector3.zero;
        DOTween.Sequence().Append(go.transform.DOScale(1f, 0.3f)).AppendInterval(0.5f)
            .onComplete = () => { Destroy(go); };
    }
    #endregion

    #region 终局
    /// <summary>
    /// The player has played his turn after the end was triggered: his seat is covered, and the
    /// round runs on to the start seat.
    /// </summary>
    void CoverForPlayerFinished(int seat)
    {
        playerControls[seat].flag_cover.SetActive(true);
        ShowToast("最后一轮");
    }

    void CancelCoverPlayers()
    {
        foreach (Gizmos_PlayerControl playerControl in playerControls)
            playerControl.flag_cover.SetActive(false);
    }
    #endregion

    #region 引导
    void ShowGuideStep()
    {
        guideStep++;
    }

    void HideGuideStep()
    {
    }

    void ShowGuidePage()
    {
        guideIndex++;
        guideStep = 1;
    }
    #endregion
}
