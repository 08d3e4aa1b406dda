/*
 * Builds and refreshes the table view of the gem game: seat panels, the three card piles, the six
 * stone piles, and the two rows of side tiles. RefreshplayerState copies a PlayerBean into the
 * seat's Player component and restyles that seat according to the game mode. initStoneCards
 * creates one card object per CardBean, then initStoneCardsData pairs the objects with the beans
 * by index, so each level list must be filled before binding. initStones, initShowCitys and
 * initShowNobles create token and tile objects under stonesLayer. The shared flag needShowEastCard
 * picks anchor children of cardGroup_east or cardGroup, and animated makes objects start at z
 * -1000 and tween to z 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System.Net.Sockets;

namespace Stones
{
    /// <summary>
    /// 宝石牌桌控制总入口
    /// </summary>
    public partial class StonesGame : AlvaraGameControl
    {



        /// <summary>
        /// 设置某个位置的玩家信息
        /// </summary>
        /// <param name="bean"></param>
        private void RefreshplayerState(PlayerBean bean)
        {
            // seatnum is used directly as the index into players, so it must name an existing
            // slot. It is zero-based: the switches below add 1 to it to pick a seat sprite.
            var player = players[(bean.seatnum)];
            Player playerscript = player.GetComponent<Player>();
            //更新玩家信息
            playerscript.bean.nickname = bean.nickname;
            playerscript.bean.iconurl = bean.iconurl;
            playerscript.bean.userid = bean.userid;
            playerscript.bean.isready = bean.isready;
            playerscript.bean.isonline = bean.isonline;
            playerscript.bean.seatnum = bean.seatnum;
            playerscript.bean.isvip = bean.isvip;
            //update ui
            //头像昵称.
            Text playname = player.transform.GetChild(2).GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>();
            playname.text = playerscript.bean.nickname;

            // The badge is set on every refresh, including being hidden when isvip is false. A
            // seat refreshed for a non-VIP player therefore loses a badge it showed before.
            player.transform.GetChild(2).GetChild(0).GetChild(2).GetChild(1).gameObject.SetActive(playerscript.bean.isvip);
            // In a mode other than Single, Online, History and Guide, only the bean, the name and
            // the VIP badge are updated. In Single mode the local seat is found by comparing
            // against meSeat, which must already be set before this call; this branch never
            // assigns meSeat.
            if (GameRuleSetting.instance().mode == GameMode.Single)
            {
                // robortimage is the avatar Image under the same path as the name. pactrue_bg is
                // child 3 of the seat's child 2, and it is the seat background whose sprite is
                // chosen below.
                GameObject robortimage = player.transform.GetChild(2).GetChild(0).GetChild(0).gameObject;
                GameObject playerimage = player.transform.GetChild(2).gameObject;
                var pactrue_bg = playerimage.transform.GetChild(3).GetComponent<Image>();

                if (bean.seatnum == meSeat)
                {
                    // The zero-based seat is mapped to a sprite, for example seatnum 2 gives case
                    // 3 and ownSeat3. A seatnum outside 0 to 3 falls to default and leaves the
                    // background sprite unchanged.
                    switch (bean.seatnum + 1)
                    {
                        case 1:
                            pactrue_bg.sprite = ownSeat1;

                            break;
                        case 2:
                            pactrue_bg.sprite = ownSeat2;

                            break;
                        case 3:
                            pactrue_bg.sprite = ownSeat3;

                            break;
                        case 4:
                            pactrue_bg.sprite = ownSeat4;

                            break;
                        default:
                            break;
                    }
                    // Only me is recorded here; meSeat keeps the value it was compared against.
                    me = player;

                    // In Single mode only the local seat's avatar is downloaded from iconurl.
                    // Every other seat gets the fixed robort sprite in the else branch.
                    var playerhead = robortimage.GetComponent<AsyncImageDownload>();
                    playerhead.SetAsyncImage(playerscript.bean.iconurl, robortimage.GetComponent<Image>());

                }
                else
                {
                    var mimage = robortimage.GetComponent<Image>();
                    mimage.sprite = robort;
                    // Same seat-to-sprite mapping as above, using the seat1 to seat4 sprites for
                    // seats that are not local.
                    switch (bean.seatnum + 1)
                    {
                        case 1:
                            pactrue_bg.sprite = seat1;
                            break;
                        case 2:
                            pactrue_bg.sprite = seat2;
                            break;
                        case 3:
                            pactrue_bg.sprite = seat3;

                            break;
                        case 4:
                            pactrue_bg.sprite = seat4;
                            break;
                        default:
                            break;
                    }
                }

            }
            else if (GameRuleSetting.instance().mode == GameMode.Online || GameRuleSetting.instance().mode == GameMode.History)
            {
                // In Online and History modes the avatar of every seat, local or not, is loaded
                // asynchronously from iconurl into the avatar Image.
                GameObject playerhead = player.transform.GetChild(2).GetChild(0).GetChild(0).gameObject;
                var playerheadscript = playerhead.GetComponent<AsyncImageDownload>();
                playerheadscript.SetAsyncImage(playerscript.bean.iconurl, playerhead.GetComponent<Image>());

                //允许离线总局部显示
                GameObject playerimage = player.transform.GetChild(2).gameObject;
                var pactrue_bg = playerimage.transform.GetChild(3).GetComponent<Image>();
                //显示玩家是否离线
                GameObject player_off = player.transform.GetChild(5).gameObject;
                // The offline marker is always hidden first and shown again only when isonline is
                // false. A refresh therefore reflects the current state whether the player just
                // left or just came back.
                player_off.SetActive(false);

                //在线情况
                if (bean.isonline)
                {
                    // The seat background is tinted white when online and gray when offline. The
                    // tint is set on every refresh, so a returning player's seat is restored to
                    // white.
                    pactrue_bg.color = Color.white;
                }
                else
                {
                    pactrue_bg.color = Color.gray;
                    player_off.SetActive(true);
                }

                // Here the local seat is identified by matching userid with the logged-in user in
                // NetManager, not by meSeat. Both me and meSeat are then set from this bean, so
                // meSeat follows whatever seat the incoming data assigns.
                if (bean.userid == NetManager.Instance().userData.userid)
                {
                    switch (bean.seatnum + 1)
                    {
                        case 1:
                            pactrue_bg.sprite = ownSeat1;

                            break;
                        case 2:
                            pactrue_bg.sprite = ownSeat2;

                            break;
                        case 3:
                            pactrue_bg.sprite = ownSeat3;

                            break;
                        case 4:
                            pactrue_bg.sprite = ownSeat4;

                            break;
                        default:
                            break;
                    }
                    // me and meSeat are written only when the bean matches the local user.
                    // Refreshing other seats leaves them untouched.
                    me = player;
                    meSeat = bean.seatnum;
                }
                else
                {
                    // Seats of other players get the plain seat1 to seat4 backgrounds;
                    // out-of-range seats keep their current sprite.
                    switch (bean.seatnum + 1)
                    {
                        case 1:
                            pactrue_bg.sprite = seat1;
                            break;
                        case 2:
                            pactrue_bg.sprite = seat2;
                            break;
                        case 3:
                            pactrue_bg.sprite = seat3;

                            break;
                        case 4:
                            pactrue_bg.sprite = seat4;
                            break;
                        default:
                            break;
                    }
                }
            }
            else if (GameRuleSetting.instance().mode == GameMode.Guide)
            {
                // Guide mode uses the same userid test as Online but applies no online tint and no
                // offline marker. Seats that are not local get no avatar change at all, so they
                // keep whatever sprite the avatar Image already had.
                GameObject robortimage = player.transform.GetChild(2).GetChild(0).GetChild(0).gameObject;
                GameObject playerimage = player.transform.GetChild(2).gameObject;
                var pactrue_bg = playerimage.transform.GetChild(3).GetComponent<Image>();

                if (bean.userid == NetManager.Instance().userData.userid)
                {
                    switch (bean.seatnum + 1)
                    {
                        case 1:
                            pactrue_bg.sprite = ownSeat1;

                            break;
                        case 2:
                            pactrue_bg.sprite = ownSeat2;

                            break;
                        case 3:
                            pactrue_bg.sprite = ownSeat3;

                            break;
                        case 4:
                            pactrue_bg.sprite = ownSeat4;

                            break;
                        default:
                            break;
                    }
                    me = player;
                    // As in Online mode, meSeat is taken from the local player's bean, so the
                    // Single-mode comparison can rely on it later.
                    meSeat = bean.seatnum;
                    // Only the local player's avatar is downloaded in Guide mode.
                    var playerhead = robortimage.GetComponent<AsyncImageDownload>();
                    playerhead.SetAsyncImage(playerscript.bean.iconurl, robortimage.GetComponent<Image>());

                }
                else
                {
                    // Seats of other players only get their seat background sprite chosen by seat
                    // number.
                    switch (bean.seatnum + 1)
                    {
                        case 1:
                            pactrue_bg.sprite = seat1;
                            break;
                        case 2:
                            pactrue_bg.sprite = seat2;
                            break;
                        case 3:
                            pactrue_bg.sprite = seat3;

                            break;
                        case 4:
                            pactrue_bg.sprite = seat4;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 初始化筹码展示
        /// </summary>
        private void initStoneCards()
        {
            //白色宝石3级
            level3Cards = new List<GameObject>();
            // The anchor of each pile comes from a fixed child index. In east layout the piles use
            // children 18, 19 and 20 of cardGroup_east; otherwise they use children 12, 13 and 14
            // of cardGroup.
            Transform one = null;
            if (needShowEastCard)
            {
                one = cardGroup_east.transform.GetChild(18);
            }
            else
            {
                one = cardGroup.transform.GetChild(12);

            }
            // One face-down card object is created per CardBean. Index i in level3Cards therefore
            // matches index i in cardBeans3, and initStoneCardsData relies on that pairing. An
            // empty cardBeans3 leaves level3Cards empty and creates nothing.
            for (int i = 0; i < cardBeans3.Count; i++)
            {
                GameObject subone = GameObject.Instantiate(Prefab_cards);
                if (needShowEastCard)
                {
                    // In east layout each card is scaled to 90 percent in x and y, and z scale is
                    // forced to 1.
                    subone.transform.localScale = new Vector3(subone.transform.localScale.x * 0.9f, subone.transform.localScale.y * 0.9f, 1);
                }
                Image one_image = subone.GetComponent<Image>();
                one_image.sprite = cards3;
                level3Cards.Add(subone);
                Vector3 subPos = one.transform.localPosition;
                // The last card gets an extra offset of +4 on x and -4 on y before the common
                // shift. With an anchor at (0,0) and three beans: card 0 lands at (-34,9), card 1
                // at (-33,9), and card 2, the last, at (-28,5). Each card sits one unit right of
                // the previous one.
                if (i == cardBeans3.Count - 1)
                {
                    subPos.y = subPos.y - 4;
                    subPos.x = subPos.x + 4;
                }
                subPos.x = subPos.x - 34 + (1 * i);
                subPos.y = subPos.y + 9;

                // In animated mode the card starts at z -1000. The local position, including that
                // z, is assigned right after the tween is created.
                if (animated)
                {
                    subPos.z = -1000;
                }
                if (animated)
                {
                    // While it moves, the card is parented to this object. The tween to z 0 lasts
                    // AnimationTime_Init times i, so card 0 has zero duration and later cards
                    // arrive later. On completion the card is moved under showCardsLayer with its
                    // world position kept (true), so it does not jump.
                    subone.transform.SetParent(this.transform, false);
                    subone.transform.DOLocalMoveZ(0, AnimationTime_Init * i).onComplete = () =>
                    {
                        subone.transform.SetParent(showCardsLayer.transform, true);
                    };
                }
                else
                {
                    // Without animation the card goes straight under showCardsLayer. Passing false
                    // keeps the local coordinates, so the position assigned next is relative to
                    // that layer.
                    subone.transform.SetParent(showCardsLayer.transform, false);
                }

                subone.transform.localPosition = subPos;
            }
            //黄色宝石2级
            level2Cards = new List<GameObject>();
            Transform two = null;
            if (needShowEastCard)
            {
                two = cardGroup_east.transform.GetChild(19);
            }
            else
            {
                // The level 2 pile anchor is the next child after the level 3 one in either group.
                two = cardGroup.transform.GetChild(13);

            }
            for (int i = 0; i < cardBeans2.Count; i++)
            {
                GameObject sub2 = GameObject.Instantiate(Prefab_cards);
                if (needShowEastCard)
                {
                    sub2.transform.localScale = new Vector3(sub2.transform.localScale.x * 0.9f, sub2.transform.localScale.y * 0.9f, 1);
                }
                Image image_2 = sub2.GetComponent<Image>();
                image_2.sprite = cards2;
                level2Cards.Add(sub2);
                Vector3 subPos = two.transform.localPosition;

                // Same layout rule as level 3: the last card is nudged by +4 on x and -4 on y,
                // then every card is shifted -34 on x plus its index, and +9 on y.
                if (i == cardBeans2.Count - 1)
                {
                    subPos.y = subPos.y - 4;
                    subPos.x = subPos.x + 4;

                }
                subPos.x = subPos.x - 34 + (i);
                subPos.y = subPos.y + 9;

                if (animated)
                {
                    subPos.z = -1000;
                }
                if (animated)
                {
                    sub2.transform.SetParent(this.transform, false);
                    // Same two-stage parenting as level 3: under this object while tweening, then
                    // under showCardsLayer with world position kept.
                    sub2.transform.DOLocalMoveZ(0, AnimationTime_Init * i).onComplete = () =>
                    {
                        sub2.transform.SetParent(showCardsLayer.transform, true);
                    };
                }
                else
                {
                    sub2.transform.SetParent(showCardsLayer.transform, false);
                }

                sub2.transform.localPosition = subPos;
            }
            //蓝色宝石1级
            level1Cards = new List<GameObject>();
            Transform three = null;
            if (needShowEastCard)
            {
                three = cardGroup_east.transform.GetChild(20);
            }
            else
            {
                // The level 1 pile anchor is the third consecutive child, 20 in east layout or 14
                // otherwise.
                three = cardGroup.transform.GetChild(14);

            }
            for (int i = 0; i < cardBeans1.Count; i++)
            {
                GameObject sub3 = GameObject.Instantiate(Prefab_cards);
                if (needShowEastCard)
                {
                    sub3.transform.localScale = new Vector3(sub3.transform.localScale.x * 0.9f, sub3.transform.localScale.y * 0.9f, 1);
                }
                Image image3 = sub3.GetComponent<Image>();
                image3.sprite = cards1;
                level1Cards.Add(sub3);
                Vector3 subPos = three.transform.localPosition;
                // Worked example for a single-card pile at anchor (10,0): i equals Count minus 1
                // at once, giving x = 10 + 4 - 34 + 0 = -20 and y = 0 - 4 + 9 = 5.
                if (i == cardBeans1.Count - 1)
                {
                    subPos.y = subPos.y - 4;
                    subPos.x = subPos.x + 4;
                }
                subPos.x = subPos.x - 34 + (1 * i);
                subPos.y = subPos.y + 9;

                if (animated)
                {
                    subPos.z = -1000;
                }
                if (animated)
                {
                    sub3.transform.SetParent(this.transform, false);
                    sub3.transform.DOLocalMoveZ(0, AnimationTime_Init * i).onComplete = () =>
                    {
                        sub3.transform.SetParent(showCardsLayer.transform, true);
                    };
                }
                else
                {
                    sub3.transform.SetParent(showCardsLayer.transform, false);
                }

                sub3.transform.localPosition = subPos;
            }
            //数据初始化卡牌bean
            initStoneCardsData(cardBeans3, cardBeans2, cardBeans1);
        }

        /// <summary>
        /// 初始化筹码展示实体卡牌bean
        /// </summary>
        /// <param name="c3"></param>
        /// <param name="c2"></param>
        /// <param name="c1"></param>
        private void initStoneCardsData(List<CardBean> c3, List<CardBean> c2, List<CardBean> c1)
        {
            // Bean i is attached to object i of the matching level list. Each level list must be
            // at least as long as its bean list, which holds when it is called from initStoneCards
            // with the same lists. clickCallBack is replaced by assignment, while longTapCallBack
            // uses +=, so binding the same Card objects twice would register longTapCard twice.
            for (int i = 0; i < c3.Count; i++)
            {
                CardBean bean = c3[i];
                GameObject sub = level3Cards[i];
                Card c = sub.GetComponent<Card>();
                c.bean = bean;
                c.clickCallBack = this.clickCard;
                c.longTapCallBack += this.longTapCard;
            }
            // Level 2 cards are bound the same way, pairing cardBeans2 entries with level2Cards by
            // index.
            for (int i = 0; i < c2.Count; i++)
            {
                CardBean bean = c2[i];
                GameObject sub = level2Cards[i];
                Card c = sub.GetComponent<Card>();
                c.bean = bean;
                c.clickCallBack = this.clickCard;
                c.longTapCallBack += this.longTapCard;
            }
            // Level 1 cards are bound last, with the same click and long-tap handlers as the other
            // levels.
            for (int i = 0; i < c1.Count; i++)
            {
                CardBean bean = c1[i];
                GameObject sub = level1Cards[i];
                Card c = sub.GetComponent<Card>();
                c.bean = bean;
                c.clickCallBack = this.clickCard;
                c.longTapCallBack += this.longTapCard;
            }
        }



        /// <summary>
        /// 6种宝石显示
        /// </summary>
        private void initStones()
        {
            //白色玉
            whiteStones = new List<GameObject>();
            Transform one = null;
            // Stone pile anchors are children 21 to 26 of cardGroup_east in east layout, or
            // children 15 to 20 of cardGroup otherwise, taken in the order white, blue, green,
            // red, brown, gold.
            if (needShowEastCard)
            {
                one = cardGroup_east.transform.GetChild(21);
            }
            else
            {
                one = cardGroup.transform.GetChild(15);

            }
            // One token is created per counted stone in stoneBeans.white. A count of zero or less
            // creates no tokens and makes no showStonesNum call, but still leaves a new empty
            // list.
            for (int i = 0; i < stoneBeans.white; i++)
            {
                var whiteStone_ = GameObject.Instantiate(Prefab_stone);
                Image image = whiteStone_.GetComponent<Image>();
                image.sprite = whiteStone;
                Stone clk = whiteStone_.GetComponent<Stone>();
                // The Stone index is fixed at 15 for white, whatever the layout. Blue, green, red,
                // brown and gold use 16 to 20 in the same way.
                clk.index = 15;
                clk.clickCallBack = this.clickStone;
                // Child 0 of each token carries a DeleteStone component, whose click is routed to
                // clickDeleteStone.
                var deleteStone = whiteStone_.transform.GetChild(0).GetComponent<DeleteStone>();
                deleteStone.clickCallBack = this.clickDeleteStone;
                whiteStones.Add(whiteStone_);
                // Each token is offset from the pile anchor by ChangeStonePosition, using its
                // position i in the pile.
                var theP = ChangeStonePosition(one.localPosition, i);


                // Unlike the cards, tokens are parented to stonesLayer before the position is set.
                // With animation they start at z -1000 and tween to z 0 over 0.06 times i seconds.
                if (animated)
                {
                    theP.z = -1000;
                }
                whiteStone_.transform.SetParent(stonesLayer.transform, false);
                whiteStone_.transform.localPosition = theP;
                if (animated)
                {
                    whiteStone_.transform.DOLocalMoveZ(0, 0.06f * i);
                }

                // showStonesNum runs inside the loop, once per token, with the same argument each
                // time. The argument is the east anchor index 21 in east layout, or the StoneType
                // value otherwise.
                if (needShowEastCard)
                {
                    showStonesNum(21);
                }
                else
                {
                    showStonesNum((int) StoneType.White);
                }
            }
            //蓝色玉石
            blueStones = new List<GameObject>();
            // The anchor variable is reused for each colour and reassigned from the next child
            // index.
            one = null;
            if (needShowEastCard)
            {
                one = cardGroup_east.transform.GetChild(22);
            }
            else
            {
                one = cardGroup.transform.GetChild(16);

            }
            // Blue tokens follow the same steps as white, driven by stoneBeans.blue.
            for (int i = 0; i < stoneBeans.blue; i++)
            {
                var blueStone_ = GameObject.Instantiate(Prefab_stone);
                Image image = blueStone_.GetComponent<Image>();
                image.sprite = blueStone;

                Stone clk = blueStone_.GetComponent<Stone>();
                clk.index = 16;
                clk.clickCallBack = this.clickStone;
                var deleteStone = blueStone_.transform.GetChild(0).GetComponent<DeleteStone>();
                deleteStone.clickCallBack = this.clickDeleteStone;
                blueStones.Add(blueStone_);
                var theP = ChangeStonePosition(one.localPosition, i);

                if (animated)
                {
                    theP.z = -1000;
                }
                blueStone_.transform.SetParent(stonesLayer.transform, false);
                blueStone_.transform.localPosition = theP;
                if (animated)
                {
                    blueStone_.transform.DOLocalMoveZ(0, 0.06f * i);
                }
                if (needShowEastCard)
                {
                    showStonesNum(22);
                }
                else
                {
                    showStonesNum((int) StoneType.Blue);
                }
            }
            //绿色石
            one = null;
            if (needShowEastCard)
            {
                one = cardGroup_east.transform.GetChild(23);
            }
            else
            {
                one = cardGroup.transform.GetChild(17);

            }
            // Each colour list is recreated on every call, so earlier lists are dropped from these
            // fields. The token objects they held stay in the scene under stonesLayer.
            greenStones = new List<GameObject>();
            // Green tokens are counted by stoneBeans.green and tagged with index 17.
            for (int i = 0; i < stoneBeans.green; i++)
            {
                var greenStone_ = GameObject.Instantiate(Prefab_stone);
                Image image = greenStone_.GetComponent<Image>();
                image.sprite = greenStone;
                Stone clk = greenStone_.GetComponent<Stone>();
                clk.index = 17;
                clk.clickCallBack = this.clickStone;
                var deleteStone = greenStone_.transform.GetChild(0).GetComponent<DeleteStone>();
                deleteStone.clickCallBack = this.clickDeleteStone;
                greenStones.Add(greenStone_);


                var theP = ChangeStonePosition(one.localPosition, i);

                if (animated)
                {
                    theP.z = -1000;
                }
                greenStone_.transform.SetParent(stonesLayer.transform, false);
                greenStone_.transform.localPosition = theP;
                if (animated)
                {
                    greenStone_.transform.DOLocalMoveZ(0, 0.06f * i);
                }

                if (needShowEastCard)
                {
                    showStonesNum(23);
                }
                else
                {
                    showStonesNum((int) StoneType.Green);
                }

            }
            //红色石
            one = null;
            if (needShowEastCard)
            {
                one = cardGroup_east.transform.GetChild(24);
            }
            else
            {
                one = cardGroup.transform.GetChild(18);

            }
            redStones = new List<GameObject>();
            // Red tokens are counted by stoneBeans.red and tagged with index 18.
            for (int i = 0; i < stoneBeans.red; i++)
            {
                var redStone_ = GameObject.Instantiate(Prefab_stone);
                Image image = redStone_.GetComponent<Image>();
                image.sprite = redStone;
                Stone clk = redStone_.GetComponent<Stone>();
                clk.index = 18;
                clk.clickCallBack = this.clickStone;
                var deleteStone = redStone_.transform.GetChild(0).GetComponent<DeleteStone>();
                deleteStone.clickCallBack = this.clickDeleteStone;
                redStones.Add(redStone_);

                var theP = ChangeStonePosition(one.localPosition, i);
                if (animated)
                {
                    theP.z = -1000;
                }
                redStone_.transform.SetParent(stonesLayer.transform, false);
                redStone_.transform.localPosition = theP;
                if (animated)
                {
                    redStone_.transform.DOLocalMoveZ(0, 0.06f * i);
                }

                if (needShowEastCard)
                {
                    showStonesNum(24);
                }
                else
                {
                    showStonesNum((int) StoneType.Red);
                }

            }
            //黑色石
            one = null;
            if (needShowEastCard)
            {
                one = cardGroup_east.transform.GetChild(25);
            }
            else
            {
                one = cardGroup.transform.GetChild(19);

            }
            brownStones = new List<GameObject>();
            // Brown tokens are counted by stoneBeans.brown and tagged with index 19. The pile
            // anchor is child 25 in east layout or 19 otherwise.
            for (int i = 0; i < stoneBeans.brown; i++)
            {
                var brownStone_ = GameObject.Instantiate(Prefab_stone);
                Image image = brownStone_.GetComponent<Image>();
                image.sprite = brownStone;
                Stone clk = brownStone_.GetComponent<Stone>();
                clk.index = 19;
                clk.clickCallBack = this.clickStone;
                var deleteStone = brownStone_.transform.GetChild(0).GetComponent<DeleteStone>();
                deleteStone.clickCallBack = this.clickDeleteStone;
                brownStones.Add(brownStone_);

                var theP = ChangeStonePosition(one.localPosition, i);

                if (animated)
                {
                    theP.z = -1000;
                }
                brownStone_.transform.SetParent(stonesLayer.transform, false);
                brownStone_.transform.localPosition = theP;
                if (animated)
                {
                    brownStone_.transform.DOLocalMoveZ(0, 0.06f * i);
                }

                if (needShowEastCard)
                {
                    showStonesNum(25);
                }
                else
                {
                    showStonesNum((int) StoneType.Brown);
                }


            }
            //黄色石
            one = null;
            if (needShowEastCard)
            {
                one = cardGroup_east.transform.GetChild(26);
            }
            else
            {
                one = cardGroup.transform.GetChild(20);

            }
            goldStones = new List<GameObject>();
            // Gold tokens use the yellowStone sprite and index 20. Unlike the other five colours,
            // they get no DeleteStone callback wiring.
            for (int i = 0; i < stoneBeans.gold; i++)
            {
                var goldStone_ = GameObject.Instantiate(Prefab_stone);
                Image image = goldStone_.GetComponent<Image>();
                image.sprite = yellowStone;
                Stone clk = goldStone_.GetComponent<Stone>();
                clk.index = 20;
                clk.clickCallBack = this.clickStone;
                goldStones.Add(goldStone_);

                var theP = ChangeStonePosition(one.localPosition, i);

                if (animated)
                {
                    theP.z = -1000;
                }
                goldStone_.transform.SetParent(stonesLayer.transform, false);
                goldStone_.transform.localPosition = theP;
                if (animated)
                {
                    goldStone_.transform.DOLocalMoveZ(0, 0.06f * i);
                }

                if (needShowEastCard)
                {
                    showStonesNum(26);
                }
                else
                {
                    showStonesNum((int) StoneType.Gold);
                }
            }
        }

        /// <summary>
        /// 改变初始位置
        /// </summary>
        /// <param name="thePosition"></param>
        /// <param name="theIndex"></param>
        /// <returns></returns>
        private Vector3 ChangeStonePosition(Vector3 thePosition, int theIndex)
        {
            // Each further token moves 3 right and 1 up. For index 0 the offset is (+0,-5), for
            // index 2 it is (+6,-3), and for index 5 it is (+15,0). Vector3 is a struct, so the
            // caller's anchor position is not modified.
            thePosition.x = thePosition.x + 3 * theIndex;
            thePosition.y = thePosition.y - (5 - theIndex);
            return thePosition;
        }

        /// <summary>
        /// 初始化侧边贵族坐标
        /// </summary>
        private void initShowCitys()
        {
            // A null cityBeans list leaves showCitys as it was and creates nothing.
            if (cityBeans == null)
            {
                return;
            }
            // The array is sized to the full bean count. A null bean leaves its slot null and
            // skips object creation, while later entries keep their own index i.
            showCitys = new GameObject[cityBeans.Count];
            for (int i = 0; i < cityBeans.Count; i++)
            {
                CityCardBean bean = cityBeans[i];
                if (bean != null)
                {
                    var city_ = GameObject.Instantiate(Prefab_city);
                    Image bg = city_.GetComponent<Image>();
                    // The background is picked at random with UnityEngine.Random.Range(1, 10), not
                    // from the bean. The same bean can therefore get a different background each
                    // time the tiles are rebuilt.
                    var type = UnityEngine.Random.Range(1, 10);
                    switch (type)
                    {
                        case 1:
                            bg.sprite = bg_noble1;
                            break;
                        case 2:
                            bg.sprite = bg_noble2;
                            break;
                        case 3:
                            bg.sprite = bg_noble3;
                            break;
                        case 4:
                            bg.sprite = bg_noble4;
                            break;
                        case 5:
                            bg.sprite = bg_noble5;
                            break;
                        case 6:
                            bg.sprite = bg_noble6;
                            break;
                        case 7:
                            bg.sprite = bg_noble7;
                            break;
                        case 8:
                            bg.sprite = bg_noble8;
                            break;
                        case 9:
                            bg.sprite = bg_noble9;
                            break;
                        case 10:
                            bg.sprite = bg_noble10;
                            break;
                        default:
                            break;
                    }
                    // For city tiles the score badge is at child 0 of child 0. Scores 11 to 17 map
                    // to num1_stone through num7_stone, so a score of 13 shows num3_stone. Any
                    // other positive score shows the badge with the prefab's own sprite.
                    if (bean.score > 0)
                    {
                        Transform bean_score = city_.transform.GetChild(0).GetChild(0);
                        bean_score.gameObject.SetActive(true);
                        Image bean_num = bean_score.GetComponent<Image>();
                        switch (bean.score)
                        {
                            case 11:
                                bean_num.sprite = num1_stone;
                                break;
                            case 12:
                                bean_num.sprite = num2_stone;
                                break;
                            case 13:
                                bean_num.sprite = num3_stone;
                                break;
                            case 14:
                                bean_num.sprite = num4_stone;
                                break;
                            case 15:
                                bean_num.sprite = num5_stone;
                                break;
                            case 16:
                                bean_num.sprite = num6_stone;
                                break;
                            case 17:
                                bean_num.sprite = num7_stone;
                                break;
                            default:
                                break;
                        }
                    }

                    Transform trans_num = null;
                    Transform bg_num = null;
                    Transform text_num = null;
                    // These are six requirement counts, the last being the any count. childIndex
                    // starts at 1 and advances only for positive counts, so badges are packed
                    // without gaps. For example, blue 3 and red 2 with the rest zero fill child 1
                    // with blue "3" and child 2 with red "2".
                    int[] stoneCount = { bean.white, bean.blue, bean.green, bean.red, bean.brown, bean.any };
                    //从第一个开始性显示
                    int childIndex = 1;
                    for (int ss = 0; ss < stoneCount.Length; ss++)
                    {
                        int count = stoneCount[ss];
                        if (count > 0)
                        {
                            // The prefab must have a child for each positive count after child 0.
                            // Children past the last filled one keep the active state they had in
                            // the prefab.
                            trans_num = city_.transform.GetChild(childIndex);
                            trans_num.gameObject.SetActive(true);
                            bg_num = trans_num.GetChild(0);
                            text_num = trans_num.GetChild(1);

                            Text text = text_num.GetComponent<Text>();
                            text.text = count.ToString();
                            Image image = bg_num.GetComponent<Image>();
                            // ss selects the badge background and a text colour from a hex string
                            // for that stone colour. The order matches the stoneCount array.
                            switch (ss)
                            {
                                case 0:
                                    image.sprite = bg_whiteCardNum;
                                    text.color = CommonFunc.HexToColor("717171FF");
                                    break;
                                case 1:
                                    image.sprite = bg_blueCardNum;
                                    text.color = CommonFunc.HexToColor("AEFCFFFF");
                                    break;
                                case 2:
                                    image.sprite = bg_greenCardNum;
                                    text.color = CommonFunc.HexToColor("E3FFBCFF");
                                    break;
                                case 3:
                                    image.sprite = bg_redCardNum;
                                    text.color = CommonFunc.HexToColor("FFD7B6FF");
                                    break;
                                case 4:
                                    image.sprite = bg_brownCardNum;
                                    text.color = CommonFunc.HexToColor("FFB866FF");
                                    break;
                                case 5:
                                    image.sprite = bg_anyCardNum;
                                    text.color = CommonFunc.HexToColor("DBDBDBFF");
                                    // The any badge shows its count followed by "=", so a count of
                                    // 2 displays "2=".
                                    text.text = count.ToString() + "=";
                                    break;
                                default:
                                    break;
                            }
                            childIndex++;
                        }
                    }


                    // The CityCard keeps the bean and its list index i, and forwards clicks to
                    // ClickCity.
                    CityCard clk = city_.GetComponent<CityCard>();
                    clk.bean = bean;
                    clk.index = i;
                    clk.clickCallBack = this.ClickCity;
                    showCitys[i] = city_;
                    // City tiles always take their position from cardGroup child 21 + i, even in
                    // east layout, and are placed under stonesLayer.
                    Transform transOne = cardGroup.transform.GetChild(21 + i);
                    city_.transform.SetParent(stonesLayer.transform, false);
                    city_.transform.localPosition = transOne.localPosition;
                    // The animated entry is a pulse: scale to 1.1 over AnimationTime, then back to
                    // 1.0 over another AnimationTime.
                    if (animated)
                    {
                        DOTween.Sequence().Append(
                            city_.transform.DOScale(1.1f, AnimationTime)
                            ).Append(city_.transform.DOScale(1.0f, AnimationTime)
                            );
                    }

                }
            }

        }

        /// <summary>
        /// 初始化贵族坐标
        /// </summary>
        private void initShowNobles()
        {
            // A null nobleBeans list leaves showNobles unchanged and creates nothing.
            if (nobleBeans == null)
            {
                return;
            }
            // As with cities, the array is sized to the bean count, and null beans leave null
            // slots.
            showNobles = new GameObject[nobleBeans.Count];
            for (int i = 0; i < nobleBeans.Count; i++)
            {
                NobleCardBean bean = nobleBeans[i];
                if (bean != null)
                {
                    var noble_ = GameObject.Instantiate(Prefab_noble);
                    Image bg = noble_.GetComponent<Image>();
                    // The noble background comes from bean.id 1 to 10. Any other id keeps the
                    // prefab's sprite.
                    switch (bean.id)
                    {
                        case 1:
                            bg.sprite = bg_noble1;
                            break;
                        case 2:
                            bg.sprite = bg_noble2;
                            break;
                        case 3:
                            bg.sprite = bg_noble3;
                            break;
                        case 4:
                            bg.sprite = bg_noble4;
                            break;
                        case 5:
                            bg.sprite = bg_noble5;
                            break;
                        case 6:
                            bg.sprite = bg_noble6;
                            break;
                        case 7:
                            bg.sprite = bg_noble7;
                            break;
                        case 8:
                            bg.sprite = bg_noble8;
                            break;
                        case 9:
                            bg.sprite = bg_noble9;
                            break;
                        case 10:
                            bg.sprite = bg_noble10;
                            break;
                        default:
                            break;
                    }
                    // For nobles the score badge is child 0 directly, and scores 1 to 7 map to
                    // num1_stone through num7_stone. Other positive scores show the badge with its
                    // prefab sprite.
                    if (bean.score > 0)
                    {
                        Transform bean_score = noble_.transform.GetChild(0);
                        bean_score.gameObject.SetActive(true);
                        Image bean_num = bean_score.GetComponent<Image>();
                        switch (bean.score)
                        {
                            case 1:
                                bean_num.sprite = num1_stone;
                                break;
                            case 2:
                                bean_num.sprite = num2_stone;
                                break;
                            case 3:
                                bean_num.sprite = num3_stone;
                                break;
                            case 4:
                                bean_num.sprite = num4_stone;
                                break;
                            case 5:
                                bean_num.sprite = num5_stone;
                                break;
                            case 6:
                                bean_num.sprite = num6_stone;
                                break;
                            case 7:
                                bean_num.sprite = num7_stone;
                                break;
                            default:
                                break;
                        }
                    }

                    Transform trans_num = null;
                    Transform bg_num = null;
                    Transform text_num = null;
                    // Nobles list five requirement counts, with no any count. The same packing
                    // rule fills children from index 1 upward, one per positive count.
                    int[] stoneCount = { bean.white, bean.blue, bean.green, bean.red, bean.brown };
                    //从第一个开始性显示
                    int childIndex = 1;
                    for (int ss = 0; ss < stoneCount.Length; ss++)
                    {
                        int count = stoneCount[ss];
                        if (count > 0)
                        {
                            trans_num = noble_.transform.GetChild(childIndex);
                            trans_num.gameObject.SetActive(true);
                            bg_num = trans_num.GetChild(0);
                            text_num = trans_num.GetChild(1);

                            Text text = text_num.GetComponent<Text>();
                            text.text = count.ToString();
                            Image image = bg_num.GetComponent<Image>();
                            switch (ss)
                            {
                                case 0:
                                    image.sprite = bg_whiteCardNum;
                                    text.color = CommonFunc.HexToColor("717171FF");
                                    break;
                                case 1:
                                    image.sprite = bg_blueCardNum;
                                    text.color = CommonFunc.HexToColor("AEFCFFFF");
                                    break;
                                case 2:
                                    image.sprite = bg_greenCardNum;
                                    text.color = CommonFunc.HexToColor("E3FFBCFF");
                                    break;
                                case 3:
                                    image.sprite = bg_redCardNum;
                                    text.color = CommonFunc.HexToColor("FFD7B6FF");
                                    break;
                                case 4:
                                    image.sprite = bg_brownCardNum;
                                    text.color = CommonFunc.HexToColor("FFB866FF");
                                    break;
                                default:
                                    break;
                            }
                            childIndex++;
                        }
                    }
                    // The Noble component receives the bean, its index i and the ClickNoble
                    // callback.
                    Noble clk = noble_.GetComponent<Noble>();
                    clk.bean = bean;
                    clk.index = i;
                    // userid on the attached bean is set to -1 after the bean is assigned to the
                    // component.
                    clk.bean.userid = -1;
                    clk.clickCallBack = this.ClickNoble;
                    showNobles[i] = noble_;
                    Transform transOne = null;
                    // Noble tiles are anchored at cardGroup_east child 27 + i in east layout, or
                    // cardGroup child 21 + i otherwise. The second of these is the same child the
                    // city tiles use.
                    if (needShowEastCard)
                    {
                        transOne = cardGroup_east.transform.GetChild(27 + i);
                    }
                    else
                    {
                        transOne = cardGroup.transform.GetChild(21 + i);

                    }
                    noble_.transform.SetParent(stonesLayer.transform, false);
                    noble_.transform.localPosition = transOne.localPosition;
                    // Same entry pulse as the city tiles: scale to 1.1, then back to 1.0, each
                    // step taking AnimationTime.
                    if (animated)
                    {
                        DOTween.Sequence().Append(
                         noble_.transform.DOScale(1.1f, AnimationTime)
                         ).Append(noble_.transform.DOScale(1.0f, AnimationTime));
                    }
                }
            }
        }
    }
}
