/*
 * Drives the client side of a card-and-stone board game on top of AlvaraBaseGameControl.
 * ActAMessage parses each JSON message, switches on its numeric code, and turns game start, start
 * cards, turn changes, player actions and game over into UI updates, sounds and delayed Invoke
 * calls. The prefabs, sprites, images and sub-panels set in the Inspector are the views it drives,
 * while private lists hold the card, ball and flag objects it spawns. Every code except 125 calls
 * InvokeCompleteMessage. In Replay mode the start, start-card and turn codes also schedule the
 * next replay message after a fixed delay.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public partial class Gizmos_GameControl : AlvaraBaseGameControl
{
    public GameObject
        Prefab_DeskCard,    //卡片（牌）
        Prefab_Card,        //功能卡
        Prefab_Ball,        //小石头
        Prefab_Score;       //得分卡
    public List<Sprite>
        playerBgSprites,        //玩家背景图
        cardBackSprites,        //牌背面
        blackCardSprites,       //黑色牌图片
        blueCardSprites,        //蓝色牌图片
        yellowCardSprites,      //黄色牌图片
        redCardSprites;         //红色牌图片
    public Sprite
        fullColorCardSprite,    //全功能牌图片
        startCardSprite;        //得分牌背面图片
    public List<Sprite>
        ballSprites,            //石头图片
        cardTypeSprites_append, //功能牌类型-附加
        cardTypeSprites_exchange,   //功能牌类型-交换
        cardTypeSprites_order,      //功能牌类型-下令牌
        cardTypeSprites_choose,     //功能牌类型-挑选牌
        cardTypeSprites_build,      //功能牌类型-建造牌
        cardSkillSprites,       //牌及技能文字
        numSprites;             //数字图片
    public Sprite
        btn_leftArrow,          //左箭头
        btn_rightArrow;         //右箭头
    public List<Gizmos_PlayerControl> playerControls;
    public GameObject
        buff_forbidSearch,                  //技能-禁止搜牌（可命中）
        buff_forbidOrder,                   //技能-禁止下令
        buff_buildOrderCardMinus1Ball,      //技能-建造-下令减一个石头
        buff_buildSearchCardMinus1Ball,     //技能-建造-搜牌减一个石头
        buff_buildCard2Minus1Ball,          //技能-建造-搜牌卡减一个石头
        buff_freeBuildCard1Num;             //技能-可建造换成1张
    public Image
        image_buildOrderCardMinus1Ball,     //额外技能数字
        image_buildSearchCardMinus1Ball,
        image_buildCard2Minus1Ball,
        image_freeBuildCard1Num;
    public GameObject
        flag_chooseNum,         //旗子上悬挂的可挑选数量
        flag_orderNum,          //旗子上悬挂的可下令数量
        flag_searchNum;          //旗子上悬挂的可搜牌数量
    public Image
        image_canChooseNum,     //可挑选数量
        image_canOrderNum,      //可下令数量
        image_canSearchNum;     //可搜牌数量

    /// <summary>
    /// Hold lists for the two flag areas; the constructor creates both empty so they are never
    /// null.
    /// </summary>
    private List<GameObject> flag1_hold, flag2_hold;
    public Transform
        transform_flags_1,      //旗子的存入地
        transform_flags_2;
    public Image
        image_orderCard_num1,   //剩余可申请的下令牌-我的
        image_orderCard_num2,   //剩余可申请的下令牌-当前玩家
        image_blackBall_num1,   //拥有的自带的黑色石头-我的
        image_blackBall_num2,   //当前玩家的
        image_blueBall_num1,    //拥有的自带的蓝色石头-我的
        image_blueBall_num2,    //当前玩家的
        image_yellowBall_num1,  //拥有的自带的黄色石头-我的
        image_yellowBall_num2,  //当前玩家的
        image_redBall_num1,     //拥有的自带的红色石头-我的
        image_redBall_num2,     //当前玩家的
        image_allBall_num1,     //拥有的可用万能石头-我的
        image_allBall_num2,     //当前玩家的
        image_allBall_num3,     //可用的自带石头数
        image_allBall_num4;     //综合拥有的我的
    public List<GameObject> pullStoneFlag;  //拉取石头的标记图标
    public Gizmos_ChooseCardControl chooseCardControl;
    public Gizmos_SearchCardsControl searchCardsControl;
    public Gizmos_ShowCardsBoardControl showCardsBoardControl;
    public Gizmos_ShowPlayerSillControl showPlayerSillControl;
    public Gizmos_PayBallsControl payBallsControl;
    public GameObject
        Btn_SubmitPullBalls,    //确定完成拉取石头项操作
        Btn_CancelPullBalls,    //取消拉取石头
        Btn_FinishAction;       //完成
    public Transform
        transform_skillBox;  //技能盒
    public Button
        btn_skillBox;           //玩家技能箱按钮
    public List<Transform>
        transform_skills;   //显示玩家技能面板
    private bool skillBoxOpen;
    public Transform
        transform_deskCard1,    //功能牌一
        transform_deskCard2,    //功能牌二
        transform_deskCard3;    //功能牌三
    /// <summary>
    /// Slot transforms for the small cards under each function card, indexed the same way as the
    /// matching cardsN_show list.
    /// </summary>
    public List<Transform>
        transform_card1_show,   //功能牌1对应的5张小牌
        transform_card2_show,   //功能牌2对应的4张小牌
        transform_card3_show;   //功能牌3对应的3张小牌
    public Transform
        transform_ballBox;   //小石盒 
    public List<Transform>
        transform_balls;    //小石放置位置
    public Transform
        transform_wantCards,    //玩家想要的卡
        transform_exchangeBalls;  //玩家交换的球
    public LightChainControl lightChain;    //石块特效
    public GameObject cardLightChain;     //小卡特效
    public LightChainControl cardLightChain1, cardLightChain2, cardLightChain3; //功能卡抽牌时特效
    public AudioClip    //音效
        sound_addScore,
        sound_addScoreCard,
        sound_blackBall,
        sound_blueBall,
        sound_yellowBall,
        sound_redBall,
        sound_initCards,
        sound_openView,
        sound_finishBtn,
        sound_buildBtn,
        sound_chooseCard,
        sound_exchangeBall,
        sound_orderCard,
        sound_pullBall,
        sound_reachSkill,
        sound_receiveBall,
        sound_receiveCard,
        sound_searchCards;

    private List<GameObject>  //存储卡牌跟球等GameObject对象
        cards1,
        cards2,
        cards3,
        cards1_show,
        cards2_show,
        cards3_show,
        showBalls,
        wantedCards;
    /// <summary>
    /// Set only by the game-start message (code 1) and kept for building the stone box afterwards.
    /// </summary>
    private List<int> boxBallsData;  //服务器发送的球箱里的球数据

    [HideInInspector]
    public bool isNeedPullBall; //是否要拉取石头
    [HideInInspector]
    public List<int> pullBalls;  //拉取的石头
    /// <summary>
    /// Valid values are 1, 2 or 3, naming which of the three function-card decks a search draws
    /// from.
    /// </summary>
    private int nowSearchCardFrom; //哪份卡里进行的卡搜牌，1,2,3
    private List<GameObject> exchangeBalls;//交换的球

    /// <summary>
    /// isFirstAct is set to true at the start of every turn message (code 3).
    /// </summary>
    private bool isFirstAct, isBooming, hasGameOver;//是否是本回合第一次执行，是否移动完成，是否是终局

    private int invokeShowNum;

    /// <summary>
    /// Every list is created up front so later code can add to them without null checks. The show
    /// lists are pre-sized with null slots (4, 3 and 2) so a card can be placed at a fixed index.
    /// These sizes match InvokeShowCards, whose inner loop runs 5 - i times for i = 1..3.
    /// </summary>
    public Gizmos_GameControl()
    {
        cards1                  = new List<GameObject>();
        cards2                  = new List<GameObject>();
        cards3                  = new List<GameObject>();
        cards1_show             = new List<GameObject>(){ null, null, null, null };
        cards2_show             = new List<GameObject>(){ null, null, null };
        cards3_show             = new List<GameObject>(){ null, null };
        showBalls               = new List<GameObject>();
        flag1_hold              = new List<GameObject>();
        flag2_hold              = new List<GameObject>();
        wantedCards             = new List<GameObject>();
        pullBalls               = new List<int>();
        exchangeBalls           = new List<GameObject>();
    }

    /// <summary>
    /// Indexes the list directly by seat, so seat must lie between 0 and playerControls.Count - 1
    /// or List throws ArgumentOutOfRangeException.
    /// </summary>
    public override AlvaraBasePlayerControl GetPlayerControl(int seat)
    {
        return playerControls[seat];
    }

    public override void ActAMessage(string message)
    {
        // The envelope carries a numeric code and a body that is itself a JSON string. Each case
        // deserialises that body into its own bean type.
        AlvaraBaseMessageBean alvaraMessageBean = JsonMapper.ToObject<AlvaraBaseMessageBean>(message);
        switch (alvaraMessageBean.code)
        {
            // Game start: stores the box stones and hands the three decks to ShowCards with the
            // values 5, 6 and 7. The Invoke delays stage the animation: desk cards appear at 1.5
            // s, then small cards and stones together at 2.5 s. Replay waits 5 s so all of this
            // finishes first.
            case 1:
                ShowToast("游戏开始");
                audioPlayer.playSound(sound_start);
                Gizmos_GameDataBean myStartCards = JsonMapper.ToObject<Gizmos_GameDataBean>(alvaraMessageBean.body);
                this.boxBallsData = myStartCards.boxBalls;
                ShowCards(5, myStartCards.cards1, true);
                ShowCards(6, myStartCards.cards2, true);
                ShowCards(7, myStartCards.cards3, true);
                Invoke("InvokeShowDeskCards", 1.5f);
                Invoke("InvokeShowCards", 2.5f);
                Invoke("InvokeShowBalls", 2.5f);
                // Completion is reported at once, even though the staged Invokes above have not
                // run yet.
                InvokeCompleteMessage(0f);
                if (mode == RunMode.Replay)
                    Invoke("InvokeRunNextReplayMsg", 5);
                break;

            case 2://开始抽牌
                // Code 2: the body is a JSON array of card beans that are dealt as starting cards.
                List<Gizmos_CardBean> startCards = JsonMapper.ToObject<List<Gizmos_CardBean>>(alvaraMessageBean.body);
                SendStartCards(startCards);
                InvokeCompleteMessage(0f);
                if (mode == RunMode.Replay)
                    Invoke("InvokeRunNextReplayMsg", 2);
                break;

            case 3:
                // Code 3, new turn: the previous player's allowances are reset first. The body is
                // the seat number as plain text, so a non-numeric body makes Int32.Parse throw
                // FormatException.
                ResetNowPlayerAction();
                isFirstAct = true;
                turnSeat = System.Int32.Parse(alvaraMessageBean.body);
                // startSeat uses -1 as "not yet set", so only the first turn message fixes the
                // starting seat.
                if (startSeat == -1)
                    startSeat = turnSeat;
                HighlightTurnPlayer(true);
                Gizmos_PlayerBean nowPlayer = playerControls[turnSeat].playerBean;
                // Grants this turn's allowances. Build and stone-choosing are always 1. Ordering
                // is granted only if it is not forbidden and the player has fewer wanted cards
                // than orderMaxNum; with orderMaxNum 2 and 2 wanted cards it is not set here.
                // Searching is granted only when it is not forbidden.
                nowPlayer.enableBuildCardNum = 1;
                if (nowPlayer.forbidOrder == false && nowPlayer.wantCards.Count < nowPlayer.orderMaxNum)
                    nowPlayer.enableOrderNum = 1;
                nowPlayer.enableChooseBallNum = 1;
                if (nowPlayer.forbidSearch == false)
                    nowPlayer.enableSearchNum = 1;
                // On the local player's turn, the skill and card-board views are closed. The
                // Finish button and action state 1 are enabled only outside Replay, so a replay
                // can never be acted on.
                if (turnSeat == meSeat)
                {
                    showPlayerSillControl.CloseView();
                    showCardsBoardControl.CloseView();
                    ShowToast("该你执行了");
                    audioPlayer.playSound(sound_turn);
                    if (mode != RunMode.Replay)
                    {
                        Btn_FinishAction.SetActive(true);
                        playerActionState = 1;
                    }
                    HighlightFlag(true);
                }
                else
                {
                    playerActionState = 0;
                    // Seats are 0-based but displayed 1-based: turnSeat 2 shows player 3.
                    ShowToast("等待" + (turnSeat + 1) + "号玩家执行");
                    HighlightFlag(false);
                }
                RefreshPlayerActionNum(false);
                // The countdown restarts only in Online and Watch modes.
                if (mode == RunMode.Online || mode == RunMode.Watch)
                    timeLeft = timeout;
                InvokeCompleteMessage(0f);
                if (mode == RunMode.Replay)
                    Invoke("InvokeRunNextReplayMsg", 2);
                break;

            case 4:
                // Code 4: the body describes one player action, and PlayerAction applies it.
                Gizmos_PlayerActionBean playerActionBean = JsonMapper.ToObject<Gizmos_PlayerActionBean>(alvaraMessageBean.body);
                PlayerAction(playerActionBean);
                InvokeCompleteMessage(0f);
                break;

            case 125:
                // Code 125, game over: the timer is zeroed, then each player's append cards are
                // checked for end-of-game bonuses before the result dialog appears.
                timeLeft = 0;
                for (int i = 0; i < playerControls.Count; i++)
                {
                    Gizmos_PlayerControl playerControl = playerControls[i];
                    if (playerControl.playerBean.appendCards.Count > 0)
                    {
                        for (int j = 0; j < playerControl.playerBean.appendCards.Count; j++)
                        {
                            Gizmos_CardBean cardBean = playerControl.playerBean.appendCards[j];
                            Gizmos_AppendCardSkillBean skillBean = cardBean.appendCardSkillBean;
                            // This bonus adds the player's stone count to their score, so 7 stones
                            // give +7. Each matching card adds again.
                            if (skillBean.addScoreEqualBalls == true)
                            {
                                playerControl.playerBean.score +=
                                    playerControl.playerBean.BallNum;
                                playerControl.RefreshPlayerGameShowInfo();
                                PlayerAddScore(i, playerControl.playerBean.BallNum);
                                // Each branch repeats this check so ShowGameOver runs exactly
                                // once, after the last append card of the last player has been
                                // processed.
                                if (i == playerControls.Count - 1
                                    && j == playerControl.playerBean.appendCards.Count - 1)
                                {
                                    Gizmos_GameOverBean gameOverBean = JsonMapper.ToObject<Gizmos_GameOverBean>(alvaraMessageBean.body);
                                    ShowGameOver(gameOverBean);
                                }
                            }
                            else if (skillBean.addScoreEqualScoreCardsNum == true)
                            {
                                // This bonus doubles the score-card count: 3 becomes 6, and
                                // PlayerAddScoreCard receives the new total of 6.
                                playerControl.playerBean.scoreCardsNum *= 2;
                                playerControl.RefreshPlayerGameShowInfo();
                                PlayerAddScoreCard(i, playerControl.playerBean.scoreCardsNum);
                                if (i == playerControls.Count - 1
                                    && j == playerControl.playerBean.appendCards.Count - 1)
                                {
                                    Gizmos_GameOverBean gameOverBean = JsonMapper.ToObject<Gizmos_GameOverBean>(alvaraMessageBean.body);
                                    ShowGameOver(gameOverBean);
                                }
                            }
                            else
                            {
                                if (i == playerControls.Count - 1
                                    && j == playerControl.playerBean.appendCards.Count - 1)
                                {
                                    Gizmos_GameOverBean gameOverBean = JsonMapper.ToObject<Gizmos_GameOverBean>(alvaraMessageBean.body);
                                    ShowGameOver(gameOverBean);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A last player with no append cards still triggers the game-over dialog
                        // from here.
                        if (i == playerControls.Count - 1)
                        {
                            Gizmos_GameOverBean gameOverBean = JsonMapper.ToObject<Gizmos_GameOverBean>(alvaraMessageBean.body);
                            ShowGameOver(gameOverBean);
                        }
                    }
                }
                break;

            default:
                InvokeCompleteMessage(0f);
                break;
        }
    }
    /// <summary>
    /// 高亮当前回合的玩家
    /// </summary>
    public override void HighlightTurnPlayer(bool toLight)
    {
        // The loop runs to playerNum, not playerControls.Count, so playerNum must not exceed the
        // list size. Sprite 1 marks the turn player and sprite 0 marks everyone else.
        for (int i = 0; i < playerNum; i++)
        {
            Gizmos_PlayerControl playerControl = playerControls[i];
            playerControl.flag_turn.SetActive(toLight && i == turnSeat);
            playerControl.image_bg.sprite =
                toLight && i == turnSeat ?
                playerBgSprites[1] :
                playerBgSprites[0];
        }
    }
    /// <summary>
    /// 选定当前的行为者
    /// </summary>
    private void HighlightFlag(bool toLight)
    {
        // Each flag and buff object shows its highlight through its first child, so every one of
        // them needs at least one child or GetChild(0) throws.
        flag_chooseNum.transform.GetChild(0).gameObject.SetActive(toLight);
        flag_searchNum.transform.GetChild(0).gameObject.SetActive(toLight);
        flag_orderNum.transform.GetChild(0).gameObject.SetActive(toLight);
        buff_forbidOrder.transform.GetChild(0).gameObject.SetActive(toLight);
        buff_forbidSearch.transform.GetChild(0).gameObject.SetActive(toLight);
        buff_freeBuildCard1Num.transform.GetChild(0).gameObject.SetActive(toLight);
        buff_buildCard2Minus1Ball.transform.GetChild(0).gameObject.SetActive(toLight);
        buff_buildOrderCardMinus1Ball.transform.GetChild(0).gameObject.SetActive(toLight);
        buff_buildSearchCardMinus1Ball.transform.GetChild(0).gameObject.SetActive(toLight);
    }
    /// <summary>
    /// 游戏结束
    /// </summary>
    private void ShowGameOver(Gizmos_GameOverBean gameOverBean)
    {
        HighlightTurnPlayer(false);
        CancelCoverPlayers();
        List<PlayerGameResult> resultList = new List<PlayerGameResult>();
        // Only entry 0 picks the music: the win sound plays if that entry is the local user or
        // meSeat is -1, and otherwise the fail sound plays. The order of players in the bean
        // therefore decides which sound plays.
        for (int i = 0; i < gameOverBean.players.Count; i++)
        {
            Gizmos_PlayerBean playerBean = gameOverBean.players[i];
            //如果是第一名就播放胜利音乐，不是的话就播放失败音乐
            if (i == 0)
            {
                if (playerBean.playerId == NetManager.Instance().userData.userid
                    || meSeat == -1)
                    audioPlayer.playSound(sound_win);
                else
                    audioPlayer.playSound(sound_fail);
            }
            // The first skin URL is used as the avatar, so skinUrlList must have at least one
            // entry.
            resultList.Add(new PlayerGameResult()
            {
                userid = playerBean.playerId,//userid
                sortnum = playerBean.sortnum,//排名
                nickname = playerBean.nickname,//昵称
                avatarUrl = playerBean.skinUrlList[0],//头像
                score = playerBean.AllScore,//分数
                addExp = playerBean.exp,//增加的经验
                addGold = playerBean.gold,//增加的金币
                addStanding = playerBean.standings//增加的积分
            });
        }

        // The flag is true in Online and Watch modes. The continue callback routes back into
        // Btn_Continue_Click.
        CommonFunc.ShowGameOverDlg(
            GetGiftViewPath(),
            mode == RunMode.Online || mode == RunMode.Watch,
            gameOverBean.useStep,
            resultList,
            gameOverBean.useTime,
            () =>
            {
                Btn_Continue_Click();
            });
    }
    /// <summary>
    /// 显示三份功能牌对应的小牌
    /// </summary>
    private void InvokeShowCards()
    {
        // Decks 1 to 3 receive 4, 3 and 2 small cards, so 9 AddACard calls in total.
        for (int i = 1; i < 4; i++)
        {
            for (int j = 0; j < 5 - i; j++)
            {
                AddACard(i, j);
            }
        }
    }
    /// <summary>
    /// Ends the local player's turn input: every action panel is closed, all four pull-stone
    /// markers are hidden, and the Finish button is removed.
    /// </summary>
    public override void CancelSelfAction()
    {
        playerActionState = 0;
        chooseCardControl.CloseView();
        searchCardsControl.CloseView();
        showCardsBoardControl.CloseView();
        payBallsControl.CloseView();
        pullStoneFlag[0].SetActive(false);
        pullStoneFlag[1].SetActive(false);
        pullStoneFlag[2].SetActive(false);
        pullStoneFlag[3].SetActive(false);
        Btn_FinishAction.SetActive(false);
    }
    /// <summary>
    /// 显示石盒中的石头
    /// </summary>
    private void InvokeShowBalls()
    {
        // The stone box always shows a fixed six stones, indices 0 to 5.
        for (int i = 0; i < 6; i++)
        {
            AddABall(i);
        }
    }

    public override AlvaraBaseMaster CreateSingleGameMaster()
    {
        return new Gizmos_Master();
    }

    public override string GetGiftViewPath()
    {
        // The scene hierarchy path under which the gift view is placed.
        return "Root/Canvas/RootScale";
    }

    /// <summary>
    /// Converts the matching player's head-icon world position into screen coordinates with
    /// MainCamera. If no player has that userId, it returns Vector3.zero.
    /// </summary>
    public override Vector3 GetAimPisitionFromUserId(int userId)
    {
        foreach(Gizmos_PlayerControl playerControl in playerControls)
        {
            if(playerControl.playerBean.playerId == userId)
            {
                return MainCamera.WorldToScreenPoint(playerControl.image_headIcon.transform.position);
            }
        }
        return Vector3.zero;
    }
}
