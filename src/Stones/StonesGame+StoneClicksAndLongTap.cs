/*
 * Handles the local player's taps on stones and long-taps on cards, building a pending move in the
 * player's UserActionBean: picked stones in stones_click, a reserved card in card_click, the
 * attached stone_gold and the isWanted flag. A new stone pick first cancels any chosen card. A new
 * card reservation first returns every picked stone and any earlier card. sendBackStone undoes one
 * stone pick, renumbers the remaining picks and animates the stone back onto its pile. The shared
 * forbidClick flag blocks a second selection while the choose box is still opening. The submit
 * button appears once the selection is complete.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Stones
{
    public partial class StonesGame : AlvaraGameControl
    {

        #region 点击宝石

        /// <summary>
        /// A History-mode tap does nothing. In Guide mode only the stone the tutorial expects is
        /// handled. Otherwise the tap acts only in PlayerTurn or ChooseExtStone. A stone already
        /// chosen is sent back; an unchosen one is checked by JudgeStone and animated into the
        /// choose area.
        /// </summary>
        private void clickStone(Stone stoneScript)
        {
            if(GameRuleSetting.instance().mode == GameMode.History)
            {
                return;
            }

            if(GameRuleSetting.instance().mode == GameMode.Guide)
            {
                // Guide page 1 accepts only the stone at index 15 plus the current step, for steps
                // 0 to 2; for example, step 1 accepts only index 16. After StartNextGuideStep the
                // tap continues into normal handling.
                if (guidePageIndex == 1 && stoneScript.index == 15 + guidePageStep && guidePageStep < 3)
                {
                    StartNextGuideStep();
                }
                else
                {
                    return;
                }
            }

            if (state != GameState.PlayerTurn && state != GameState.ChooseExtStone)
            {
                return;
            }

            UserActionBean actionBean = me.GetComponent<Player>().actionBean;

            // An index-20 stone is never picked by tapping. A tap on it only matters when it is
            // the gold stone attached to the current card, and then both the stone and the card
            // are returned.
            if (stoneScript.index == 20)
            {
                if (stoneScript.gameObject == actionBean.stone_gold)
                {
                    sendBackStone(actionBean.stone_gold);
                    sendBackCard();
                }
                return;
            }

            if (stoneScript.choosed)
            {
                GameObject go = stoneScript.gameObject;
                sendBackStone(go);
            }
            else
            {
                // Picking a stone cancels a chosen card. The undo call depends on the card's
                // state: IsShowing uses sendBackCard, IsOrder uses SendBackOrderCard, and any
                // other state uses SendBackOrderInCards. For the first two, a card with special 1
                // or 3 also hides view_choosePasteCard.
                if (actionBean.card_click != null) 
                {
                    Card cs = actionBean.card_click.GetComponent<Card>();

                    if (cs.state == CardState.IsShowing)
                    {
                        sendBackCard();
                        if (cs.bean.special == 1 || cs.bean.special == 3)
                        {
                            view_choosePasteCard.SetActive(false);
                        }
                    }
                    else if (cs.state == CardState.IsOrder)
                    {
                        SendBackOrderCard();
                        if (cs.bean.special == 1 || cs.bean.special == 3)
                        {
                            view_choosePasteCard.SetActive(false);
                        }
                    }
                    else
                    {
                        SendBackOrderInCards();
                    }

                    // The gold stone that came with the cancelled card goes back to its pile as
                    // well.
                    if (actionBean.stone_gold != null) 
                    {
                        sendBackStone(actionBean.stone_gold);
                    }
                }


                // In ChooseExtStone only one stone may be taken, and it cannot be the one at
                // rejectStoneIndex; either case shows a toast and changes nothing more.
                if ((state == GameState.ChooseExtStone) && stoneScript.index == rejectStoneIndex)
                {
                    ShowToast("请选择其他宝石");
                    return;
                }
                if ((state == GameState.ChooseExtStone) && actionBean.stones_click.Count == 1)
                {
                    ShowToast("已经选了一个了");
                    return;
                }


                // When JudgeStone refuses the stone, nothing more happens, though any card choice
                // has already been cleared above.
                if (JudgeStone(me, stoneScript.index))
                {
                    // forbidClick stays set until the OpenChooseBox tween finishes, so a second
                    // tap during the opening animation is ignored. When OpenChooseBox returns
                    // null, the flag is cleared at once and the stone is picked immediately.
                    if (forbidClick)
                    {
                        return;
                    }
                    forbidClick = true;

                    Tweener t = OpenChooseBox(me);
                    if (t != null)
                    {
                        t.onComplete = () =>
                        {
                            forbidClick = false;
                            // += appends to the completion of playerChooseStone's tween. Once the
                            // stone lands, the submit button shows when the pick is full: one
                            // stone in ChooseExtStone, three otherwise, or sooner if
                            // JudgeHaveStones returns false. For example, with two picks and
                            // JudgeHaveStones true, no button appears.
                            playerChooseStone(me, stoneScript.index).onComplete += () =>
                            {
                                if (state == GameState.ChooseExtStone)
                                {
                                    if (actionBean.stones_click.Count == 1 || !JudgeHaveStones())
                                    {
                                        ShowSubmitBtn();
                                    }
                                }
                                else
                                {
                                    if (actionBean.stones_click.Count == 3 || !JudgeHaveStones())
                                    {
                                        ShowSubmitBtn();
                                    }
                                }
                            };
                        };
                    }
                    else 
                    {
                        // Same sequence as the tween callback above, run immediately because there
                        // is no opening animation to wait for.
                        forbidClick = false;
                        playerChooseStone(me, stoneScript.index).onComplete += () =>
                        {
                            if (state == GameState.ChooseExtStone)
                            {
                                if (actionBean.stones_click.Count == 1 || !JudgeHaveStones())
                                {
                                    ShowSubmitBtn();
                                }
                            }
                            else
                            {
                                if (actionBean.stones_click.Count == 3 || !JudgeHaveStones())
                                {
                                    ShowSubmitBtn();
                                }
                            }
                        };
                    }

                }

            }
        }

        /// <summary>
        /// Returns the stone linked to a delete control to its pile after playing sounds[5]. Guide
        /// mode ignores it.
        /// </summary>
        private void clickDeleteStone(DeleteStone deleteStoneScript)
        {
            if(GameRuleSetting.instance().mode == GameMode.Guide)
            {
                return;
            }

            audioPlayer.playSound(audioPlayer.sounds[5]);

            GameObject stone = deleteStoneScript.stone;

            sendBackStone(stone);
        }

        /// <summary>
        /// Undoes one stone pick and returns the move tween. It hides the submit button and the
        /// stone's first child, clears choosed, appends the stone to the matching pile list and
        /// refreshes counts. It also reparents the stone to stonesLayer and tweens it to its pile
        /// slot.
        /// </summary>
        private Tweener sendBackStone(GameObject stone_back)
        {
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;

            btn_submit.SetActive(false);
            GameObject num = stone_back.transform.GetChild(0).gameObject;
            num.SetActive(false);
            Stone stone_back_Script = stone_back.GetComponent<Stone>();
            stone_back_Script.choosed = false;

            if (stone_back_Script.index != 20)
            {
                // Only non-gold stones are in stones_click; the index-20 stone is tracked
                // separately through stone_gold.
                actionBean.stones_click.Remove(stone_back);

                Transform stoneGroup_me_choose = me.transform.GetChild(1);
                // index_choose is a 1-based slot number, and slot n is child n of me's second
                // child. For example, removing B from A,B,C moves C from index_choose 3 to 2, and
                // C tweens to child 2; stones already in place are not moved.
                for (int i = 0; i < actionBean.stones_click.Count; i++)
                {
                    GameObject tempStone = actionBean.stones_click[i];
                    if (tempStone != null)
                    {
                        Stone tempStoneScript = tempStone.GetComponent<Stone>();
                        if (tempStoneScript.index_choose != i + 1)
                        {
                            tempStoneScript.index_choose = i + 1;
                            Transform stonePosition = stoneGroup_me_choose.GetChild(i + 1);
                            tempStone.transform.DOMove(stonePosition.position, AnimationTime);
                        }
                    }
                }
            }

            Transform transform = null;


            // The pile anchor is a child of cardGroup_east at index+6 when needShowEastCard is
            // set, else a child of cardGroup at index. For example, index 17 uses east child 23 or
            // plain child 17.
            if (needShowEastCard)
            {
                transform = cardGroup_east.transform.GetChild(stone_back_Script.index + 6);
            }
            else
            {
                transform = cardGroup.transform.GetChild(stone_back_Script.index);
            }

            Vector3 position = transform.localPosition;
            // ChangeStonePosition gets the pile's count before the Add, so the stone takes the
            // next stack offset; with three whites already there it gets offset 3. showStonesNum
            // receives 21 to 26 in east mode and the StoneType value otherwise.
            switch (stone_back_Script.index)
            {
                case 15:
                    position = ChangeStonePosition(position, whiteStones.Count);
                    whiteStones.Add(stone_back);
                    if (needShowEastCard)
                        showStonesNum(21);
                    else
                        showStonesNum((int) StoneType.White);
                    break;
                case 16:
                    position = ChangeStonePosition(position, blueStones.Count);
                    blueStones.Add(stone_back);
                    if (needShowEastCard)
                        showStonesNum(22);
                    else
                        showStonesNum((int) StoneType.Blue);
                    break;
                case 17:
                    position = ChangeStonePosition(position, greenStones.Count);
                    greenStones.Add(stone_back);
                    if (needShowEastCard)
                        showStonesNum(23);
                    else
                        showStonesNum((int) StoneType.Green);
                    break;
                case 18:
                    position = ChangeStonePosition(position, redStones.Count);
                    redStones.Add(stone_back);
                    if (needShowEastCard)
                        showStonesNum(24);
                    else
                        showStonesNum((int) StoneType.Red);
                    break;
                case 19:
                    position = ChangeStonePosition(position, brownStones.Count);
                    brownStones.Add(stone_back);
                    if (needShowEastCard)
                        showStonesNum(25);
                    else
                        showStonesNum((int) StoneType.Brown);
                    break;
                case 20:
                    position = ChangeStonePosition(position, goldStones.Count);
                    // Clearing stone_gold detaches the gold stone from the pending card action.
                    actionBean.stone_gold = null;
                    goldStones.Add(stone_back);
                    if (needShowEastCard)
                        showStonesNum(26);
                    else
                        showStonesNum((int) StoneType.Gold);
                    break;
            }
            ShowSelfStonesNum(true);

            // SetParent with worldPositionStays true keeps the stone where it is on screen.
            // localPosition is then rebuilt from that world point, so the tween starts from the
            // stone's current spot.
            stone_back.transform.SetParent(stonesLayer.transform, true);
            stone_back.transform.localPosition = stonesLayer.transform.InverseTransformPoint(stone_back.transform.position);
            // The target is the anchor's localPosition, changed to world space through this game
            // object's transform for DOMove.
            Tweener t = stone_back.transform.DOMove(this.transform.TransformPoint(position), AnimationTime);
            // The landing sound is sounds[1] of the stone's own audio player, played when the move
            // finishes.
            t.onComplete = () =>
            {
                AlvaraAudioPlayer audio = stone_back.GetComponent<AlvaraAudioPlayer>();
                audio.playSound(audio.sounds[1]);
            };
            // Returning the index-20 stone never closes the choose box. It closes only when the
            // last ordinary pick has left stones_click.
            if (stone_back_Script.index != 20 && actionBean.stones_click.Count == 0)
            {
                CloseChooseBox(me);
            }
            return t;
        }

        #endregion


        #region 长按卡片

        /// <summary>
        /// Reserves a card on long-press. History mode ignores it. Guide mode accepts only card 9
        /// at step 2 with no card already chosen. Otherwise it works only in PlayerTurn and for
        /// cards not listed in unableCardIndex. Showing cards and other cards take separate
        /// branches.
        /// </summary>
        private void longTapCard(Card cardScript)
        {
            if(GameRuleSetting.instance().mode == GameMode.History)
            {
                return;
            }

            if(GameRuleSetting.instance().mode == GameMode.Guide)
            {
                UserActionBean actionBean1 = me.GetComponent<Player>().actionBean;
                if (guidePageStep == 2 && cardScript.index == 9 && actionBean1.card_click == null)
                {
                    StartNextGuideStep();
                }
                else
                {
                    return;
                }
            }


            if (state != GameState.PlayerTurn)
            {
                return;
            }

            if (unableCardIndex.Contains(cardScript.index))
            {
                return;
            }
            
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
                        
            if (cardScript.state == CardState.IsShowing)
            {
                // A card with a non-empty fortresses list is refused unless that list contains the
                // current user's id.
                if (cardScript.bean.fortresses.Count > 0 && !cardScript.bean.fortresses.Contains(NetManager.Instance().userData.userid))
                {
                    ShowToast("此卡不能操作");
                    return;
                }

                Player meScript = me.GetComponent<Player>();
                // Nothing happens once the player already holds three wanted cards.
                if(meScript.bean.wanteds.Count < 3)
                {
                    // num is read before the loop because each sendBackStone call removes the
                    // stone from stones_click. Index 0 is always the next one left, so three picks
                    // mean three calls, each on the current first stone.
                    if (actionBean.stones_click.Count > 0)
                    {
                        int num = actionBean.stones_click.Count;
                        for (int i = 0; i < num; i++)
                        {
                            sendBackStone(actionBean.stones_click[0]);
                        }
                    }
                    // Long-tapping the showing card that is already chosen does nothing.
                    if (actionBean.index_click != cardScript.index)
                    {
                        if (actionBean.card_click != null)
                        {
                            Card cs = actionBean.card_click.GetComponent<Card>();
                            if (cs.state == CardState.IsShowing)
                            {
                                sendBackCard();
                                if (cs.bean.special == 1 || cs.bean.special == 3)
                                {
                                    view_choosePasteCard.SetActive(false);
                                }
                            }
                            else if (cs.state == CardState.IsOrder)
                            {
                                SendBackOrderCard();
                                if (cs.bean.special == 1 || cs.bean.special == 3)
                                {
                                    view_choosePasteCard.SetActive(false);
                                }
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
                        // Like stone picks, the card reservation waits for the choose box to open
                        // and ignores repeat long-taps meanwhile.
                        if (forbidClick)
                        {
                            return;
                        }
                        forbidClick = true;
                      
                        Tweener t = OpenChooseBox(me);
                        if (t != null)
                        {
                            t.onComplete = () =>
                            {
                                forbidClick = false;
                                // The callback is assigned with =, replacing any earlier one, and
                                // shows the submit button when the card arrives. isWanted is set.
                                // If the gold pile is not empty, a gold stone is also picked by
                                // passing the StoneType.Gold value.
                                playerChooseCard(me, cardScript.index).onComplete = () =>
                                {
                                    ShowSubmitBtn();
                                };
                                actionBean.isWanted = true;
                                if (goldStones.Count > 0)
                                {
                                    playerChooseStone(me, (int) StoneType.Gold);
                                }
                            };
                        }
                        else 
                        {
                            forbidClick = false;
                            playerChooseCard(me, cardScript.index).onComplete = () =>
                            {
                                ShowSubmitBtn();
                            };
                            actionBean.isWanted = true;
                            if (goldStones.Count > 0)
                            {
                                playerChooseStone(me, (int) StoneType.Gold);
                            }
                        }

                    }

                }
            }
            else
            {

                // A long-tap on a card other than a showing one is ignored if a different card of
                // the same state and level is already chosen. The same card passes on and is
                // toggled off below.
                if (actionBean.card_click != null)
                {
                    Card card_now = actionBean.card_click.GetComponent<Card>();
                    if (card_now.state == cardScript.state
                        && card_now.bean.level == cardScript.bean.level
                        && actionBean.card_click.GetComponent<Card>().bean.id != cardScript.bean.id)
                    {
                        return;
                    }
                }

                Player meScript = me.GetComponent<Player>();
                if (meScript.bean.wanteds.Count < 3)
                {
                    if (actionBean.stones_click.Count > 0)
                    {
                        int num = actionBean.stones_click.Count;
                        for (int i = 0; i < num; i++)
                        {
                            sendBackStone(actionBean.stones_click[0]);
                        }
                    }
                    // Long-tapping the card that is already chosen cancels it through
                    // SendBackOrderInCards and returns its gold stone.
                    if (actionBean.card_click != null && actionBean.card_click.GetComponent<Card>().bean.id == cardScript.bean.id)
                    {
                        SendBackOrderInCards();
                        if (actionBean.stone_gold != null)
                        {
                            sendBackStone(actionBean.stone_gold);
                        }
                    }
                    else
                    {
                        if (actionBean.card_click != null)
                        {
                            Card cs = actionBean.card_click.GetComponent<Card>();
                            if (cs.state == CardState.IsShowing)
                            {
                                sendBackCard();
                                if (cs.bean.special == 1 || cs.bean.special == 3)
                                {
                                    view_choosePasteCard.SetActive(false);
                                }
                            }
                            else if (cs.state == CardState.IsOrder)
                            {
                                SendBackOrderCard();
                                if (cs.bean.special == 1 || cs.bean.special == 3)
                                {
                                    view_choosePasteCard.SetActive(false);
                                }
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
                        if (forbidClick)
                        {
                            return;
                        }
                        forbidClick = true;

                        Tweener t = OpenChooseBox(me);
                        if (t != null)
                        {
                            t.onComplete = () =>
                            {
                                forbidClick = false;
                                actionBean.isWanted = true;
                                // Cards with special, rcolor or fnum above zero go through
                                // PlayerOrderInEastCards; all others go through
                                // PlayerOrderInCards. Both receive the card's level, not its
                                // index.
                                if (cardScript.bean.special > 0 || cardScript.bean.rcolor > 0 || cardScript.bean.fnum > 0)
                                {
                                    PlayerOrderInEastCards(me, cardScript.bean.level).onComplete = () =>
                                    {
                                        ShowSubmitBtn();
                                    };
                                }
                                else 
                                {
                                    PlayerOrderInCards(me, cardScript.bean.level).onComplete = () =>
                                    {
                                        ShowSubmitBtn();
                                    };
                                }
                               
                                if (goldStones.Count > 0)
                                {
                                    playerChooseStone(me, (int) StoneType.Gold);
                                }
                            };
                        }
                        else
                        {
                            // No opening tween to wait for, so the card is ordered and the gold
                            // stone taken at once, with the same rules as the callback above.
                            forbidClick = false;
                            actionBean.isWanted = true;
                            if (cardScript.bean.special > 0 || cardScript.bean.rcolor > 0 || cardScript.bean.fnum > 0)
                            {
                                PlayerOrderInEastCards(me, cardScript.bean.level).onComplete = () =>
                                {
                                    ShowSubmitBtn();
                                };
                            }
                            else
                            {
                                PlayerOrderInCards(me, cardScript.bean.level).onComplete = () =>
                                {
                                    ShowSubmitBtn();
                                };
                            }

                            if (goldStones.Count > 0)
                            {
                                playerChooseStone(me, (int) StoneType.Gold);
                            }
                        }

                    }
                }
            }
        }

        #endregion
    }

}
