/*
 * Drives one card's UI object: which highlight overlay it shows, its stack-count badge, its
 * pointer input (hover, long press, click, drag) and the actions that send play, buy and
 * card-effect messages to the server. Awake attaches this component's handlers to the parent
 * Dominion_FingerController and resolves the Canvas-level controllers (anim, handCtrl, temp, har,
 * pro) that the other methods use. The SetXxxBCanBeSelected methods set bCanBeSelected, bCanDrag
 * and Color from the hand status and the shared Dominion_Data counters, and the input handlers
 * later read those flags together with answerInput. Drag state lives in static fields of
 * Dominion_FingerController shared by every card, so OnDrag and OnDragEnd act on DragCard, which
 * can be a different object than this one. The static PlayCardCallback turns a played card code
 * into hand statuses, UI buttons and a server message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using LitJson;

/// <summary>
/// Only one Dominion_Card may sit on a GameObject: Awake registers this instance's handlers on the
/// parent's Dominion_FingerController, and other code fetches the card through GetComponent and
/// GetComponentInChildren, which return a single component.
/// </summary>
[DisallowMultipleComponent]
public class Dominion_Card : MonoBehaviour
{
    /// <summary>
    /// O卡牌数据
    /// </summary>
    [HideInInspector]
    public CardBean cardBean;
    /// <summary>
    /// 放大的卡牌牌面
    /// </summary>
    GameObject largeCard;
    /// <summary>
    /// 父级卡牌
    /// </summary>
    [HideInInspector]
    public Transform parent;
    /// <summary>
    /// 动画管理脚本
    /// </summary>
    [HideInInspector]
    public Dominion_Animation anim;
    /// <summary>
    /// 手牌控制脚本
    /// </summary>
    [HideInInspector]
    public Dominion_HandCardController handCtrl;
    /// <summary>
    /// 弃牌区控制脚本
    /// </summary>
    [HideInInspector]
    public Dominion_TempController temp;
    /// <summary>
    /// 先知牌库控制脚本
    /// </summary>
    [HideInInspector]
    public Dominion_HarbingerController har;
    /// <summary>
    /// 流程控制脚本
    /// </summary>
    [HideInInspector]
    public Dominion_GameProcedure pro;

    /// <summary>
    /// 小牌牌面图片（弃牌区小牌，先知牌库小牌）
    /// </summary>
    public Sprite smallSprite;
    /// <summary>
    /// 先知弃牌红色叉叉图片
    /// </summary>
    public Sprite smallRedCross;

    #region O卡牌属性

    /// <summary>
    /// O是否能响应输入
    /// </summary>
    public bool answerInput = false;
    /// <summary>
    /// 废弃：用分数卡填补牌堆
    /// </summary>
    public bool bCanPlayOut = false;
    /// <summary>
    /// 此牌能否被拖拽到弃牌区
    /// </summary>
    public bool      bCanDrag          = false;
    #endregion

    #region 先知增加的变量

    /// <summary>
    /// 会在先知修改两张牌的位置时使用
    /// </summary>
    [HideInInspector]
    public float fHalfPositionXForSentry;

    /// <summary>
    /// 下划线动效
    /// </summary>
    public Sequence seq;

    #endregion
    /// <summary>
    /// O卡牌数量
    /// </summary>
    int cardNum = 0;
    /// <summary>
    /// O卡牌在场景中的位置：手牌处，弃牌区，牌堆处
    /// </summary>
    public WarCardPosition warPosition;
    /// <summary>
    /// O卡牌颜色：选择红色，可操作绿色，已操作蓝？
    /// </summary>
    Color mColor = Color.clear;
    /// <summary>
    /// 卡牌在牌堆中的位置
    /// </summary>
    public Vector3 position;
    /// <summary>
    /// 卡牌在手牌的位置id=手牌无顺序的索引+1
    /// </summary>
    public int  index;
    /// <summary>
    /// 卡牌是否已经行动过
    /// </summary>
    public int action;
    /// <summary>
    /// 卡牌是否已经被选择过
    /// </summary>
    public bool isCardHandled;
    /// <summary>
    /// 在先知丢弃牌库时选择卡牌
    /// </summary>
    bool isCardSelected;
    /// <summary>
    /// 可能是婚礼中选择来丢弃的牌的数量计算，逻辑还是要用游戏逻辑代码判断
    /// </summary>
    /// <value></value>
    public int selectCardNum = 0;
    /// <summary>
    /// 记录O能否被点击
    /// </summary>
    bool bCanBeSelected = false;
    /// <summary>
    /// The pointer handlers check this flag before anything else. It is turned on by ActivateCard.
    /// </summary>
    public bool bAnswerInput
    {
        get
        {
            return answerInput;
        }
        set
        {
            answerInput = value;
        }
    }
    /// <summary>
    /// The setter turns a colour into a choice of overlay children. It uses child indexes 1 to 4
    /// and never touches child 0, so the card object needs at least five children. Red shows child
    /// 1, yellow child 2, and green child 4 on supply piles or child 3 elsewhere. Clear hides all
    /// four, and cyan hides them too but shows DownEffectImageCyan. Any other colour is stored in
    /// mColor but changes no visuals.
    /// </summary>
    public Color Color
    {
        get
        {
            return mColor;
        }
        set
        {
            mColor = value;
            // For clear, every overlay is hidden, including the optional cyan underline.
            if (value == Color.clear)
            {
                // activeSelf is checked before SetActive so that objects already in the target
                // state are left alone.
                for (int i = 1; i < 5; i++)
                {
                    Transform any = this.transform.GetChild(i);
                    if(any.gameObject.activeSelf == true)
                        any.gameObject.SetActive(false);
                }

                // DownEffectImageCyan is looked up by name and null-checked, so cards built
                // without that child still accept every colour.
                Transform trans_DownEffectImageCyan = transform.Find("DownEffectImageCyan");
                if (trans_DownEffectImageCyan)
                    trans_DownEffectImageCyan.gameObject.SetActive(false);
            }
            else if (value == Color.red)
            {
                // For red, only child 1 stays active. Every other overlay, and the cyan underline,
                // is switched off, so only one highlight is ever visible from these branches.
                for (int i = 1; i < 5; i++)
                {
                    Transform any = this.transform.GetChild(i);
                    if (i == 1)
                    {
                        if (any.gameObject.activeSelf != true)
                            any.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (any.gameObject.activeSelf == true)
                            any.gameObject.SetActive(false);
                    }
                }

                Transform trans_DownEffectImageCyan = transform.Find("DownEffectImageCyan");
                if (trans_DownEffectImageCyan)
                    trans_DownEffectImageCyan.gameObject.SetActive(false);
            }
            else if (value == Color.yellow)
            {
                // For yellow, only child 2 is active. SetHandCardBCanBeSelected uses it for
                // discard choices, and SelectSentryCard for the second sentry phase.
                for (int i = 1; i < 5; i++)
                {
                    Transform any = this.transform.GetChild(i);
                    if (i == 2)
                    {
                        if (any.gameObject.activeSelf != true)
                            any.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (any.gameObject.activeSelf == true)
                            any.gameObject.SetActive(false);
                    }
                }

                Transform trans_DownEffectImageCyan = transform.Find("DownEffectImageCyan");
                if (trans_DownEffectImageCyan)
                    trans_DownEffectImageCyan.gameObject.SetActive(false);
            }
            else if (value == Color.green)
            {
                // For green, the child depends on warPosition, so warPosition must be correct
                // before Color is assigned. Supply piles (Purchase, Cash, Score) light child 4 and
                // every other position lights child 3.
                for (int i = 1; i < 5; i++)
                {
                    Transform any = this.transform.GetChild(i);
                    // Example: a Cash pile set to green shows child 4, while the same assignment
                    // on a Hand card shows child 3.
                    if (warPosition == WarCardPosition.Purchase || warPosition == WarCardPosition.Cash ||
                    warPosition == WarCardPosition.Score)
                    {
                        if (i == 4)
                        {
                            if (any.gameObject.activeSelf != true)
                                any.gameObject.SetActive(true);
                        }
                        else
                        {
                            if (any.gameObject.activeSelf == true)
                                any.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (i == 3)
                        {
                            if (any.gameObject.activeSelf != true)
                                any.gameObject.SetActive(true);
                        }
                        else
                        {
                            if (any.gameObject.activeSelf == true)
                                any.gameObject.SetActive(false);
                        }
                    }
                }

                Transform trans_DownEffectImageCyan = transform.Find("DownEffectImageCyan");
                if (trans_DownEffectImageCyan)
                    trans_DownEffectImageCyan.gameObject.SetActive(false);
            }
            else if (value == Color.cyan)
            {
                // For cyan, all four indexed overlays are hidden and the cyan underline is shown
                // instead. SetHandCardBCanBeSelected uses this for the HuChenghe choice.
                for (int i = 1; i < 5; i++)
                {
                    Transform any = this.transform.GetChild(i);
                    if (any.gameObject.activeSelf == true)
                        any.gameObject.SetActive(false);
                }

                Transform trans_DownEffectImageCyan = transform.Find("DownEffectImageCyan");
                if (trans_DownEffectImageCyan)
                    trans_DownEffectImageCyan.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// The setter stores the count and updates the badge. NumImage's sprite is
    /// pro.NumberSprites[cardNum], so pro must be set and the count must be below that array's
    /// length. Supply piles hide the badge only at 0 and then mark the pile with the red cross.
    /// Other positions hide it at 0 or 1, so a stack shows a number only from 2 up.
    /// </summary>
    public int CardNum
    {
        get
        {
            return cardNum;
        }
        set
        {
            // Negative counts are clamped to 0, so a decrement below zero still indexes sprite 0.
            if (value < 0)
                value = 0;
            Transform trans_NumImage = transform.Find("NumImage");
            Transform trans_ImageBg = transform.Find("ImageBg");
            // Any count of 1 or more first switches the badge on. The position-specific rules
            // below may then switch it off again, for example a Hand card set to 1.
            if (value >= 1)
            {
                trans_NumImage.gameObject.SetActive(true);
                trans_ImageBg.gameObject.SetActive(true);
            }
            cardNum = value;
            if (trans_NumImage)
                trans_NumImage.GetComponent<Image>().sprite = pro.NumberSprites[cardNum];
            if (warPosition == WarCardPosition.Cash || warPosition == WarCardPosition.Score ||
                    warPosition == WarCardPosition.Purchase)
            {
                // An empty supply pile shows destroyEffect with the smallRedCross sprite and
                // ImageAlph0 over it. SetBuyCardBCanBeSelected then keeps that pile unselectable
                // because cardNum is 0.
                if (value <= 0)
                {
                    trans_NumImage.gameObject.SetActive(false);
                    trans_ImageBg.gameObject.SetActive(false);
                    transform.Find("destroyEffect").gameObject.SetActive(true);
                    transform.Find("ImageAlph0").gameObject.SetActive(true);
                    transform.Find("destroyEffect").GetComponent<Image>().sprite = smallRedCross;
                }
            }
            else
            {
                // Outside supply piles a single card needs no number, so the badge and its
                // background are hidden at 0 or 1.
                if (value <= 1)
                {
                    trans_NumImage.gameObject.SetActive(false);
                    trans_ImageBg.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// 先知牌库中卡牌是否被选中
    /// </summary>
    public bool IsCardSelected
    {
        get
        {
            // Read by SelectAbandonCard, which scans every card in the harbinger root for a
            // current selection.
            return isCardSelected;
        }
        set
        {
            // Set by SelectAbandonCard for single selection and toggled by SelectSentryCard. Only
            // the flag changes here; the markers are switched by those callers.
            isCardSelected = value;
        }
    }

    /// <summary>
    /// 返回手牌是否可以被选中
    /// </summary>
    /// <returns></returns>
    public bool GetBCanBeSelected()
    {
        // OnClick reads this and ignores the click when it is false. Only the SetXxxBCanBeSelected
        // methods change the flag.
        return bCanBeSelected;
    }


    #region 根据卡牌所在位置及状态判断是否可以进行点击操作
    /// <summary>
    /// 设置点击状态
    /// </summary>
    /// <param name="handCardStatus"></param>
    public void SetHandCardBCanBeSelected(HandCardStatus handCardStatus = HandCardStatus.OutTurn)
    {
        //只能是ai或者玩家操作
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
            Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            // Outside Play and AI run modes no hand card can be clicked or dragged, whatever
            // status is passed in.
            bCanBeSelected = false;
            bCanDrag = false;
            Color = Color.clear;
            return;
        }
        //获取当前手牌id
        int cardcode = cardBean.cardcode;
        //根据O状态carStatus进行操作
        switch (handCardStatus)
        {
            // In the DaPai status, a player who holds an action card (CheckPlayerHasActionCard)
            // and has not reached isEndAction can use action cards only while actionNum > 0, and
            // Gold-type cards only once actionNum is 0 or less and buyNum > 0. Every other type is
            // cleared. After isEndAction, or with no action card at all, only Gold-type cards with
            // buyNum > 0 light up. Example: actionNum 1 and buyNum 1 make an action card green and
            // a Gold-type card clear.
            case HandCardStatus.DaPai:
                #region 也有可能是可以触发的牌
                //当前玩家如果没有行动牌
                bool flag_2 = Dominion_Data.Instance().CheckPlayerHasActionCard(Dominion_Data.Instance().NowActionUserid);
                //G起始手牌包含行动卡、国库、分数卡
                if (flag_2)
                {
                    //没有进入结束行动判断阶段
                    if (!Dominion_Data.Instance().isEndAction)
                    {
                        //打出行动卡需要有行动点
                        if (cardBean.cardtype == (int)CardType.Action)
                        {
                            //当前动作点数大于0可以出牌
                            if (Dominion_Data.Instance().actionNum > 0)
                            {
                                //可以进行点击
                                bCanBeSelected = true;
                                //可以拖拽
                                bCanDrag = true;
                                // Green plus drag lets the player drop the action card onto the
                                // play area; OnDrag accepts drags from hand in the DaPai status.
                                Color = Color.green;
                            }
                            //点数不大于0不可以出牌
                            else
                            {
                                //不可以被点击，不可以拖拽
                                bCanBeSelected = false;
                                bCanDrag = false;
                                Color = Color.clear;
                            }
                        }
                        //打出国库钻石需要行动点和买牌点大于0
                        else if (cardBean.cardtype == (int)CardType.Gold)
                        {
                            //行动点数为0且买牌数量大于0
                            if (Dominion_Data.Instance().actionNum <= 0 &&
                                Dominion_Data.Instance().buyNum > 0)
                            {
                                //可以进行点击
                                bCanBeSelected = true;
                                //可以进行拖拽
                                bCanDrag = true;
                                // A Gold-type card is offered only after the action points are
                                // spent, so treasure play comes after the action phase.
                                Color = Color.green;
                            }
                            //不满足条件
                            else
                            {
                                //不可以被点击，不可以拖拽
                                bCanBeSelected = false;
                                bCanDrag = false;
                                Color = Color.clear;
                            }
                        }
                        //什么也不发生
                        else
                        {
                            //不可以被点击，不可以拖拽
                            bCanBeSelected = false;
                            bCanDrag = false;
                            Color = Color.clear;
                        }
                    }
                    //已经进入了结束行动判断阶段
                    else
                    {
                        //可以购买牌并且是国库牌
                        if (Dominion_Data.Instance().buyNum > 0 && cardBean.cardtype == (int)CardType.Gold)
                        {
                            //可以进行点击
                            bCanBeSelected = true;
                            //可以进行拖拽
                            bCanDrag = true;
                            // Once isEndAction is set, action cards stay unavailable even if
                            // actionNum is above 0. Only Gold-type cards remain usable while
                            // buyNum > 0.
                            Color = Color.green;
                        }
                        //不是国库牌
                        else
                        {
                            //不可以被点击，不可以拖拽
                            bCanBeSelected = false;
                            bCanDrag = false;
                            Color = Color.clear;
                        }
                    }
                }
                //起始手牌没有包含行动卡等
                else
                {
                    //可以购买牌并且是国库牌
                    if (Dominion_Data.Instance().buyNum > 0 && cardBean.cardtype == (int)CardType.Gold)
                    {
                        //可以进行点击
                        bCanBeSelected = true;
                        //可以进行拖拽
                        bCanDrag = true;
                        // With no action card in the player's hand the action checks are skipped,
                        // and Gold-type cards depend only on buyNum.
                        Color = Color.green;
                    }
                    //不是国库牌
                    else
                    {
                        //不可以被点击，不可以拖拽
                        bCanBeSelected = false;
                        bCanDrag = false;
                        Color = Color.clear;
                    }
                }

                #endregion
                break;
            //护城河：选择护城河
            case HandCardStatus.HuChenghe:
                #region 护城河--选择护城河卡牌
                //只能选择护城河
                if (cardcode == (int)CardKind.Moat)
                {
                    // Only the Moat card code is selectable here, and it is highlighted cyan
                    // without drag. OnClick returns early for Hand cards while
                    // handCtrl.HandCardStatus is HuChenghe, so this choice is not acted on through
                    // OnClick.
                    bCanBeSelected = true;
                    bCanDrag = false;
                    Color = Color.cyan;
                }
                else
                {
                    bCanBeSelected = false;
                    bCanDrag = false;
                    Color = Color.clear;
                }
                #endregion
                break;
            case HandCardStatus.OutTurn:
                #region 其他玩家可能正在选择的过程中，在当前玩家的角度不能再做任何操作
                //玩家出牌卡牌状态=1不能进行任何操作
                bCanBeSelected = false;
                // OutTurn is the parameter's default, so calling the method without arguments
                // disables the card completely.
                bCanDrag = false;
                Color = Color.clear;
                #endregion
                break;
            case HandCardStatus.JiaChen:
                #region 因前置牌的玩家在选择一个或多个敌人--快速判断卡--玩家不执行任何操作
                //不能进行任何操作
                bCanBeSelected = false;
                // JiaChen also disables the card fully; the player waits while another choice is
                // being made.
                bCanDrag = false;
                Color = Color.clear;
                #endregion
                break;
            case HandCardStatus.QiPai:
                #region 地窖-官僚
                // When the executing card (zhixingCardCode) is Bureaucart, only Score-type cards
                // can be picked and dragged. Otherwise, as for Cellar, any hand card can be picked
                // for discarding and is tinted yellow.
                if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Bureaucart)
                {
                    if (cardBean.cardtype == (int)CardType.Score)
                    {
                        //官僚选择分数牌
                        bCanBeSelected = true;
                        //可以进行拖拽
                        bCanDrag = true;
                        Color = Color.yellow;
                    }
                    else
                    {
                        bCanBeSelected = false;
                        //不可以进行拖拽
                        bCanDrag = false;
                        Color = Color.clear;
                    }
                }
                else
                {
                    //地窖选择进行弃牌
                    bCanBeSelected = true;
                    //可以进行拖拽
                    bCanDrag = true;
                    Color = Color.yellow;
                }
                #endregion
                break;
            case HandCardStatus.WangZuo:
                #region 皇宫--选择行动牌打出
                if (cardBean.cardtype == (int)CardType.Action)
                {
                    // In WangZuo only action cards can be chosen. PlayCard then sends the chosen
                    // card's code with the Throneroom code instead of playing it normally.
                    bCanBeSelected = true;
                    bCanDrag = true;
                    Color = Color.green;
                }
                else
                {
                    bCanBeSelected = false;
                    bCanDrag = false;
                    Color = Color.clear;
                }
                #endregion
                break;
            case HandCardStatus.YiChu:
                #region 礼拜堂--选择进入弃牌区的卡牌--弃牌
                //最多可以继续弃掉几张牌
                bCanBeSelected = true;
                bCanDrag = true;
                Color = Color.red;
                #endregion
                break;
            case HandCardStatus.QianZhuang:
                #region 放贷人--选择进入弃牌区的卡牌--弃牌--只可选择铜币卡牌
                if (cardcode == (int)CardKind.Copper)
                {
                    // QianZhuang restricts the choice to the Copper card code, shown in red as a
                    // card to be removed.
                    bCanBeSelected = true;
                    bCanDrag = true;
                    Color = Color.red;
                }
                else
                {
                    bCanBeSelected = false;
                    bCanDrag = false;
                    Color = Color.clear;
                }
                #endregion
                break;
            case HandCardStatus.KuangKeng:
                #region 矿坑--选择进入弃牌区的卡牌--弃牌--选择国库卡牌
                if (cardBean.cardtype == (int)CardType.Gold)
                {
                    // KuangKeng accepts any Gold-type card rather than a single code.
                    bCanBeSelected = true;
                    bCanDrag = true;
                    Color = Color.red;
                }
                else
                {
                    bCanBeSelected = false;
                    bCanDrag = false;
                    Color = Color.clear;
                }
                #endregion
                break;
        }
    }
    /// <summary>
    /// 购买牌--柜台处
    /// </summary>
    /// <param name="BCanBeSelected"></param>
    public void SetBuyCardBCanBeSelected(bool BCanBeSelected)
    {
        //根据牌所在位置对逻辑进行选择
        //至能是AI或者玩家
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
            Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            // Unlike the hand version, this method never changes bCanDrag; supply cards are chosen
            // by clicking only.
            bCanBeSelected = false;
            Color = Color.clear;
            return;
        }
        //判断牌是否在牌堆区域
        //牌在现金区域
        if (parent.parent == anim.transCashRoot ||
            //牌在分数牌区域
            parent.parent == anim.transScoreRoot ||
            //牌在购买牌区域
            parent.parent == anim.transPurchaseRoot)
        {
            //判断牌堆上是否还有卡牌
            if (cardNum <= 0)
            {
                //不能被点击
                bCanBeSelected = false;
                //颜色选择透明色
                Color = Color.clear;
                // Only cards whose grandparent is the Cash, Score or Purchase root are affected,
                // and others keep their current state. An empty pile (cardNum 0 or less) returns
                // here before BCanBeSelected is looked at, so it stays clear even when the player
                // could afford it.
                return;
            }
            //有现金可以购买
            if (BCanBeSelected)
            {
                //可以被点击
                bCanBeSelected = true;
                //颜色为绿色
                Color = Color.green;
            }
            else
            {
                //不可以被点击
                bCanBeSelected = false;
                //颜色为透明
                Color = Color.clear;
            }
        }
    }
    /// <summary>
    /// 设置先知牌库中O能否被点击，是否需要高亮
    /// </summary>
    /// <param name="BCanBeSelected"></param>
    /// <param name="color"></param>
    public void SetHarCardBCanBeSelected(bool BCanBeSelected, Color color)
    {
        //不存在先知的情况
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
            Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            // Outside Play and AI modes the card is disabled even when it is not in the harbinger
            // root.
            bCanBeSelected = false;
            Color = Color.clear;
            return;
        }
        //如果不是先知牌库的牌

        if (parent.parent != anim.transHarbingerRoot)
        {
            // Cards outside the harbinger root keep their current state untouched, so the caller
            // can apply this to a mixed set of cards.
            return;
        }
        //先知牌库中的牌可以点击
        if (BCanBeSelected)
        {
            //可以被点击
            bCanBeSelected = true;
            //先知卡牌高亮颜色onClick（）
            Color = color;
        }
        //先知卡牌不可以点击
        else
        {
            //不可以被点击
            bCanBeSelected = false;
            // Unlike the selectable case, the caller's colour is ignored here and the card is
            // cleared.
            Color = Color.clear;
        }
    }
    #endregion
    /// <summary>
    /// 调用Dominion_FingerController组件中的方法/变量
    /// </summary>
    void Awake()
    {
        //获取游戏父物体Dominion_FingerController组件
        Dominion_FingerController fc = transform.parent.GetComponent<Dominion_FingerController>();
        //单击
        fc.onClick.AddListener(OnClick);
        //长按
        fc.onLongPress.AddListener(OnLongPress);
        //长按结束
        fc.onLongPressEnd.AddListener(OnLongPressEnd);
        //开始拖拽
        fc.onDragBegin.AddListener(OnDragBegin);
        //拖拽中
        fc.onDragAction = OnDrag;
        // The delegate stored in fc.onDragAction is the same instance that is registered, so the
        // controller can reach this card's drag handler both through that field and through the
        // event. Drag end and pointer enter and exit follow the same pattern.
        fc.onDrag.AddListener(fc.onDragAction);
        //拖拽结束
        fc.onDragEndAction = OnDragEnd;
        fc.onDragEnd.AddListener(fc.onDragEndAction);
        //指针进入
        fc.onPointerEnterAction = OnPointerEnter;
        fc.onPointerEnter.AddListener(fc.onPointerEnterAction);
        //指针离开
        fc.onPointerExitAction = OnPointerExit;
        // After the listeners are attached, parent is cached and the controllers are resolved.
        // anim, handCtrl, temp, har and pro are assigned only when a GameObject named Canvas
        // exists at Awake time, and the three area controllers are read from roots exposed by its
        // Dominion_Animation.
        fc.onPointerExit.AddListener(fc.onPointerExitAction);
        //获取Dominion_FingerController组件Transform对象
        parent = transform.parent;
        //获取游戏父体Canvas对象
        GameObject canvas = GameObject.Find("Canvas");
        //Canvas存在的情况下调用Dominion_Animation脚本
        if (canvas)
        {
            //获取Dominion_Animation组件
            anim = canvas.GetComponent<Dominion_Animation>();
            //手牌管理控制脚本组件
            handCtrl = anim.transHandRoot.GetComponent<Dominion_HandCardController>();
            //弃牌区管理控制脚本组件
            temp = anim.transTempRoot.GetComponent<Dominion_TempController>();
            //先知卡牌管理控制脚本组件
            har = anim.transHarbingerRoot.GetComponent<Dominion_HarbingerController>();
            //游戏流程控制脚本组件
            pro = canvas.GetComponent<Dominion_GameProcedure>();
        }
    }

    /// <summary>
    /// 鼠标指针进入目标区域
    /// 指针进入
    /// </summary>
    /// <param name="eventData"></param>
    void OnPointerEnter(PointerEventData eventData)
    {
        //如果卡牌不能被点击
        if (!bAnswerInput)
        {
            // Cards that were never activated show no hover detail.
            return;
        }

        // 如果已经在一条弹出消息窗口上了，就直接返回
        if (Dominion_Data.Instance().TimeoutFlag)
        {
            // While TimeoutFlag is set, hovering opens no detail view and does not retarget the
            // dragged card.
            return;
        }

        #region 手牌中的卡牌进入目标区域
        //当卡牌位置在手牌中时
        if (warPosition == WarCardPosition.Hand)
        {
            // The parent's sibling index is this card's slot in handCtrl.Positions. An index past
            // the end of the list means the layout has no slot for it yet, so nothing happens.
            if (parent.GetSiblingIndex() > handCtrl.Positions.Count - 1)
            {
                return;
            }
            //当鼠标指针覆盖时
            bool flag = ArrivePosition(transform.position, handCtrl.Positions[parent.GetSiblingIndex()]);
            //才弹出手牌详细的认证下划线
            if (flag)
            {
                // Detail is shown only when the card already rests at its slot, within 1 unit by
                // ArrivePosition, so a card still tweening into place does not open it. The
                // returned sequence is kept in seq.
                seq = handCtrl.ShowDetailCard(transform);
                float pointerDownPositionY = Dominion_FingerController.PointerDownPosition.y;
                if (eventData.dragging)
                {
                    float enterPositionY = eventData.pointerEnter.transform.position.y;
                    // rectTransY is the world y of the hand root's bottom edge: position.y plus
                    // rect.y, where rect.y is the bottom edge's offset from the pivot.
                    float rectTransY = anim.transHandRoot.position.y + anim.transHandRoot.GetComponent<RectTransform>().rect.y;
                    // The XOR is true when the press point and the entry point lie on opposite
                    // sides of that edge, and then DragCard is left unchanged. Example: root y 100
                    // and rect.y -80 put the edge at 20. Pressed at y 10 and entered at y 50 gives
                    // false ^ true, so the handler returns.
                    if (pointerDownPositionY > rectTransY ^ enterPositionY > rectTransY)
                    {
                        return;
                    }
                    // When both points are on the same side of the edge, the raycast hit under the
                    // pointer becomes the shared DragCard, so a drag that slides across the hand
                    // switches to the hovered card.
                    Dominion_FingerController.DragCard = eventData.pointerCurrentRaycast.gameObject;
                }
                else
                {
                    // Without a drag in progress, hovering alone makes this card the drag
                    // candidate.
                    Dominion_FingerController.DragCard = eventData.pointerCurrentRaycast.gameObject;
                }
            }
        }
        #endregion
        else if (warPosition == WarCardPosition.Window)
        {
            #region 弃牌区中的牌进入目标区域
            // Window cards need Play or AI mode, which the hand branch does not check.
            if (Dominion_Data.runMode != Dominion_RunMode.Play &&
                Dominion_Data.runMode != Dominion_RunMode.AI)
            {
                return;
            }
            if (parent.GetSiblingIndex() > temp.positions.Count - 1)
            {
                return;
            }
            // Same slot check as the hand branch, but against temp.positions.
            bool flag = ArrivePosition(transform.position, temp.positions[parent.GetSiblingIndex()]);
            if (flag)
            {
                seq = temp.ShowDetailCard(transform);
                float pointerDownPositionY = Dominion_FingerController.PointerDownPosition.y;
                if (eventData.dragging)
                {
                    float enterPositionY = eventData.pointerEnter.transform.position.y;
                    // The window branch measures against the same hand-root bottom edge as the
                    // hand branch, not the temp root's.
                    float rectTransY = anim.transHandRoot.position.y + anim.transHandRoot.GetComponent<RectTransform>().rect.y;
                    if (pointerDownPositionY > rectTransY ^ enterPositionY > rectTransY)
                    {
                        return;
                    }
                    Dominion_FingerController.DragCard = eventData.pointerCurrentRaycast.gameObject;
                }
                else
                {
                    Dominion_FingerController.DragCard = eventData.pointerCurrentRaycast.gameObject;
                }
            }
            #endregion
        }
        #region 先知卡牌区中的牌进入目标区域
        //在先知牌库中选择卡牌
        else if (warPosition == WarCardPosition.Harbinger)
        {
            //非玩家操作
            if (Dominion_Data.runMode != Dominion_RunMode.Play &&
                Dominion_Data.runMode != Dominion_RunMode.AI)
            {
                return;
            }
            //哨兵
            if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Sentry)
            {
                //下一张想要获取卡牌
                Dominion_FingerController.DragCard = transform.parent.gameObject;
                // With Sentry executing, hovering only makes this card's parent the drag target.
                // There is no slot check and no detail view, because OnDrag moves the parent
                // sideways.
                return;
            }
            //先驱
            else if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Harbinger)
            {
                // With Harbinger executing, hovering passes this card's sibling index to
                // har.HarFitterMove and skips the detail logic.
                har.HarFitterMove(parent.GetSiblingIndex());
                return;
            }
            // For other effects a harbinger card opens its enlarged view only when it rests at its
            // slot in har.positions.
            int index_0 = parent.GetSiblingIndex();
            if (index_0 > har.positions.Count - 1)
            {
                return;
            }
            bool flag_0 = ArrivePosition(transform.position, har.positions[index_0]);
            if (flag_0)
            {
                har.ShowHarCard(transform);
            }
        }
        #endregion
    }
    //判断张牌的位置是否重合
    public bool ArrivePosition(Vector3 position1, Vector3 position2)
    {
        //相距位置小于一个单位
        return UnityEngine.Vector3.SqrMagnitude(position1 - position2) < 1f;
    }
    //当鼠标指针离开目标区域
    void OnPointerExit(PointerEventData eventData)
    {
        // The exit handlers run only for activated cards, matching OnPointerEnter.
        if (!bAnswerInput)
        {
            return;
        }
        #region 手牌的卡牌离开目标区域
        if (warPosition == WarCardPosition.Hand)
        {
            // The hand hide tween gets an explicit 0.3 duration, while the window and harbinger
            // calls use their controller's default.
            handCtrl.HideDetailCard(transform, null, 0.3f);
        }
        #endregion
        #region 弃牌区牌进入离开区域
        else if (warPosition == WarCardPosition.Window)
        {
            temp.HideDetailCard(transform, null);
        }
        #endregion
        #region 先知牌库牌进入离开区域
        else if (warPosition == WarCardPosition.Harbinger)
        {
            har.HideDetailCard(transform, null);
        }
        #endregion
    }
    //当长按目标区域
    public void OnLongPress()
    {
        // Long press shows an enlarged preview only for activated cards.
        if (!bAnswerInput)
        {
            return;
        }
        //判断卡牌是否进入手牌
        if (warPosition != WarCardPosition.Cash && warPosition != WarCardPosition.Score &&
            warPosition != WarCardPosition.Purchase && warPosition != WarCardPosition.Shown)
        {
            // Only supply piles (Cash, Score, Purchase) and Shown cards get a preview; hand,
            // window and harbinger cards have their own detail views.
            return;
        }
        //获取Canvas组件
        GameObject canvas = GameObject.Find("Canvas");
        //游戏主画布不存在直接返回
        if (!canvas)
        {
            return;
        }
        //创建一个卡牌预制体对象
        GameObject instantiateCard = Instantiate(pro.GetCardPrefab(cardBean.cardenname));
        //卡牌预制体命名
        instantiateCard.name = cardBean.cardenname;
        //视野中卡牌预制体的位置
        instantiateCard.transform.SetParent(canvas.transform.Find("LargeCardRoot"), false);
        // The copy's count badge is hidden, and its size is forced to 382 by 580 whatever the
        // prefab's size.
        instantiateCard.transform.GetChild(0).Find("ImageBg").gameObject.SetActive(false);
        instantiateCard.transform.GetChild(0).Find("NumImage").gameObject.SetActive(false);
        instantiateCard.GetComponent<RectTransform>().sizeDelta = new Vector2(382f, 580f);
        // The instance is kept in largeCard so that OnLongPressEnd and OnApplicationPause can
        // destroy it.
        largeCard = instantiateCard;
        largeCard.transform.position = transform.position;
        //获取视野中的卡牌预制体尺寸
        Vector2 cardSize = largeCard.GetComponent<RectTransform>().rect.size;
        //获取卡牌预制体的本地尺寸
        Vector2 eventSize = GetComponent<RectTransform>().rect.size;

        // The preview starts on top of the card and is moved sideways by half its own width plus
        // half of this card's width, so the two sit edge to edge. Purchase cards whose sibling
        // index is a multiple of 5 (index 0, 5, 10 and so on) shift right; every other case shifts
        // left. Example: 382 and 120 wide gives an offset of 191 + 60 = 251.
        if (transform.parent.GetSiblingIndex() % 5 > 0 || warPosition != WarCardPosition.Purchase)
        {
            largeCard.transform.localPosition = new Vector3(largeCard.transform.localPosition.x - (Mathf.Abs(cardSize.x / 2f) + Mathf.Abs(eventSize.x / 2f)),
                    largeCard.transform.localPosition.y, 0f);
        }
        else
        {
            largeCard.transform.localPosition = new Vector3(largeCard.transform.localPosition.x + (Mathf.Abs(cardSize.x / 2f) + Mathf.Abs(eventSize.x / 2f)),
                    largeCard.transform.localPosition.y, 0f);
        }
        //保证卡牌显示位置在视野中心区域
        float num = 85f;
        // Vertical local position is clamped to plus or minus 85. Example: y = -140 becomes -85
        // and y = 40 is left as it is.
        if (Mathf.Abs(largeCard.transform.localPosition.y) > num)
        {
            // A positive y above the limit snaps to +85; anything else beyond it snaps to -85.
            if (largeCard.transform.localPosition.y > Mathf.Epsilon)
            {
                largeCard.transform.localPosition = new Vector3(largeCard.transform.localPosition.x, num, 0f);
            }
            else
            {
                largeCard.transform.localPosition = new Vector3(largeCard.transform.localPosition.x, -num, 0f);
            }
        }
    }
    //当长按目标区域结束后
    public void OnLongPressEnd()
    {
        // The preview this card created is destroyed first.
        if (largeCard != null)
        {
            //放大的牌
            Destroy(largeCard);
        }
        //获取Canvas组件
        GameObject canvas = GameObject.Find("Canvas");
        //游戏主画布不存在直接返回
        if (!canvas)
        {
            return;
        }
        //获取父物体LargeCardRoot下子物体正序循环
        if (canvas.transform.Find("LargeCardRoot").childCount > 0)
        {
            // Every remaining child of LargeCardRoot is destroyed as well, so previews left by
            // other cards are cleared too. Destroy is deferred to the end of the frame in Unity,
            // so the children can be iterated while they are queued for removal.
            foreach (Transform value in canvas.transform.Find("LargeCardRoot"))
            {
                Destroy(value.gameObject);
            }
        }
    }
    //点击目标区域
    public void OnClick()
    {
        //护城河选择阶段手牌不响应点击
        if (handCtrl.HandCardStatus == HandCardStatus.HuChenghe && warPosition == WarCardPosition.Hand)
        {
            // During the HuChenghe choice, clicks on hand cards are ignored before any other
            // check.
            return;
        }
        //如果卡牌当前不接受输入直接返回
        if (!bAnswerInput)
        {
            // The gates run in order: activation, selectability, isOpenInteraction, TimeoutFlag,
            // then run mode. Any one of them failing drops the click.
            return;
        }
        //卡牌不能被点击直接返回
        if (!GetBCanBeSelected())
        {
            return;
        }
        //不是玩家操作直接返回
        if (!Dominion_Data.Instance().isOpenInteraction)
        {
            return;
        }
        //时间在服务器返回推迟转用flag来控制卡牌是否能在Timeout区域
        if (Dominion_Data.Instance().TimeoutFlag)
        {
            return;
        }
        //非玩家操作直接返回
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
                Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            return;
        }
        //根据卡牌当前所处的位置进行操作
        switch (warPosition)
        {
            // Cards in these four positions ignore clicks entirely.
            case WarCardPosition.ThrowAway:
            case WarCardPosition.Shown:
            case WarCardPosition.Abandon:
            case WarCardPosition.Ready:
                return;
            //当玩家行动点大于0牌区卡牌可以被点击
            case WarCardPosition.Purchase:
            case WarCardPosition.Cash:
            case WarCardPosition.Score:
                #region 工匠、工坊、改建、矿坑、购买牌
                //工匠选择获得卡牌
                if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Artisan)
                {
                    // A supply click is read first by the executing card: Artisan gains through
                    // BuyCard's Artisan branch, Workshop sends a gain message, and Remodel or Mine
                    // sends a swap message. A normal purchase happens only when none of these
                    // applies and the hand is in DaPai, so while zhixingCardCode still holds one
                    // of these codes, clicks never buy.
                    BuyCard();
                }
                //工坊选择获得卡牌
                else if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Workshop)
                {
                    SendWorkshopMessage();
                }
                //改建和矿坑选择获取卡牌
                else if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Remodel ||
                Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Mine)
                {
                    //给服务器发送互动
                    SendCardBuyMessage();
                }
                else if (handCtrl.HandCardStatus == HandCardStatus.DaPai)
                {
                    //购买牌
                    BuyCard();
                }
                #endregion
                break;
            case WarCardPosition.Hand:
                // Hand cards are used by dragging, so a click on one does nothing here.
                break;
            //先知牌库
            case WarCardPosition.Harbinger:
                #region 选择先知牌库中的卡牌
                //哨兵选择卡牌设置
                if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Sentry)
                {
                    // Sentry clicks toggle this card's mark for the current sentry phase.
                    SelectSentryCard();
                }
                //先驱牌库中展示选中的卡牌
                else if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Harbinger)
                {
                    // With Harbinger executing, the click is passed to the harbinger controller
                    // with this card's parent.
                    har.ShowSelectedCard(parent);
                }
                else
                {
                    // Any other effect that fills the harbinger area uses single selection through
                    // SelectAbandonCard.
                    SelectAbandonCard();
                    break;
                }
                #endregion
                break;
            //弃牌区
            case WarCardPosition.Window:
                // Window card clicks go to HandleWindowCard, which checks interaction and run
                // mode.
                HandleWindowCard();
                break;
        }
    }


    /// <summary>
    /// 工坊选择卡牌后发送给服务器
    /// </summary>
    void SendWorkshopMessage()
    {
        //完成牌库区的操作改变功能牌状态
        handCtrl.HandCardStatus = HandCardStatus.DaPai;
        //扩展牌库的属性设置为白色
        anim.ClearBuyCardSelectStatus();
        //执行完牌库区的操作后构建服务器需要的数据
        JsonData jd = new JsonData();
        // The payload carries the chosen card's code and type under buycode and cardtype, plus the
        // Workshop code as cardcode so the server knows which effect is finishing.
        jd["buycode"] = cardBean.cardcode;
        jd["cardtype"] = cardBean.cardtype;
        jd["cardcode"] = (int)CardKind.Workshop;
        //给服务器发送互动数据
        NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(jd);
    }

    /// <summary>
    /// 改建、矿坑选择获得卡牌后发送给服务器
    /// </summary>
    void SendCardBuyMessage()
    {
        // cardAddGoldNum is reset to 0 before the swap message is built.
        Dominion_Data.Instance().cardAddGoldNum = 0;
        //扩展牌库的属性设置为白色
        anim.ClearBuyCardSelectStatus();
        //执行完牌库区的操作后构建服务器需要的数据
        JsonData jd = new JsonData();
        // yichucardcode is the card recorded earlier in cardGetCardCode, and maicardcode and
        // maicardtype describe the pile clicked now. cardcode carries the executing Remodel or
        // Mine code.
        jd["yichucardcode"] = Dominion_Data.Instance().cardGetCardCode;
        jd["maicardcode"] = cardBean.cardcode;
        jd["maicardtype"] = cardBean.cardtype;
        jd["cardcode"] = Dominion_Data.Instance().zhixingCardCode;
        //给服务器发送互动数据
        NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(jd);
    }

    //游戏暂停释放资源
    void OnApplicationPause(bool pause)
    {
        //暂停时如果有放大卡牌则执行销毁操作
        if (pause && largeCard != null)
        {
            // The preview is destroyed only when the app is paused, not when it resumes.
            Destroy(largeCard);
        }
    }
    /// <summary>
    /// 根据卡牌类型设置是否可激活操作
    /// </summary>
    public void ActivateCard()
    {
        // Activation lets the pointer handlers respond to this card.
        bAnswerInput = true;
        //只要不是下面几张卡牌，其余卡牌都可以拖拽进入弃牌区
        int cardcode = cardBean.cardcode;
        // Gardens, Estate, Duchy, Province and Curse are excluded; every other card code also gets
        // bCanPlayOut.
        if (cardcode != (int)CardKind.Gardens && cardcode != (int)CardKind.Estate && cardcode != (int)CardKind.Duchy
         && cardcode != (int)CardKind.Province && cardcode != (int)CardKind.Curse)
        {
            //拖拽功能牌进入弃牌区废弃状态
            bCanPlayOut = true;
        }
    }

    //开始拖拽
    void OnDragBegin()
    {
        // Drags start only for activated cards in Play or AI mode, with interaction open and
        // bCanDrag set by SetHandCardBCanBeSelected.
        if (!bAnswerInput)
        {
            return;
        }
        //时间在服务器返回推迟转用flag来控制卡牌是否能在Timeout区域
        if (!Dominion_Data.Instance().isOpenInteraction)
        {
            return;
        }
        //非玩家操作
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
                Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            return;
        }
        //牌的状态不能拖动直接返回
        if (!bCanDrag)
        {
            return;
        }
        //哨兵设置
        if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Sentry)
        {
            //在卡牌牌库中将卡牌移动到区域最后
            parent.SetAsLastSibling();
            RectTransform rectTransform = anim.transHarbingerRoot.GetComponent<RectTransform>();
            // fHalfPositionXForSentry is the local x of the harbinger root's horizontal centre:
            // width × (0.5 − pivot.x). Example: width 400 with pivot 0 gives 200, and with pivot 1
            // gives -200.
            float pivotX = rectTransform.pivot.x;
            //先知卡牌区域的X轴+卡牌在X轴的锚点绝对值小于一定数
            if (System.Math.Abs(pivotX - 0.5f) < float.Epsilon)
            {
                // A centred pivot puts the centre at local x 0, so the product is skipped.
                fHalfPositionXForSentry = 0f;
                return;
            }
            fHalfPositionXForSentry = rectTransform.rect.size.x * (0.5f - pivotX);
        }
    }

    //拖拽中
    void OnDrag(PointerEventData eventData)
    {
        // These checks repeat the drag-start gates against the shared static DragCard and the
        // controller's own bCanDrag, because the drag may have started on another card.
        if (!bAnswerInput)
        {
            return;
        }
        //非玩家操作直接返回
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
                Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            return;
        }
        //FingerController对象没有时直接返回
        if (Dominion_FingerController.DragCard == null)
        {
            return;
        }
        //不能拖拽直接返回
        if (!Dominion_FingerController.bCanDrag)
        {
            return;
        }
        //单帧移动过大直接返回
        if (eventData.delta.x > 128f || eventData.delta.y > 128f)
        {
            // A frame whose delta is over 128 pixels rightward or upward is dropped as a jump.
            // Large negative deltas are not filtered by this test.
            return;
        }
        //获取手牌的位置信息
        WarCardPosition warCardPosition = Dominion_FingerController.DragCard.GetComponent<Dominion_FingerController>().cardScript.warPosition;
        // The position comes from the DragCard's own card script, since after a stack split
        // DragCard is the copy and not this component.
        if (warCardPosition == WarCardPosition.Hand)
        {
            //根据卡牌的状态进行操作
            if (handCtrl.HandCardStatus != HandCardStatus.DaPai && handCtrl.HandCardStatus != HandCardStatus.QiPai &&
                handCtrl.HandCardStatus != HandCardStatus.YiChu && handCtrl.HandCardStatus != HandCardStatus.QianZhuang &&
                handCtrl.HandCardStatus != HandCardStatus.WangZuo && handCtrl.HandCardStatus != HandCardStatus.KuangKeng)
            {
                // Hand drags count only in the six statuses where hand cards can be played,
                // discarded, removed or chosen.
                return;
            }
            // Counts drag frames for hand drags; OnDragEnd resets it to 0 when it is 0 or 1.
            onDragUpdateCount++;
            float delta = eventData.delta.y;
            // When the pointer now moves upward (within 60° of straight up) after a mostly
            // horizontal previous frame (within 30° of the x axis either way), pressPosition moves
            // to the current point. The drag-out distance is then measured from where the upward
            // motion began. Example: previous delta (10, 1) is about 6° from right, so a frame of
            // (0, 8) resets the press point.
            if (delta > 0f && !(Dominion_FingerController.dragDelta == Vector2.zero) && Vector2.Angle(eventData.delta, Vector2.up) < 60f)
            {
                float x = Vector2.Angle(Dominion_FingerController.dragDelta, Vector2.right);
                //小于不可以大于多少
                if (x < 30f || x > 150f)
                {
                    Dominion_FingerController.pressPosition = eventData.position;
                }
            }
            
            // Once dragged out of the hand, the card follows the pointer unless it crosses back
            // below the hand line.
            if (Dominion_FingerController.bDragOut)
            {
                #region 卡牌放回手牌的操作
                //卡牌位置小于一定限制
                if (eventData.position.y < Dominion_HandCardController.CELL_SIZE.y && eventData.position.y - eventData.delta.y >= Dominion_HandCardController.CELL_SIZE.y)
                {
                    // The test is true only on the frame the pointer crosses downward past
                    // CELL_SIZE.y. The card then tweens back to DragStartPosition in 0.2 s, and
                    // pressPosition resets so a new drag-out must cover the full distance again.
                    Dominion_FingerController.DragCard.transform.DOMove(Dominion_FingerController.DragStartPosition, 0.2f).OnComplete(delegate ()
                    {
                        // If the drag had split a stack, the hand slot with the copy's name gets
                        // its CardNum raised by one, the copy is destroyed and the drag state is
                        // reset.
                        if (Dominion_FingerController.CreatNewCard)
                        {
                            Dominion_FingerController.CreatNewCard = false;
                            foreach (object obj in handCtrl.transform)
                            {
                                Transform transform = (Transform)obj;
                                if (transform.name == Dominion_FingerController.CopyCard.name)
                                {
                                    transform.GetComponentInChildren<Dominion_Card>().CardNum++;
                                    break;
                                }
                            }
                            GameObject.Destroy(Dominion_FingerController.CopyCard);
                            Dominion_FingerController.ResetDrag();
                        }
                    }
                    );
                    Dominion_FingerController.pressPosition = eventData.position;
                }
                //卡牌跟随指针移动
                else
                {
                    Dominion_FingerController.DragCard.transform.position = eventData.position;
                }
                #endregion
            }
            else
            {
                #region 卡牌拖出手牌区
                // Before the card leaves the hand, the squared distance from pressPosition must
                // exceed getCardDragSqrLength.
                Vector2 vector = eventData.position - Dominion_FingerController.pressPosition;
                float n = Vector3.SqrMagnitude(vector);
                //卡牌放置的位置大于设置位置
                if (n > Dominion_FingerController.getCardDragSqrLength)
                {
                    // |x| < 1.73 × y keeps the motion inside a cone of about 60° either side of
                    // straight up, since tan 60° ≈ 1.73. Example: (50, 40) passes because 50 <
                    // 69.2, while (80, 40) does not.
                    if (Mathf.Abs(vector.x) < vector.y * 1.73f)
                    {
                        // The previous frame's position must still be inside the threshold, so the
                        // drag-out step runs only on the frame the boundary is crossed.
                        float n2 = Vector3.SqrMagnitude(eventData.position - eventData.delta - Dominion_FingerController.pressPosition);
                        if (n2 <= Dominion_FingerController.getCardDragSqrLength)
                        {
                            Dominion_FingerController.bDragOut = true;
                            // The face to work with is handCtrl's "front" child when there is one,
                            // otherwise the DragCard's own "front".
                            Transform transform = (handCtrl.transform.Find("front") == null) ? Dominion_FingerController.DragCard.transform.Find("front") : handCtrl.transform.Find("front");
                            if (transform == null)
                            {
                                return;
                            }
                            Dominion_Card component = transform.GetComponent<Dominion_Card>();
                            if (component == null)
                            {
                                return;
                            }
                            int cardNum = component.cardNum;
                            // A single card is moved under the pointer itself. Raycasts are
                            // switched off so the card does not block hover on what lies beneath,
                            // and the detail view closes in 0.1 s.
                            if (cardNum <= 1)
                            {
                                Dominion_FingerController.DragCard.transform.position = eventData.position;
                                Dominion_FingerController.SetRayCastsFalse();
                                handCtrl.HideDetailCard(transform, delegate
                                {
                                }, 0.1f);
                            }
                            else
                            {
                                // From a stack of two or more, a new hand card named after the
                                // stack's parent is made draggable and becomes both CopyCard and
                                // DragCard. The original stays in the hand; the copy is merged
                                // back if the drag returns.
                                Dominion_FingerController.CreatNewCard = true;
                                handCtrl.HideDetailCard(transform, null, 0.1f);
                                Dominion_FingerController.SetRayCastsFalse();
                                GameObject handCard = anim.GetHandCard(transform.parent.name, WarCardPosition.Hand);
                                handCard.GetComponentInChildren<Dominion_Card>().bCanDrag = true;
                                Dominion_FingerController.CopyCard = (Dominion_FingerController.DragCard = handCard);
                                // The copy is placed at the original press position, not the
                                // current pointer position.
                                Dominion_FingerController.DragCard.transform.position = eventData.pressPosition;
                            }
                        }
                    }
                }
                #endregion
            }
            // This frame's delta is kept so the next frame can compare directions.
            Dominion_FingerController.dragDelta = eventData.delta;
        }
        #region 弃牌区
        //位置在弃牌区
        else if (warCardPosition == WarCardPosition.Window)
        {
            // Window drags use generalHandCardStatus, which PlayCallback sets from the played
            // card, and only in the four discard or remove statuses.
            if (handCtrl.generalHandCardStatus == HandCardStatus.QiPai || handCtrl.generalHandCardStatus == HandCardStatus.YiChu ||
                handCtrl.generalHandCardStatus == HandCardStatus.QianZhuang || handCtrl.generalHandCardStatus == HandCardStatus.KuangKeng)
            {
                //进入到弃牌区
                float delta = eventData.delta.y;
                // A downward frame whose direction turns more than 30° away from the previous
                // delta restarts the distance measurement at the current point.
                if (delta < 0f)
                {
                    float num2 = Vector2.Angle(eventData.delta, Dominion_FingerController.dragDelta);
                    float n = 30f;
                    if (num2 > n)
                    {
                        Dominion_FingerController.pressPosition = eventData.position;
                    }
                }
                if (Dominion_FingerController.bDragOut)
                {
                    // A dragged-out window card that crosses back up past the line one cell below
                    // the temp root tweens home and resets the drag when the tween completes.
                    if (eventData.position.y > temp.transform.position.y - Dominion_HandCardController.CELL_SIZE.y && eventData.position.y - eventData.delta.y <= temp.transform.position.y - Dominion_HandCardController.CELL_SIZE.y)
                    {
                        Dominion_FingerController.DragCard.transform.DOMove(Dominion_FingerController.DragStartPosition, 0.2f, false).OnComplete(Dominion_FingerController.ResetDrag);
                        Dominion_FingerController.pressPosition = eventData.position;
                    }
                    else
                    {
                        Dominion_FingerController.DragCard.transform.position = eventData.position;
                    }
                }
                else
                {
                    #region 弃牌区放快牌的操作
                    Vector2 vector2 = eventData.position - Dominion_FingerController.pressPosition;
                    float sqrMagnitude = Vector3.SqrMagnitude(vector2);
                    //不符合的打牌规则返回
                    if (sqrMagnitude > Dominion_FingerController.getCardDragSqrLength)
                    {
                        // This mirrors the hand check downward: |x| < −1.73 × y keeps the motion
                        // within about 60° of straight down. Example: (30, −40) passes, while (30,
                        // 40) fails because −y is negative.
                        if (Mathf.Abs(vector2.x) < -vector2.y * 1.73f)
                        {
                            float sqrMagnitude2 = Vector3.SqrMagnitude(eventData.position - eventData.delta - Dominion_FingerController.pressPosition);
                            if (sqrMagnitude2 <= Dominion_FingerController.getCardDragSqrLength)
                            {
                                Dominion_FingerController.bDragOut = true;
                                // The face is searched on the DragCard, then in the temp root,
                                // then in the top animation root, and the handler gives up if none
                                // is found.
                                Transform transform = Dominion_FingerController.DragCard.transform.Find("front");
                                if (transform == null)
                                {
                                    transform = temp.transform.Find("front");
                                }
                                if (transform == null)
                                {
                                    transform = anim.transTopAnimationRoot.Find("front");
                                }
                                if (transform == null)
                                {
                                    return;
                                }
                                Dominion_FingerController.DragCard.transform.position = eventData.position;
                                Dominion_FingerController.SetRayCastsFalse();
                                // The window card's detail is closed through
                                // handCtrl.HideDetailCard, the same call the hand path uses.
                                handCtrl.HideDetailCard(transform, delegate
                                {
                                }, 0.1f);
                            }
                        }
                    }
                    #endregion
                }
                Dominion_FingerController.dragDelta = eventData.delta;
            }
        }
        #endregion
        #region 先知卡牌区
        //哨兵牌库中拖动卡牌
        if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Sentry)
        {
            //获取拖拽前的X轴位置
            float x = parent.localPosition.x;
            // This block sits outside the position checks, so it runs whenever Sentry is
            // executing. The dragged parent moves only along x by the pointer's delta.
            parent.position += Vector3.right * eventData.delta.x;
            float localPosX = parent.localPosition.x;
            // When the dragged card crosses the centre line leftward, the card at child 0 (the
            // other sentry card, since OnDragBegin moved this one last) slides to positions[1].
            // Crossing rightward sends it to positions[0]. Example: centre 0 and old x 10 becoming
            // −5 counts as a leftward crossing. positions needs at least two entries.
            if (x >= fHalfPositionXForSentry && localPosX < fHalfPositionXForSentry)
            {
                Transform transform = anim.transHarbingerRoot.GetChild(0);
                List<Vector3> positions = anim.transHarbingerRoot.GetComponent<Dominion_HarbingerController>().positions;
                if (!ArrivePosition(transform.position, positions[1]))
                {
                    transform.DOMove(positions[1], 0.2f, false);
                }
            }
            else if (x <= fHalfPositionXForSentry && localPosX > fHalfPositionXForSentry)
            {
                Transform transform = anim.transHarbingerRoot.GetChild(0);
                List<Vector3> positions = anim.transHarbingerRoot.GetComponent<Dominion_HarbingerController>().positions;
                if (!ArrivePosition(transform.position, positions[0]))
                {
                    transform.DOMove(positions[0], 0.2f, false);
                }
            }
        }
        #endregion
    }
    //结束对目标区域拖拽
    void OnDragEnd(PointerEventData eventData)
    {
        //如桌在这个区域操作无效直接返回到手牌初始位置
        if (!bAnswerInput)
        {
            // An inactive card still resets the shared drag so no drag state is left behind.
            Dominion_FingerController.ResetDrag();
            return;
        }
        //非玩家操作直接返回
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
                Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            // In other run modes the drag state is left as it is.
            return;
        }
        //FingerController对象没有时直接返回
        if (Dominion_FingerController.DragCard == null)
        {
            Dominion_FingerController.ResetDrag();
            return;
        }
        //获取手牌的位置信息
        WarCardPosition warCardPosition = Dominion_FingerController.DragCard.GetComponent<Dominion_FingerController>().cardScript.warPosition;
        //手牌拖拽情况
        if (warCardPosition == WarCardPosition.Hand)
        {
            //根据卡牌的状态进行操作
            if (handCtrl.HandCardStatus != HandCardStatus.DaPai && handCtrl.HandCardStatus != HandCardStatus.QiPai &&
                handCtrl.HandCardStatus != HandCardStatus.YiChu && handCtrl.HandCardStatus != HandCardStatus.QianZhuang &&
                handCtrl.HandCardStatus != HandCardStatus.WangZuo && handCtrl.HandCardStatus != HandCardStatus.KuangKeng)
            {
                // Outside the six hand-play statuses the drag is cancelled and the card is
                // restored.
                Dominion_FingerController.ResetDrag();
                return;
            }

            if (onDragUpdateCount <= 1)
            {
                onDragUpdateCount = 0;
            }

            //如果成功拖拽出手牌区
            if (Dominion_FingerController.bDragOut)
            {
                // A release below CELL_SIZE.y sends the card home and merges any split copy back
                // into its stack. bDragOut is cleared at once, while ResetDrag waits for the tween
                // to finish.
                if (eventData.position.y < Dominion_HandCardController.CELL_SIZE.y)
                {
                    //卡牌返回手牌准备状态
                    Dominion_FingerController.DragCard.transform.DOMove(Dominion_FingerController.DragStartPosition, 0.2f).OnComplete(
                        delegate ()
                    {
                        if (Dominion_FingerController.CreatNewCard)
                        {
                            Dominion_FingerController.CreatNewCard = false;
                            foreach (object obj in handCtrl.transform)
                            {
                                Transform transform = (Transform)obj;
                                if (transform.name == Dominion_FingerController.CopyCard.name)
                                {
                                    transform.GetComponentInChildren<Dominion_Card>().CardNum++;
                                    break;
                                }
                            }
                            GameObject.Destroy(Dominion_FingerController.CopyCard);
                        }
                        Dominion_FingerController.ResetDrag();
                    });
                    Dominion_FingerController.bDragOut = false;
                    return;
                }
                //获取正面卡牌
                Transform front = Dominion_FingerController.DragCard.transform.Find("front");
                // The DragCard's own face is preferred here, the reverse of the lookup order in
                // OnDrag. handCtrl.GetCardToFinger then handles the drop with this card's parent
                // and the event.
                if (front == null)
                    front = handCtrl.transform.Find("front");
                //打出的卡牌--传入了手牌内手牌物体与父物体
                handCtrl.GetCardToFinger(front, parent, eventData);
                Dominion_FingerController.bDragOut = false;
            }
            else
            {
                //手牌区的手牌再复位到初始状态
                Dominion_FingerController.ResetDrag();
            }
        }
        #region 弃牌区拖拽
        //弃牌区拖拽
        else if (warCardPosition == WarCardPosition.Window)
        {
            //只有下面几种操作才会拖拽到牌区
            if (handCtrl.generalHandCardStatus == HandCardStatus.QiPai || handCtrl.generalHandCardStatus == HandCardStatus.YiChu ||
                handCtrl.generalHandCardStatus == HandCardStatus.QianZhuang || handCtrl.generalHandCardStatus == HandCardStatus.KuangKeng)
            {
                if (Dominion_FingerController.bDragOut)
                {
                    //牌位置大于弃牌区 && 牌的大概区域不在弃牌区
                    if (eventData.position.y > temp.transform.position.y - Dominion_HandCardController.CELL_SIZE.y)
                    {
                        Dominion_FingerController.DragCard.transform.DOMove(Dominion_FingerController.DragStartPosition, 0.2f, false);
                        Dominion_FingerController.bDragOut = false;
                        Dominion_FingerController.ResetDrag();
                        return;
                    }
                    //获取拖拽卡牌
                    Transform transform = Dominion_FingerController.DragCard.transform.Find("front");
                    //拖拽卡牌不存在
                    if (transform == null)
                    {
                        // The same three-step face lookup as in OnDrag decides which card
                        // temp.PutCardBackToHand returns to the hand.
                        transform = temp.transform.Find("front");
                    }
                    //弃牌区卡牌不存在
                    if (transform == null)
                    {
                        transform = anim.transTopAnimationRoot.Find("front");
                    }
                    //将指定的卡牌放回手牌
                    temp.PutCardBackToHand(transform, null);
                    Dominion_FingerController.bDragOut = false;
                }
                else
                {
                    Dominion_FingerController.ResetDrag();
                }
            }
        }
        #endregion

        #region 哨兵拖拽
        if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Sentry)
        {
            //获取先知容器牌区位置
            List<Vector3> positions = anim.transHarbingerRoot.GetComponent<Dominion_HarbingerController>().positions;
            // On release, each sentry card snaps to the slot on its side of the centre line, and
            // its sibling order is set to match: positions[1] with last sibling and positions[0]
            // with first sibling, so child 0 stays the left slot.
            if (parent.localPosition.x > fHalfPositionXForSentry)
            {
                parent.DOMove(positions[1], 0.2f, false).OnComplete(delegate
                {
                    parent.SetAsLastSibling();
                });
            }
            else if (parent.localPosition.x < fHalfPositionXForSentry)
            {
                parent.DOMove(positions[0], 0.2f, false).OnComplete(delegate
                {
                    parent.SetAsFirstSibling();
                });
            }
            else if (eventData.delta.x > 0f)
            {
                // Released exactly on the centre line, the last frame's direction decides: a
                // rightward delta goes to positions[0] and anything else to positions[1].
                parent.DOMove(positions[0], 0.2f, false).OnComplete(delegate
                {
                    parent.SetAsFirstSibling();
                });
            }
            else
            {
                parent.DOMove(positions[1], 0.2f, false).OnComplete(delegate
                {
                    parent.SetAsLastSibling();
                });
            }
        }
        #endregion
    }
    //打出卡牌
    public void PlayCard()
    {
        //不是AI操作直接返回
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
                Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            // Plays need Play or AI mode and open interaction. The card data is taken from the
            // shared DragCard, so the method works for a stack copy as well.
            return;
        }
        //没有时间推迟直接返回
        if (!Dominion_Data.Instance().isOpenInteraction)
        {
            return;
        }
        //获取卡牌信息
        CardBean copyCardBean = Dominion_FingerController.DragCard.GetComponentInChildren<Dominion_Card>().cardBean;
        //获取手牌控制对象
        Dominion_HandCardController handCtrl = anim.handCtrl;
        //卡牌状态WangZuo王座--向服务器发送互动信息
        if (handCtrl.HandCardStatus == HandCardStatus.WangZuo)
        {
            // In WangZuo the BuFaDongJiNeng button is removed. The play animation then runs, and
            // when it ends the drag resets and the chosen card's code is sent as wangzuocardcode
            // with the Throneroom code.
            transform.root.Find("UIRoot").GetComponent<Dominion_UIRootController>().DeleteOneButton(Buttons.BuFaDongJiNeng);
            transform.root.GetComponent<Dominion_Animation>().DaPai(Dominion_FingerController.DragCard, delegate
            {
                Dominion_FingerController.ResetDrag();
                JsonData jd = new JsonData();
                jd["wangzuocardcode"] = copyCardBean.cardcode;
                jd["cardcode"] = (int)CardKind.Throneroom;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(jd);
            });
        }
        else if ((Dominion_Data.Instance().actionNum > 0 &&
            //只能是行动牌
            (copyCardBean.cardtype == (int)CardType.Action)) ||
            copyCardBean.cardtype == (int)CardType.Gold)
        {
            //关闭按钮区域
            transform.root.Find("UIRoot").GetComponent<Dominion_UIRootController>().ChangeButtons();
            // An action card with actionNum > 0, or any Gold-type card whatever actionNum is, goes
            // through the play animation and then to PlayCardCallback. The buttons are cleared
            // first.
            transform.root.GetComponent<Dominion_Animation>().DaPai(Dominion_FingerController.DragCard, delegate
            {
                Dominion_FingerController.ResetDrag();
                //打出卡牌的回调
                PlayCardCallback(copyCardBean.cardcode);
            });
        }
        else
        {
            //不能打出此牌
            Dominion_FingerController.ResetDrag();
            // Every other case cancels the drag and shows a message.
            CommonFunc.ShowMessage("无法打出此卡");
        }
    }

    /// <summary>
    /// 打出卡牌的回调
    /// </summary>
    /// <param name="cardcode"></param>
    public static void PlayCardCallback(int cardcode)
    {
        //不是玩家操作直接返回
        if (!Dominion_Data.Instance().isOpenInteraction)
        {
            return;
        }
        // zhixingCardCode is stored before anything else. The click, hover and drag handlers all
        // branch on this shared value to tell which effect is in progress.
        Dominion_Data.Instance().zhixingCardCode = cardcode;
        // The controllers are looked up again from the Canvas, because this static method has no
        // instance fields to use.
        Dominion_Animation component = GameObject.Find("Canvas").GetComponent<Dominion_Animation>();
        Dominion_HandCardController handCtrl = component.handCtrl;
        //地窖需要弃牌
        if (cardcode == (int)CardKind.Cellar)
        {
            // generalHandCardStatus is mapped first: Cellar to QiPai, Chapel and Remodel to YiChu,
            // Moneylender to QianZhuang, Mine to KuangKeng, and every other code to OutTurn. The
            // Poacher and Artisan cases below overwrite it again.
            handCtrl.generalHandCardStatus = HandCardStatus.QiPai;
        }
        else if (cardcode == (int)CardKind.Chapel || cardcode == (int)CardKind.Remodel)
        {
            handCtrl.generalHandCardStatus = HandCardStatus.YiChu;
        }
        else if (cardcode == (int)CardKind.Moneylender)
        {
            handCtrl.generalHandCardStatus = HandCardStatus.QianZhuang;
        }
        else if (cardcode == (int)CardKind.Mine)
        {
            handCtrl.generalHandCardStatus = HandCardStatus.KuangKeng;
        }
        else
        {
            handCtrl.generalHandCardStatus = HandCardStatus.OutTurn;
        }
        //对打出的卡牌进一步了解
        switch ((CardKind)cardcode)
        {
            //Dominion牌库地窖→手卡选择丢弃→弃牌时完成操作，放在弃牌区
            case CardKind.Cellar:
                // Cellar allows 1000 selections, which is in practice no limit. The temp count is
                // zeroed, the QueRenQiDiao button is shown, and the hand and temp masks are
                // switched on.
                handCtrl.HandCardStatus = HandCardStatus.QiPai;
                //看到的是不能选择当前卡
                Dominion_Data.Instance().canSelectCardNum = 1000;
                //弃牌区牌的数量=0
                component.transTempRoot.GetComponent<Dominion_TempController>().tempCardCount = 0;
                component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenQiDiao);
                //关闭张牌的亮度
                component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeHandAndTempMaskImgActive(true);
                break;
            //Dominion牌库教堂可以进入弃牌区的卡牌
            case CardKind.Chapel:
                //用作弃牌区弃牌数量计算
                Dominion_Data.Instance().canSelectCardNum = 4;
                //当前出现在弃牌区中卡牌=0
                component.transTempRoot.GetComponent<Dominion_TempController>().tempCardCount = 0;
                //卡牌状态为可弃牌
                handCtrl.HandCardStatus = HandCardStatus.YiChu;
                //玩家前端操作赋值
                component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenYiChu);
                component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeHandAndTempMaskImgActive(true);
                break;
            //Dominion牌库护城河 打出卡牌又抽两牌
            case CardKind.Moat:
                // Cards with no client-side choice set OutTurn and send their own code with null
                // arguments and -1.
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库先驱
            case CardKind.Harbinger:
                Dominion_Data.Instance().isNeedSelectCard = false;
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.商人
            case CardKind.Merchant:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.封臣
            case CardKind.Vassal:
                // Vassal is sent with the negated card code, and the message goes out before the
                // status changes.
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(-cardcode, null, null, null, -1);
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                break;
            //Dominion牌库.村庄
            case CardKind.Village:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.工坊牌可以选择获得卡牌
            case CardKind.Workshop:
                //刷新购买的牌
                component.RefreshBuyCardForGameCard(4);
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                break;
            //Dominion牌库.官僚
            case CardKind.Bureaucart:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.花园
            case CardKind.Gardens:
                // Gardens has no action when played here.
                break;
            //Dominion牌库.民兵
            case CardKind.Militia:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.放贷人
            case CardKind.Moneylender:
                //手牌中存在铜币
                if (Dominion_Data.Instance().CheckPlayerHasCopperCard(Dominion_Data.Instance().NowActionUserid))
                {
                    //能选的牌只有一张
                    Dominion_Data.Instance().canSelectCardNum = 1;
                    //暂存区牌数量设置为=0
                    component.transTempRoot.GetComponent<Dominion_TempController>().tempCardCount = 0;
                    //放贷人选择是否丢弃
                    handCtrl.HandCardStatus = HandCardStatus.QianZhuang;
                    //玩家前端操作赋值
                    component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenYiChu);
                    // With a Copper in hand, Moneylender lets the player pick exactly one card in
                    // the QianZhuang status, which accepts only Copper.
                    component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeHandAndTempMaskImgActive(true);
                }
                else
                {
                    // Without a Copper, the result is sent at once with isremove 0, so the player
                    // makes no choice.
                    handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                    JsonData jd = new JsonData();
                    jd["isremove"] = 0;
                    jd["cardcode"] = (int)CardKind.Moneylender;
                    NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(jd);
                }
                break;
            //Dominion牌库.偷猎者
            case CardKind.Poacher:
                // addnum is the value from CheckNumberOfCardsNumEquelZero, and the discard count
                // is then capped by hand size.
                int addnum = Dominion_Data.Instance().CheckNumberOfCardsNumEquelZero();
                //如果有需要丢掉的牌
                if (addnum > 0)
                {
                    Dominion_Data.Instance().canSelectCardNum = addnum;
                    // For a repeated Throne Room play (iswangzuo and not islastwangzuocard) or
                    // isjiachenplay, the cap is the whole hand. Otherwise it is the hand size
                    // minus one.
                    if ((!Dominion_Data.Instance().islastwangzuocard && Dominion_Data.Instance().iswangzuo) ||
                    Dominion_Data.Instance().isjiachenplay)
                    {
                        if (addnum > Dominion_Data.Instance().NowActionPlayerData.handCardList.Count)
                        {
                            //修改成手牌数量
                            Dominion_Data.Instance().canSelectCardNum = Dominion_Data.Instance().NowActionPlayerData.handCardList.Count;
                        }
                    }
                    else if (addnum > Dominion_Data.Instance().NowActionPlayerData.handCardList.Count - 1)
                    {
                        // Example: addnum 3 with 3 cards in hand on a normal play gives a cap of
                        // 2.
                        Dominion_Data.Instance().canSelectCardNum = Dominion_Data.Instance().NowActionPlayerData.handCardList.Count - 1;
                    }

                    // A cap of exactly 0 sends the result without asking for discards.
                    if (Dominion_Data.Instance().canSelectCardNum == 0)
                    {
                        NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                    }
                    else
                    {
                        //显示需要丢弃牌的数量
                        CommonFunc.ShowMessage(string.Format("请弃掉{0}张手牌", Dominion_Data.Instance().canSelectCardNum));
                        //此时弃牌区的牌数量=0
                        component.transTempRoot.GetComponent<Dominion_TempController>().tempCardCount = 0;
                        //状态设置在丢弃当前区域手牌内牌
                        handCtrl.generalHandCardStatus = HandCardStatus.QiPai;
                        // Discarding puts both the per-hand and the general status into QiPai, so
                        // hand and window drags both accept the choice.
                        handCtrl.HandCardStatus = HandCardStatus.QiPai;
                        component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenQiDiao);
                        component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeHandAndTempMaskImgActive(true);
                    }
                }
                else
                {
                    handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                    NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                }
                break;
            //Dominion牌库.改建的牌可以进入弃牌区
            case CardKind.Remodel:
                int num2 = 1;
                // Remodel needs more than num2 cards in hand: 1 normally, 0 when repeated by
                // Throne Room or under isjiachenplay. Example: a normal play with 1 card in hand
                // sends at once and skips the choice.
                if ((!Dominion_Data.Instance().islastwangzuocard && Dominion_Data.Instance().iswangzuo) ||
                Dominion_Data.Instance().isjiachenplay)
                {
                    num2 = 0;
                }
                //玩家手牌数少于手牌便不可丢弃
                if (Dominion_Data.Instance().NowActionPlayerData.handCardList.Count <= num2)
                {
                    handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                    NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                }
                else
                {
                    //可以选择的卡牌数量设置成1张
                    Dominion_Data.Instance().canSelectCardNum = 1;
                    //此时丢进弃牌区牌的数量
                    component.transTempRoot.GetComponent<Dominion_TempController>().tempCardCount = 0;
                    // Otherwise exactly one card is chosen in the YiChu status. The gain message
                    // follows through SendCardBuyMessage once a pile is clicked.
                    handCtrl.HandCardStatus = HandCardStatus.YiChu;
                    //前端操作区的按钮
                    component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenYiChu);
                    component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeHandAndTempMaskImgActive(true);
                }
                break;
            //Dominion牌库.铁匠
            case CardKind.Smithy:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.王座
            case CardKind.Throneroom:
                // Throne Room offers a choice only when the player holds more than num action
                // cards: 1 normally, 0 when repeated or under isjiachenplay.
                int num = 1;
                if ((!Dominion_Data.Instance().islastwangzuocard && Dominion_Data.Instance().iswangzuo) ||
                Dominion_Data.Instance().isjiachenplay)
                {
                    num = 0;
                }
                // Example: 2 action cards on a normal play exceed 1, so the status becomes WangZuo
                // and the BuFaDongJiNeng button appears.
                if (Dominion_Data.Instance().CheckPlayerHasActionCardCount(Dominion_Data.Instance().NowActionUserid) > num)
                {
                    component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.BuFaDongJiNeng);
                    component.handCtrl.HandCardStatus = HandCardStatus.WangZuo;
                }
                else
                {
                    // Failing that, isjiachenplay with at least one action card still enters
                    // WangZuo. Any other case sends the card immediately.
                    if (Dominion_Data.Instance().isjiachenplay && Dominion_Data.Instance().CheckPlayerHasActionCardCount(Dominion_Data.Instance().NowActionUserid) > 0)
                    {
                        component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.BuFaDongJiNeng);
                        component.handCtrl.HandCardStatus = HandCardStatus.WangZuo;
                    }
                    else
                    {
                        handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                        NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                    }
                }
                break;
            //Dominion牌库.强盗
            case CardKind.Bandit:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.议事厅
            case CardKind.Councilroom:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.节日
            case CardKind.Festival:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.实验室
            case CardKind.Laboratory:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.图书馆
            case CardKind.Library:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                //预备区牌数量+已丢弃的牌数
                int num3 = Dominion_Data.Instance().NowActionPlayerData.readyCardList.Count + Dominion_Data.Instance().NowActionPlayerData.abandonCardList.Count;
                // Library draws toward 8 cards in hand, or 7 when repeated or under isjiachenplay.
                int num4 = 8;
                if (!Dominion_Data.Instance().islastwangzuocard && Dominion_Data.Instance().iswangzuo || Dominion_Data.Instance().isjiachenplay)
                {
                    num4 = 7;
                }
                // With nothing left to draw, or a hand already at the target, the card is sent
                // without drawing. Example: 5 in hand with 10 cards to draw from starts
                // LibraryGetCard instead.
                if (num3 == 0 || Dominion_Data.Instance().NowActionPlayerData.handCardList.Count >= num4)
                {
                    NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                }
                else
                {
                    //玩家图书馆卡牌列表
                    Dominion_Data.Instance().libraryCardList = new List<LibraryCard>();
                    // libraryCardList starts empty and libraryReadyCardList is a copy of the ready
                    // pile, so LibraryGetCard can consume its own list without changing the
                    // player's data.
                    Dominion_Data.Instance().libraryReadyCardList = new List<int>(Dominion_Data.Instance().NowActionPlayerData.readyCardList);
                    component.LibraryGetCard();
                }
                break;
            //Dominion牌库.市场
            case CardKind.Market:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.矿坑
            case CardKind.Mine:
                // Mine with no Gold-type card in hand sends immediately. Otherwise one Gold-type
                // card is chosen in the KuangKeng status.
                if (!Dominion_Data.Instance().CheckPlayerHasGoldCard(Dominion_Data.Instance().NowActionUserid))
                {
                    handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                    NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                    break;
                }
                else
                {
                    //预计弃牌的数量
                    Dominion_Data.Instance().canSelectCardNum = 1;
                    component.transTempRoot.GetComponent<Dominion_TempController>().tempCardCount = 0;
                    //当前操作：KuangKeng矿坑
                    handCtrl.HandCardStatus = HandCardStatus.KuangKeng;
                    component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenYiChu);
                    component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeHandAndTempMaskImgActive(true);
                    break;
                }
            //Dominion牌库.哨兵
            case CardKind.Sentry:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                break;
            //Dominion牌库.女巫
            case CardKind.Witch:
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(cardcode, null, null, null, -1);
                // Witch clears the buttons after sending.
                component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons();
                break;
            //Dominion牌库.工匠
            case CardKind.Artisan:
                // Artisan refreshes the supply with 5 as argument. The hand goes OutTurn while the
                // general status becomes QiPai for the put-back that BuyCard sets up after the
                // gain.
                component.RefreshBuyCardForGameCard(5);
                handCtrl.HandCardStatus = HandCardStatus.OutTurn;
                handCtrl.generalHandCardStatus = HandCardStatus.QiPai;
                component.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons();
                break;
            //钱币牌
            case CardKind.Copper:
            case CardKind.Silver:
            case CardKind.Gold:
                // Treasure codes go through Send_DAPAI and leave both hand statuses unchanged.
                NetManager.Instance().netSendMsg.dominion.Send_DAPAI(cardcode);
                break;
        }
    }

    //购买或获得卡牌
    void BuyCard()
    {
        //牌堆已空不可购买
        if (Dominion_Data.Instance().GetCardNumWithCardCode(cardBean.cardcode) <= 0)
        {
            // The emptiness test uses the pile count in Dominion_Data, not this card's CardNum
            // badge.
            CommonFunc.ShowMessage("该牌堆已空，无法购买");
            return;
        }
        //如果当前操作的卡牌是工匠
        if (Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Artisan)
        {
            //工匠只能选择费用不超过5的卡牌
            if (cardBean.costnum <= 5)
            {
                //将没有操作区的全部卡牌背景还原
                anim.ClearBuyCardSelectStatus();
                // The local badge and the shared pile count are both lowered before any server
                // reply. Example: a stored count of 5 becomes 4 through the pre-decrement.
                CardNum--;
                int cardnum = Dominion_Data.Instance().GetCardNumWithCardCode(cardBean.cardcode);
                Dominion_Data.Instance().SetCardNumWithCardCode(cardBean.cardcode, --cardnum);
                Debug.Log("BuyCard cardnum = " + cardnum);
                //记录获得的卡牌
                Dominion_Data.Instance().cardGetCardCode = cardBean.cardcode;
                //播放卡牌音效
                Dominion_AudioManager.Instance().PlayCardSound(cardBean.cardcode);
                //取牌
                anim.ChouPai(new List<int> { cardBean.cardcode }, delegate ()
                {
                    // After the draw animation the player must pick one card: both statuses become
                    // QiPai, the temp count resets, and the QueRenXuanZe button appears.
                    Dominion_Data.Instance().canSelectCardNum = 1;
                    temp.tempCardCount = 0;
                    handCtrl.HandCardStatus = HandCardStatus.QiPai;
                    handCtrl.generalHandCardStatus = HandCardStatus.QiPai;
                    transform.root.Find("UIRoot").GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenXuanZe);
                }, parent, 0);
            }
            else
            {
                CommonFunc.ShowMessage("无法购买");
            }
        }
        //正常购买卡牌
        else if (Dominion_Data.Instance().buyNum > 0 &&
        Dominion_Data.Instance().goldNum >= cardBean.costnum &&
        !Dominion_Data.Instance().isCardBuyClose)
        {
            // A normal buy needs buyNum > 0, goldNum ≥ costnum and isCardBuyClose false. The flag
            // is raised before the message is sent, so further clicks fail this test until it is
            // cleared again. Example: gold 5 allows a card that costs 4.
            Dominion_Data.Instance().isCardBuyClose = true;
                //将没有操作区的全部卡牌背景还原
                anim.ClearBuyCardSelectStatus();
                //购买牌
                NetManager.Instance().netSendMsg.dominion.Send_MAIPAI(cardBean.cardcode, cardBean.cardtype);
        }
        else
        {
            CommonFunc.ShowMessage("无法购买");
        }
    }


    /// <summary>
    /// 在弃牌区选择卡牌
    /// </summary>
    void HandleWindowCard()
    {
        if (!Dominion_Data.Instance().isOpenInteraction)
        {
            return;
        }
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
            Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            return;
        }
    }


    /// <summary>
    /// 在先知弃牌区选择弃牌
    /// </summary>
    void SelectAbandonCard()
    {
        if (!Dominion_Data.Instance().isOpenInteraction)
        {
            return;
        }
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
            Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            return;
        }

        // Any previous selection in the harbinger area is cleared first, which makes the choice
        // single-select. Each child there needs a "front" object with a Dominion_Card.
        foreach (Transform item in anim.transHarbingerRoot)
        {
            if (item.Find("front").GetComponent<Dominion_Card>().IsCardSelected)
            {
                item.Find("front").GetComponent<Dominion_Card>().IsCardSelected = false;
                item.Find("front/removeEffect").gameObject.SetActive(false);
            }
        }
        //不需要选择卡牌时直接返回
        if (!Dominion_Data.Instance().isNeedSelectCard)
        {
            // When no choice is needed, the click still clears earlier selections but selects
            // nothing.
            return;
        }
        // The clicked card gets the removeEffect marker, and the confirm button appears.
        IsCardSelected = true;
        transform.Find("removeEffect").gameObject.SetActive(true);
        //设置确认选择按钮
        transform.root.Find("UIRoot").GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenXuanZe);
    }
    /// <summary>
    /// 在哨兵牌堆选择卡牌
    /// </summary>
    void SelectSentryCard()
    {
        if (Dominion_Data.runMode != Dominion_RunMode.Play &&
            Dominion_Data.runMode != Dominion_RunMode.AI)
        {
            return;
        }
        // 只有自己才能参与角色
        if (!Dominion_Data.Instance().isOpenInteraction)
        {
            return;
        }
        // Cards already handled (isCardHandled) ignore further sentry clicks.
        if (!Dominion_Data.Instance().isNeedSelectCard)
        {
            return;
        }
        //卡牌已经操作则直接返回
        if (isCardHandled)
        {
            return;
        }
        //点击时牌图片样式改变--效果相反
        IsCardSelected = !IsCardSelected;
        if (IsCardSelected)
        {
            if (Dominion_Data.Instance().sentryHandledCount == 0)
            {
                //放弃牌
                transform.Find("destroyEffect").gameObject.SetActive(true);
                transform.Find("removeEffect").gameObject.SetActive(false);
                Color = Color.red;
            }
            else if (Dominion_Data.Instance().sentryHandledCount == 1)
            {
                //放牌库顶
                transform.Find("destroyEffect").gameObject.SetActive(false);
                transform.Find("removeEffect").gameObject.SetActive(true);
                Color = Color.yellow;
            }
            else
            {
                //什么都不发生
                transform.Find("destroyEffect").gameObject.SetActive(false);
                transform.Find("removeEffect").gameObject.SetActive(false);
                Color = Color.clear;
            }
        }
        //取消选择的状态
        else
        {
            // Deselecting hides both markers but keeps the phase colour, so the card still shows
            // as available in that phase.
            if (Dominion_Data.Instance().sentryHandledCount == 0)
            {
                transform.Find("destroyEffect").gameObject.SetActive(false);
                transform.Find("removeEffect").gameObject.SetActive(false);
                Color = Color.red;
            }
            else if (Dominion_Data.Instance().sentryHandledCount == 1)
            {
                transform.Find("destroyEffect").gameObject.SetActive(false);
                transform.Find("removeEffect").gameObject.SetActive(false);
                Color = Color.yellow;
            }
            else
            {
                //什么都不发生
                transform.Find("destroyEffect").gameObject.SetActive(false);
                transform.Find("removeEffect").gameObject.SetActive(false);
                Color = Color.clear;
            }
        }
    }

    /// <summary>
    /// 销毁对象
    /// </summary>
    /// <param name="obj"></param>
    public void DestoryCard(GameObject obj)
    {
        // Public wrapper so other objects can destroy a GameObject through this component.
        Destroy(obj);
    }

    void OnDestroy()
    {
    }


    #region 变量定义
    /// <summary>
    /// 拖拽更新的次数
    /// </summary>
    private int onDragUpdateCount = 0;
    #endregion
}
