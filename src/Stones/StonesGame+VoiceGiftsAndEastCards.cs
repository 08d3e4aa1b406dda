/*
 * Partial StonesGame logic for several table features: return-stone arrows, voice speaker and
 * microphone toggles with per-player speaking badges, gift dialogs and gift animations, the three
 * east card stacks, the paste-colour chooser, and highlighting of showing cards. In most handlers
 * a null `me` means the local user holds no seat, and these handlers then return early or show a
 * toast. initEastCards creates one card object per bean in cardBeans3_east, cardBeans2_east and
 * cardBeans1_east, then calls initEastCardsData, which binds the beans to those objects by
 * matching index. showPlayerPasteCard opens view_choosePasteCard; the colour buttons write
 * actionBean.pasteColor and show the submit button; btn_closePasteView_click hides the chooser and
 * puts the clicked card back. The highlight methods share the unableCardIndex list and only ever
 * add to it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Stones
{
    public partial class StonesGame : AlvaraGameControl
    {

        /// <summary>
        /// Parent of the east anchor transforms; initEastCards reads its children at indices 38, 39
        /// and 40 as the base positions of the level 3, 2 and 1 stacks, so the hierarchy must have
        /// at least 41 children.
        /// </summary>
        public GameObject cardGroup_east;

        /// <summary>
        /// Shows one return arrow per stone colour the local player owns, but only while their
        /// total stone count is above 10. Children 0 to 5 of EastBackArrowLayer map in order to
        /// white, blue, green, red, brown and gold. At a total of 10 or fewer every child is
        /// hidden, whatever the colour counts. For example, 11 stones with 0 white and 3 gold shows
        /// child 5, hides child 0, and sets the others by their own counts.
        /// </summary>
        void showBackStoneArrowEast()
        {
            // With no seated local player there is no stone data, so the arrows are left in their
            // current state.
            if (me == null)
                return;
            var playerScript=me.GetComponent<Player>();
            if (playerScript.bean.stones.allStoneNum() > 10)
            {

                if (playerScript.bean.stones.white>0)
                {
                    EastBackArrowLayer.transform.GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    EastBackArrowLayer.transform.GetChild(0).gameObject.SetActive(false);
                }
                if (playerScript.bean.stones.blue > 0)
                {
                    EastBackArrowLayer.transform.GetChild(1).gameObject.SetActive(true);
                }
                else
                {
                    EastBackArrowLayer.transform.GetChild(1).gameObject.SetActive(false);
                }
                if (playerScript.bean.stones.green > 0)
                {
                    EastBackArrowLayer.transform.GetChild(2).gameObject.SetActive(true);
                }
                else
                {
                    EastBackArrowLayer.transform.GetChild(2).gameObject.SetActive(false);
                }
                if (playerScript.bean.stones.red > 0)
                {
                    EastBackArrowLayer.transform.GetChild(3).gameObject.SetActive(true);
                }
                else
                {
                    EastBackArrowLayer.transform.GetChild(3).gameObject.SetActive(false);
                }
                if (playerScript.bean.stones.brown > 0)
                {
                    EastBackArrowLayer.transform.GetChild(4).gameObject.SetActive(true);
                }
                else
                {
                    EastBackArrowLayer.transform.GetChild(4).gameObject.SetActive(false);
                }
                if (playerScript.bean.stones.gold > 0)
                {
                    EastBackArrowLayer.transform.GetChild(5).gameObject.SetActive(true);
                }
                else
                {
                    EastBackArrowLayer.transform.GetChild(5).gameObject.SetActive(false);
                }
            }
            else
            {
                // Loops over childCount rather than a fixed 6, so any extra children under the
                // layer are hidden as well.
                for (int i = 0; i < EastBackArrowLayer.transform.childCount; i++)
                {
                    EastBackArrowLayer.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Sets each seated player's speaking badge, which is child index 4 of the player object,
        /// from the speakStatus of the room member with the same userid. A player with no matching
        /// member entry keeps the badge state it already had. Duplicate member entries are all
        /// applied, so the last match wins.
        /// </summary>
        void RefreshSpeakerStatus()
        {
            //刷新玩家发言状态
            if (players == null)
            {
                return;
            }
            else
            {
                List<RoomMemberData> listRom = NetManager.Instance().userData.roomMemberDataList;
                // Nested scan costs players times members; both lists hold only the people at one
                // table.
                foreach (GameObject player in players)
                {
                    foreach (RoomMemberData rom in listRom)
                    {
                        if (rom.userid == player.GetComponent<Player>().bean.userid)
                        {
                            player.transform.GetChild(4).gameObject.SetActive(rom.speakStatus);
                        }
                    }
                }
            }
        }

        //开关静言模式
        public void Btn_Listen_Click()
        {
            // SwitchSpeaker returns a bool, and true selects the sprite_voiceOn icon; the icon
            // follows that return value and is not tracked here.
            if (GVoiceController.Instance().SwitchSpeaker())
            {
                btn_listen.GetComponent<Image>().sprite = sprite_voiceOn;
            }
            else
            {
                btn_listen.GetComponent<Image>().sprite = sprite_voiceOff;
            }
        }

        //开关语言
        public void btn_begSpeak_click()
        {
            // Voice only runs in online games, so in any other mode the click does nothing and the
            // icon is unchanged.
            if (GameRuleSetting.instance().mode != GameMode.Online)
            {
                return;
            }
            // A user without a seat gets a toast and the microphone state is left alone.
            if (me == null)
            {
                ShowToast("你在旁观，不能发言");
                return;
            }
            // SwitchMic's returned bool picks the icon: true gives sprite_micOn, false gives
            // sprite_micOff.
            if (GVoiceController.Instance().SwitchMic())
            {
                btn_speak.GetComponent<Image>().sprite = sprite_micOn;
            }
            else
            {
                btn_speak.GetComponent<Image>().sprite = sprite_micOff;
            }
        }

        /// <summary>
        /// Opens the gift dialog under Canvas/Root for the clicked player's userid, and only in
        /// online mode.
        /// </summary>
        void clickPlayer(Player playerScript)
        {
            if (GameRuleSetting.instance().mode != GameMode.Online)
            {
                return;
            }
            CommonFunc.ShowGiftDlg("Canvas/Root", playerScript.bean.userid);
        }

        /// <summary>
        /// Finds the transform of the seated player whose bean.userid equals userId. The first
        /// match wins, and null comes back when players is null or no one matches. Both gift
        /// animation methods use a null result to skip or change the animation.
        /// </summary>
        Transform GetAimPisitionFromUserId(int userId)
        {
            if (players != null)
            {
                foreach (GameObject player in players)
                {
                    if (player.GetComponent<Player>().bean.userid == userId)
                    {
                        return player.transform;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Starts the send animation on the GiftDlg found at the scene path Canvas/Root/ImageGift,
        /// aimed at the target player's position. Nothing plays if that object is missing or the
        /// target has no seat.
        /// </summary>
        public void PlaySendGift(ReceiveGiftData receiveGiftData)
        {
            GameObject imgGift = GameObject.Find("Canvas/Root/ImageGift");
            if (imgGift != null)
            {
                GiftDlg giftDlg = imgGift.GetComponent<GiftDlg>();
                Transform aimPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
                if (aimPosition != null)
                {
                    giftDlg.StartCatanSendGiftAnim(aimPosition.position, receiveGiftData.giftid);
                }
            }
        }
        /// <summary>
        /// Animates a gift from sender to receiver in world positions. A sender with no seat, such
        /// as a spectator, starts from watchPosition. If the receiver has no seat, nothing plays,
        /// whatever the sender is.
        /// </summary>
        public void PlayStonesGiftAnim(ReceiveGiftData receiveGiftData)
        {
            Transform senderPosition = GetAimPisitionFromUserId(receiveGiftData.userid);
            Transform receiverPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
            if (senderPosition != null && receiverPosition != null)
                GiftAnimUtil.Instance().PlayReceiveGiftAnim(senderPosition.position, receiverPosition.position, receiveGiftData.giftid);
            if (senderPosition == null&&receiverPosition!=null)
                GiftAnimUtil.Instance().PlayReceiveGiftAnim(watchPosition.transform.position, receiverPosition.position, receiveGiftData.giftid);
        }

        /// <summary>
        /// Opens the chat dialog under the parent path that CommonFunc picks for the current scene.
        /// </summary>
        public void OnClick_Chat()
        {
            var path = CommonFunc.GetChatParentPathInScene();
            CommonFunc.ShowChatDlg(path);
        }



        /// <summary>
        /// Builds the three east card stacks. Each block makes one Prefab_cards instance per bean,
        /// scales it to 0.9 in x and y with z scale set to 1, sets the stack's back sprite, and
        /// places it relative to its anchor child. Each list is created anew on every call.
        /// initEastCardsData runs last, so the object lists are complete before beans are bound by
        /// index.
        /// </summary>
        private void initEastCards()
        {

            // Level 3 stack, anchored at child 38 and drawn with eastCards3.
            level3Cards_east = new List<GameObject>();
            Transform tempPos3 = cardGroup_east.transform.GetChild(38);

            if (cardBeans3_east.Count > 0)
            {
                for (int i = 0; i < cardBeans3_east.Count; i++)
                {
                    GameObject card = Instantiate(Prefab_cards);
                    card.transform.localScale = new Vector3(card.transform.localScale.x * 0.9f, card.transform.localScale.y * 0.9f, 1);
                    Image spr = card.GetComponent<Image>();

                    spr.sprite = eastCards3;

                    level3Cards_east.Add(card);

                    // Offsets from the anchor's local position: every card gets x + 5 + i and y +
                    // 4, except the last index, which takes an extra -4 on both axes. With 3 beans
                    // the offsets are (+5,+4), (+6,+4) and (+3,0), so the last card sits lower and
                    // to the left of the fanned cards.
                    Vector3 ps = tempPos3.transform.localPosition;
                    if (i == cardBeans3_east.Count - 1)
                    { //是第一个
                        ps.y -= 4;
                        ps.x -= 4;
                    }
                    ps.x += 5;
                    ps.x += i;
                    ps.y += 4;

                    // In the animated path the card starts at local z of -1000 and tweens back to
                    // 0.
                    if (animated)
                    {
                        ps.z = -1000;
                    }
                    if (animated)
                    {
                        // worldPositionStays is false, so the later localPosition is taken
                        // relative to this.transform during the tween.
                        card.transform.SetParent(this.transform, false);
                        // Tween duration grows with the index (AnimationTime_Init times i), so
                        // card 0 arrives at once and later cards follow. On completion the card is
                        // reparented to showCardsLayer with its world position kept, so it does
                        // not jump.
                        card.transform.DOLocalMoveZ(0, AnimationTime_Init * i).onComplete += () =>
                        {
                            card.transform.SetParent(showCardsLayer.transform, true);
                        };
                    }
                    else
                    {
                        card.transform.SetParent(showCardsLayer.transform, false);
                    }
                    // Set after parenting in both paths, so the offsets are relative to whichever
                    // parent the card has at that moment.
                    card.transform.localPosition = ps;
                }
            }

            // Level 2 stack, anchored at child 39 and drawn with eastCards2; placement and
            // animation match the level 3 block.
            level2Cards_east = new List<GameObject>();
            Transform tempPos2 = cardGroup_east.transform.GetChild(39);

            if (cardBeans2_east.Count > 0)
            {
                for (int i = 0; i < cardBeans2_east.Count; i++)
                {
                    GameObject card = Instantiate(Prefab_cards);
                    card.transform.localScale = new Vector3(card.transform.localScale.x * 0.9f, card.transform.localScale.y * 0.9f, 1);
                    Image spr = card.GetComponent<Image>();
                    spr.sprite = eastCards2;
                    level2Cards_east.Add(card);
                    Vector3 ps = tempPos2.transform.localPosition;
                    if (i == cardBeans2_east.Count - 1)
                    { //是第一个
                        ps.y -= 4;
                        ps.x -= 4;
                    }
                    ps.x += 5;
                    ps.x += i;
                    ps.y += 4;


                    if (animated)
                    {
                        ps.z = -1000;
                    }


                    if (animated)
                    {
                        card.transform.SetParent(this.transform, false);
                        card.transform.DOLocalMoveZ(0, AnimationTime_Init * i).onComplete += () =>
                        {
                            card.transform.SetParent(showCardsLayer.transform, true);
                        };
                    }
                    else
                    {
                        card.transform.SetParent(showCardsLayer.transform, false);
                    }
                    card.transform.localPosition = ps;
                }
            }

            // Level 1 stack, anchored at child 40 and drawn with eastCards1; same rules as above.
            level1Cards_east = new List<GameObject>();
            Transform tempPos1 = cardGroup_east.transform.GetChild(40);

            if (cardBeans1_east.Count > 0)
            {
                for (int i = 0; i < cardBeans1_east.Count; i++)
                {
                    GameObject card = Instantiate(Prefab_cards);
                    card.transform.localScale = new Vector3(card.transform.localScale.x * 0.9f, card.transform.localScale.y * 0.9f, 1);
                    Image spr = card.GetComponent<Image>();
                    spr.sprite = eastCards1;
                    level1Cards_east.Add(card);
                    Vector3 ps = tempPos1.transform.localPosition;
                    if (i == cardBeans1_east.Count - 1)
                    { //是第一个
                        ps.y -= 4;
                        ps.x -= 4;
                    }
                    ps.x += 5;
                    ps.x += i;
                    ps.y += 4;


                    if (animated)
                    {
                        ps.z = -1000;
                    }

                    if (animated)
                    {
                        card.transform.SetParent(this.transform, false);
                        card.transform.DOLocalMoveZ(0, AnimationTime_Init * i).onComplete += () =>
                        {
                            card.transform.SetParent(showCardsLayer.transform, true);
                        };
                    }
                    else
                    {
                        card.transform.SetParent(showCardsLayer.transform, false);
                    }
                    card.transform.localPosition = ps;
                }
            }

            // Passes the same bean lists that sized the object lists, which keeps the index
            // pairing in initEastCardsData in range.
            initEastCardsData(cardBeans3_east, cardBeans2_east, cardBeans1_east);
        }

        /// <summary>
        /// Binds each bean to the Card component at the same index in the matching level list, then
        /// wires the input callbacks. It assumes each object list has at least as many entries as
        /// its data list, which holds when called from initEastCards.
        /// </summary>
        void initEastCardsData(List<CardBean> cards3Data, List<CardBean> cards2Data, List<CardBean> cards1Data)
        {
            if (cards3Data.Count > 0)
            {
                for (int i = 0; i < cards3Data.Count; i++)
                {
                    CardBean eastCardBean = cards3Data[i];
                    GameObject eastCardObj = this.level3Cards_east[i];
                    Card script = eastCardObj.GetComponent<Card>();

                    script.bean = eastCardBean;

                    // clickCallBack is replaced by assignment, but longTapCallBack is added with
                    // +=, so binding the same object again subscribes longTapCard one more time.
                    script.clickCallBack = clickCard;
                    script.longTapCallBack += longTapCard;

                }
            }

            if (cards2Data.Count > 0)
            {
                for (int i = 0; i < cards2Data.Count; i++)
                {
                    CardBean eastCard = cards2Data[i];
                    GameObject eastCardObj = this.level2Cards_east[i];
                    Card script = eastCardObj.GetComponent<Card>();

                    script.bean = eastCard;

                    script.clickCallBack = clickCard;
                    script.longTapCallBack += longTapCard;
                }
            }

            if (cards1Data.Count > 0)
            {
                for (int i = 0; i < cards1Data.Count; i++)
                {
                    CardBean whiteCard = cards1Data[i];
                    GameObject whiteCardObj = this.level1Cards_east[i];
                    Card script = whiteCardObj.GetComponent<Card>();

                    script.bean = whiteCard;
                    script.clickCallBack = clickCard;
                    script.longTapCallBack += longTapCard;
                }
            }
        }

        /// <summary>
        /// Fills the paste-colour chooser from a player's six card lists. Rows 1 to 5 of
        /// view_choosePasteCard stand for white, blue, green, red and brown. Each row's first child
        /// shows when that colour has cards, and its inner child shows when any of those cards has
        /// fnum equal to 2. Gold uses child 6 directly and has no inner marker.
        /// </summary>
        void showPlayerPasteCard(GameObject thePlayer)
        {
            // The panel is activated before the empty check, so a player with no cards sees the
            // panel with the row states from its last use.
            view_choosePasteCard.SetActive(true);

            Player playerScript = thePlayer.GetComponent<Player>();
            int countWhite = playerScript.bean.whiteCards.Count;
            int countBlue = playerScript.bean.blueCards.Count;
            int countGreen = playerScript.bean.greenCards.Count;
            int countRed = playerScript.bean.redCards.Count;
            int countBrown = playerScript.bean.brownCards.Count;
            int countGold = playerScript.bean.goldCards.Count;
            if (countWhite + countBlue + countGreen + countRed + countBrown + countGold == 0)
            {
                return;
            }
            if (countWhite > 0)
            {
                view_choosePasteCard.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                // The marker is switched off for each non-matching card and on at the first card
                // with fnum 2, where the loop breaks. For [1, 2, 1] it ends on, and for [1, 1] it
                // ends off.
                for (int i = 0; i < playerScript.bean.whiteCards.Count; i++)
                {
                    CardBean cardData = playerScript.bean.whiteCards[i];
                    if (cardData.fnum == 2)
                    {
                        //显示夹板
                        view_choosePasteCard.transform.GetChild(1).GetChild(0).GetChild(0).gameObject.SetActive(true);
                        break;
                    }
                    else
                    {
                        view_choosePasteCard.transform.GetChild(1).GetChild(0).GetChild(0).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                view_choosePasteCard.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
            }
            if (countBlue > 0)
            {
                view_choosePasteCard.transform.GetChild(2).GetChild(0).gameObject.SetActive(true);
                for (int i = 0; i < playerScript.bean.blueCards.Count; i++)
                {
                    CardBean cardData = playerScript.bean.blueCards[i];
                    if (cardData.fnum == 2)
                    {
                        //显示夹板
                        view_choosePasteCard.transform.GetChild(2).GetChild(0).GetChild(0).gameObject.SetActive(true);
                        break;
                    }
                    else
                    {
                        view_choosePasteCard.transform.GetChild(2).GetChild(0).GetChild(0).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                view_choosePasteCard.transform.GetChild(2).GetChild(0).gameObject.SetActive(false);
            }
            if (countGreen > 0)
            {
                view_choosePasteCard.transform.GetChild(3).GetChild(0).gameObject.SetActive(true);
                for (int i = 0; i < playerScript.bean.greenCards.Count; i++)
                {
                    CardBean cardData = playerScript.bean.greenCards[i];
                    if (cardData.fnum == 2)
                    {
                        //显示夹板
                        view_choosePasteCard.transform.GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(true);
                        break;
                    }
                    else
                    {
                        view_choosePasteCard.transform.GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                view_choosePasteCard.transform.GetChild(3).GetChild(0).gameObject.SetActive(false);
            }
            if (countRed > 0)
            {
                view_choosePasteCard.transform.GetChild(4).GetChild(0).gameObject.SetActive(true);
                for (int i = 0; i < playerScript.bean.redCards.Count; i++)
                {
                    CardBean cardData = playerScript.bean.redCards[i];
                    if (cardData.fnum == 2)
                    {
                        //显示夹板
                        view_choosePasteCard.transform.GetChild(4).GetChild(0).GetChild(0).gameObject.SetActive(true);
                        break;
                    }
                    else
                    {
                        view_choosePasteCard.transform.GetChild(4).GetChild(0).GetChild(0).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                view_choosePasteCard.transform.GetChild(4).GetChild(0).gameObject.SetActive(false);
            }
            if (countBrown > 0)
            {
                view_choosePasteCard.transform.GetChild(5).GetChild(0).gameObject.SetActive(true);
                for (int i = 0; i < playerScript.bean.brownCards.Count; i++)
                {
                    CardBean cardData = playerScript.bean.brownCards[i];
                    if (cardData.fnum == 2)
                    {
                        //显示夹板
                        view_choosePasteCard.transform.GetChild(5).GetChild(0).GetChild(0).gameObject.SetActive(true);
                        break;
                    }
                    else
                    {
                        view_choosePasteCard.transform.GetChild(5).GetChild(0).GetChild(0).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                view_choosePasteCard.transform.GetChild(5).GetChild(0).gameObject.SetActive(false);
            }
            if (countGold > 0)
            {
                view_choosePasteCard.transform.GetChild(6).gameObject.SetActive(true);
            }
            else
            {
                view_choosePasteCard.transform.GetChild(6).gameObject.SetActive(false);
            }
        }

        //粘贴卡牌代码
        public void btn_pasteWhiteClick()
        {
            if (me == null)
            {
                ShowToast("你在旁观，不能操作");
                return;
            }
            view_choosePasteCard.SetActive(false);
            ShowSubmitBtn();
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            actionBean.pasteColor = (int)CardPasteColor.White;
        }
        /// <summary>
        /// Same flow for blue: hide the chooser, store the colour in the local actionBean, then
        /// show the submit button.
        /// </summary>
        public void btn_pasteBlueClick()
        {
            if (me == null)
            {
                ShowToast("你在旁观，不能操作");
                return;
            }
            view_choosePasteCard.SetActive(false);
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            actionBean.pasteColor = (int)CardPasteColor.Blue;
            ShowSubmitBtn();
        }
        /// <summary>
        /// Same flow for green.
        /// </summary>
        public void btn_pasteGreenClick()
        {
            if (me == null)
            {
                ShowToast("你在旁观，不能操作");
                return;
            }
            view_choosePasteCard.SetActive(false);
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            actionBean.pasteColor = (int)CardPasteColor.Green;
            ShowSubmitBtn();
        }
        /// <summary>
        /// Same flow for red.
        /// </summary>
        public void btn_pasteRedClick()
        {
            if (me == null)
            {
                ShowToast("你在旁观，不能操作");
                return;
            }
            view_choosePasteCard.SetActive(false);
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            actionBean.pasteColor = (int)CardPasteColor.Red;
            ShowSubmitBtn();
        }
        /// <summary>
        /// Same flow for brown.
        /// </summary>
        public void btn_pasteBrownClick()
        {
            if (me == null)
            {
                ShowToast("你在旁观，不能操作");
                return;
            }
            view_choosePasteCard.SetActive(false);
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            actionBean.pasteColor = (int)CardPasteColor.Brown;
            ShowSubmitBtn();
        }
        /// <summary>
        /// Same flow for gold.
        /// </summary>
        public void btn_pasteGoldClick()
        {
            if (me == null)
            {
                ShowToast("你在旁观，不能操作");
                return;
            }
            view_choosePasteCard.SetActive(false);
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            actionBean.pasteColor = (int)CardPasteColor.Gold;
            ShowSubmitBtn();
        }







        /// <summary>
        /// Online only. Lights the highlight (child 5) on every level 1 card that is showing, using
        /// bg_enableCard on the local turn and bg_enableCard2 otherwise. Every other card is hidden
        /// and its index added to unableCardIndex. This method never clears that list, so repeated
        /// calls add the same indices again.
        /// </summary>
        void HandleLevelOneCardsHighlight(bool selfTurn)
        {
            if (GameRuleSetting.instance().mode != GameMode.Online)
            {
                return;
            }

            // Null entries in showCards are skipped and add nothing to unableCardIndex.
            foreach (GameObject cardObj in showCards)
            {
                if (cardObj != null)
                {
                    Card cardScript = cardObj.GetComponent<Card>();
                    GameObject highlight = cardObj.transform.GetChild(5).gameObject;
                    if (highlight != null)
                    {
                        if (cardScript.bean.level == 1 && cardScript.state == CardState.IsShowing)
                        {
                            highlight.SetActive(true);
                            if (selfTurn)
                            {
                                highlight.GetComponent<Image>().sprite = bg_enableCard;
                            }
                            else
                            {
                                highlight.GetComponent<Image>().sprite = bg_enableCard2;
                            }
                        }
                        else
                        {
                            highlight.SetActive(false);
                            unableCardIndex.Add(cardScript.index);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same pass for level 2 showing cards, but the guard is a seated local player, not online
        /// mode, so it also runs in other modes.
        /// </summary>
        void HandleLevelTwoCardsHighlight(bool selfTurn)
        {
            if (me == null)
            {
                return;
            }

            foreach (GameObject cardObj in showCards)
            {
                if (cardObj != null)
                {
                    Card cardScript = cardObj.GetComponent<Card>();
                    GameObject highlight = cardObj.transform.GetChild(5).gameObject;
                    if (highlight != null)
                    {
                        if (cardScript.bean.level == 2 && cardScript.state == CardState.IsShowing)
                        {
                            highlight.SetActive(true);
                            if (selfTurn)
                            {
                                highlight.GetComponent<Image>().sprite = bg_enableCard;
                            }
                            else
                            {
                                highlight.GetComponent<Image>().sprite = bg_enableCard2;
                            }
                        }
                        else
                        {
                            highlight.SetActive(false);
                            unableCardIndex.Add(cardScript.index);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Online only. Highlights cards with exactly three fortresses where one of the entries is
        /// the local user's id; every other card is hidden and its index goes into unableCardIndex.
        /// With fortresses [5, 8, 12] and local id 8 the card lights, while two entries or a
        /// missing id does not.
        /// </summary>
        void HandleAwardCardsHighlight(bool selfTurn)
        {
            if (GameRuleSetting.instance().mode != GameMode.Online)
            {
                return;
            }
            foreach (GameObject cardObj in showCards)
            {
                if (cardObj != null)
                {
                    Card cardScript = cardObj.GetComponent<Card>();
                    GameObject highlight = cardObj.transform.GetChild(5).gameObject;
                    if (highlight != null)
                    {
                        if (cardScript.bean.fortresses.Count == 3 && cardScript.bean.fortresses.Contains(NetManager.Instance().userData.userid))
                        {
                            highlight.SetActive(true);
                            if (selfTurn)
                            {
                                highlight.GetComponent<Image>().sprite = bg_enableCard;
                            }
                            else
                            {
                                highlight.GetComponent<Image>().sprite = bg_enableCard2;
                            }

                        }
                        else
                        {
                            highlight.SetActive(false);
                            unableCardIndex.Add(cardScript.index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the card's bean to the player list for pasteColor. For every colour except gold,
        /// the list is then scanned, including the bean just added, and the same bean is appended
        /// once more if any entry has fnum equal to 2. So pasting onto a list that already holds an
        /// fnum 2 card raises the count by 2. An unknown colour value changes nothing.
        /// </summary>
        void pasteCard(GameObject theplayer, int pasteColor, GameObject theCard)
        {
            Player playerScript = theplayer.GetComponent<Player>();
            Card cardScript = theCard.GetComponent<Card>();
            switch (pasteColor)
            {
                case (int)CardPasteColor.White:
                    playerScript.bean.whiteCards.Add(cardScript.bean);
                    for (int i = 0; i < playerScript.bean.whiteCards.Count; i++)
                    {
                        CardBean cardData = playerScript.bean.whiteCards[i];
                        if (cardData.fnum == 2)
                        {
                            playerScript.bean.whiteCards.Add(cardScript.bean);
                            break;
                        }
                    }
                    break;
                case (int)CardPasteColor.Blue:
                    playerScript.bean.blueCards.Add(cardScript.bean);
                    for (int i = 0; i < playerScript.bean.blueCards.Count; i++)
                    {
                        CardBean cardData = playerScript.bean.blueCards[i];
                        if (cardData.fnum == 2)
                        {
                            playerScript.bean.blueCards.Add(cardScript.bean);
                            break;
                        }
                    }
                    break;
                case (int)CardPasteColor.Green:
                    playerScript.bean.greenCards.Add(cardScript.bean);
                    for (int i = 0; i < playerScript.bean.greenCards.Count; i++)
                    {
                        CardBean cardData = playerScript.bean.greenCards[i];
                        if (cardData.fnum == 2)
                        {
                            playerScript.bean.greenCards.Add(cardScript.bean);
                            break;
                        }
                    }
                    break;
                case (int)CardPasteColor.Red:
                    playerScript.bean.redCards.Add(cardScript.bean);
                    for (int i = 0; i < playerScript.bean.redCards.Count; i++)
                    {
                        CardBean cardData = playerScript.bean.redCards[i];
                        if (cardData.fnum == 2)
                        {
                            playerScript.bean.redCards.Add(cardScript.bean);
                            break;
                        }
                    }
                    break;
                case (int)CardPasteColor.Brown:
                    playerScript.bean.brownCards.Add(cardScript.bean);
                    for (int i = 0; i < playerScript.bean.brownCards.Count; i++)
                    {
                        CardBean cardData = playerScript.bean.brownCards[i];
                        if (cardData.fnum == 2)
                        {
                            playerScript.bean.brownCards.Add(cardScript.bean);
                            break;
                        }
                    }
                    break;
                case (int)CardPasteColor.Gold:
                    playerScript.bean.goldCards.Add(cardScript.bean);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hides the chooser and, when a card was clicked, returns it by its state: an IsOrder card
        /// through SendBackOrderCard, an IsShowing card through sendBackCard, and any other state
        /// through SendBackOrderInCards. The gold stone is returned only inside that branch, so
        /// with no clicked card a held gold stone stays where it is.
        /// </summary>
        public void btn_closePasteView_click()
        {
            view_choosePasteCard.SetActive(false);
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            if (actionBean.card_click != null)
            {
                Card cardScript = actionBean.card_click.GetComponent<Card>();
                if (cardScript.state == CardState.IsOrder)
                {
                    SendBackOrderCard();
                }
                else if (cardScript.state == CardState.IsShowing)
                {
                    sendBackCard();
                }
                else
                {
                    SendBackOrderInCards();
                }
                if (actionBean.stone_gold != null)
                {
                    sendBackStone(actionBean.stone_gold);
                }
            }
        }

        /// <summary>
        /// Joins the numbers, each followed by one space, so [3, 7] gives "3 7 " with a trailing
        /// space and an empty list gives an empty string.
        /// </summary>
        string numListToString(List<int> list)
        {
            string str = string.Empty;
            foreach (int num in list)
            {
                str += num + " ";
            }
            return str;
        }
    }


}
