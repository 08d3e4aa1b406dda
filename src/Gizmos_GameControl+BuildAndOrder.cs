/*
 * Animates and applies moving a card into a player's built area or want area, then runs each
 * triggered card effect in turn. PlayerBuildCard and PlayerOrderCard take a card from a face-up
 * row (1–3), a search pile (5–7) or, for building, the want list (4), and update the player's data
 * first. Once the animation ends they hand off to StartBuildBoom or StartOrderBoom. Those walk the
 * player's buildCards or orderCards one at a time through PlayerBoomACard callbacks, then close
 * with ChangeBoomStatus(false) and JudgeAfterBoom. Search picks first call PutBackSearchingCards,
 * which depends on the shared nowSearchCardFrom and clears it to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

/// <summary>
/// Gizmos牌局控制类
/// </summary>
public partial class Gizmos_GameControl : AlvaraBaseGameControl
{
    /// <summary>
    /// 玩家建造卡牌
    /// </summary>
    /// <param name="seatNum">建造人座位号</param>
    /// <param name="cardFrom">卡牌来源：1,2,3牌堆，4心愿牌，5,6,7搜寻牌堆</param>
    /// <param name="cardIndex">卡牌牌堆index</param>
    void PlayerBuildCard(int seatNum, int cardFrom, int cardIndex)
    {
        // One duration for each move and shrink step of the build animation, so the three
        // animation branches below stay in step.
        float buildDuration = 0.3f;
        Gizmos_PlayerControl playerControl = playerControls[seatNum];

        GameObject card = null;
        Gizmos_CardControl cardControl = null;
        Gizmos_CardBean cardBean = null;
        switch (cardFrom)
        {
            case 1:
                // Face-up row slots are nulled before AddACard refills the same index, so the slot
                // is free for the replacement card.
                card = cards1_show[cardIndex];
                cards1_show[cardIndex] = null;
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                AddACard(1, cardIndex);
                break;
            case 2:
                card = cards2_show[cardIndex];
                cards2_show[cardIndex] = null;
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                AddACard(2, cardIndex);
                break;
            case 3:
                card = cards3_show[cardIndex];
                cards3_show[cardIndex] = null;
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                AddACard(3, cardIndex);
                break;
            case 4:
                // Want cards exist as data for every seat, but only the local seat has matching
                // GameObjects in wantedCards. For any other seat, card stays null and the
                // card==null branch below creates one.
                cardBean = playerControl.playerBean.wantCards[cardIndex];
                playerControl.playerBean.wantCards.Remove(cardBean);
                if (seatNum == meSeat)
                {
                    // wantedCards is expected to line up index for index with wantCards for the
                    // local seat, so the same cardIndex picks both the data and its visual.
                    card = wantedCards[cardIndex];
                    cardControl = card.GetComponent<Gizmos_CardControl>();
                    wantedCards.Remove(card);
                    // Lays out the remaining want cards again from the anchor, 20 units left per
                    // index. For example, after removing one of three cards, the two left sit at x
                    // offsets 0 and -20, closing the gap.
                    for (int i = 0; i < wantedCards.Count; i++)
                    {
                        GameObject card1 = wantedCards[i];
                        Vector3 position = transform_wantCards.position;
                        position = layer_activeShow.transform.InverseTransformPoint(position);
                        position.x -= i * 20;
                        card1.transform.localPosition = position;
                    }
                }
                break;
            case 5:
                // Search indices count from the end of the pile list. cardIndex 0 is the last
                // element, the card drawn on top, so with 10 cards index 1 picks element 8.
                card = cards1[cards1.Count - 1 - cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                cards1.Remove(card);
                break;
            case 6:
                card = cards2[cards2.Count - 1 - cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                cards2.Remove(card);
                break;
            case 7:
                card = cards3[cards3.Count - 1 - cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                cards3.Remove(card);
                break;
        }
        // Game state and score are updated right away. The animation only shows the result, and
        // the refresh calls at its end read this updated data.
        playerControl.playerBean.BuildACard(cardBean);
        PlayerAddScore(seatNum, cardBean.score);//添加得分
        // Only cases 5–7 are greater than 4, so this branch covers cards picked while searching a
        // pile.
        if (cardFrom > 4)
        {
            //搜寻翻牌建造
            PutBackSearchingCards(playerControl.playerBean, false);
            // The flip is done in two halves. Turning to 90 degrees hides the face edge-on, so the
            // card can be swapped for a face-up copy unseen.
            card.transform.DOLocalRotate(new Vector3(0, 90, 0), 0.3f).OnComplete(() =>
            {
                // Unity's Destroy takes effect at the end of the frame, so the old card's position
                // can still be read a few lines below to place its replacement.
                Destroy(card);
                GameObject card1 = CreateACard(cardBean);
                // Passing false keeps local values instead of world values when reparenting. The
                // world position is then set directly from the old card.
                card1.transform.SetParent(layer_activeShow, false);
                card1.transform.position = card.transform.position;
                card1.transform.eulerAngles = new Vector3(0, 90, 0);
                card = card1;
                cardControl = card.GetComponent<Gizmos_CardControl>();
                card.transform.SetAsLastSibling();
                // Turns the new card face-up, pauses, flies it to the player's built-card counter
                // while shrinking to 0.8, waits, then shrinks it to 0.3 before removal.
                DOTween.Sequence().Append(card1.transform.DORotate(Vector3.zero, 0.3f)).AppendInterval(0.3f)
                                        .Append(card.transform.DOMove(playerControl.image_card_num1.transform.position, buildDuration))
                                        .Join(card.transform.DOScale(0.8f, buildDuration)).AppendInterval(0.5f)
                                        .Append(card.transform.DOScale(0.3f, buildDuration))
                                        .OnComplete(() =>
                {
                    audioPlayer.playSound(sound_receiveCard);
                    Destroy(card);
                    // After the card is gone, the action count, player panel and skill box are
                    // refreshed to show the state already changed above.
                    RefreshPlayerActionNum(false);
                    RefreshPlayerData(seatNum);
                    RefreshPlayerSkillBox(seatNum);
                    // Effects are checked from the first built card onward. isOrder is true only
                    // for builds from the want list, which tells PlayerBoomACard how to rank
                    // effect priority.
                    if (playerControl.playerBean.buildCards.Count > 0)
                    {
                        StartBuildBoom(seatNum, playerControl.playerBean.buildCards[0], cardFrom == 4, cardBean);
                    }
                    else
                    {
                        // With nothing built there are no effects to trigger, so the effect state
                        // is closed and the turn moves on directly.
                        ChangeBoomStatus(false);
                        JudgeAfterBoom(playerControl.playerBean);
                    }
                });
            });
        }
        else if (card == null)
        {
            // A want card of another seat has no visual, so one is created at that seat's want
            // counter and grown from zero scale.
            card = CreateACard(cardBean);
            card.transform.SetParent(layer_activeShow, false);
            card.transform.position = playerControl.image_order_num2.transform.position;
            card.transform.localScale = Vector2.zero;
            card.transform.SetAsLastSibling();
            DOTween.Sequence().Append(card.transform.DOScale(1, 0.3f))
                                        .Join(card.transform.DOScale(0.8f, buildDuration)).AppendInterval(0.5f)
                                        .Append(card.transform.DOMove(playerControl.image_card_num1.transform.position, buildDuration))
                                        .Join(card.transform.DOScale(0.3f, buildDuration))
                                        .OnComplete(() =>
                                        {
                                            audioPlayer.playSound(sound_receiveCard);
                                            Destroy(card);
                                            RefreshPlayerActionNum(false);
                                            RefreshPlayerData(seatNum);
                                            RefreshPlayerSkillBox(seatNum);
                                            if (playerControl.playerBean.buildCards.Count > 0)
                                            {
                                                StartBuildBoom(seatNum, playerControl.playerBean.buildCards[0], cardFrom == 4, cardBean);
                                            }
                                            else
                                            {
                                                ChangeBoomStatus(false);
                                                JudgeAfterBoom(playerControl.playerBean);
                                            }
                                        });
        }
        else
        {
            // The card already exists on screen, from a face-up row or the local want area. It is
            // brought to the front and flown to the built-card counter.
            card.transform.SetAsLastSibling();
            DOTween.Sequence().Append(card.transform.DOMove(playerControl.image_card_num1.transform.position, buildDuration))
                           .Join(card.transform.DOScale(0.8f, buildDuration)).AppendInterval(0.5f)
                           .Append(card.transform.DOScale(0.3f, buildDuration)).OnComplete(() =>
                           {
                               audioPlayer.playSound(sound_receiveCard);
                               Destroy(card);
                               RefreshPlayerActionNum(false);
                               RefreshPlayerData(seatNum);
                               RefreshPlayerSkillBox(seatNum);
                               if (playerControl.playerBean.buildCards.Count > 0)
                               {
                                   StartBuildBoom(seatNum, playerControl.playerBean.buildCards[0], cardFrom == 4, cardBean);
                               }
                               else
                               {
                                   // Each of the three animation branches ends the same way, so a
                                   // change to what happens after building must be made in all
                                   // three.
                                   ChangeBoomStatus(false);
                                   JudgeAfterBoom(playerControl.playerBean);
                               }
                           });
        }
    }

    /// <summary>
    /// 当建造卡牌后引爆牌堆效果
    /// </summary>
    /// <param name="seatNum">座位号</param>
    /// <param name="cardBean">引爆卡牌</param>
    /// <param name="isOrder"> 是否用愿望卡触发的引爆 用于判定特技引爆优先级</param>
    /// <param name="nowCardBean">购买当前卡牌 如果引爆卡就是购买卡就视为引爆成功</param>
    void StartBuildBoom(int seatNum, Gizmos_CardBean cardBean, bool isOrder, Gizmos_CardBean nowCardBean)
    {
        // Walks buildCards one card at a time. Each step finds its position with IndexOf and moves
        // on to the next card, so the walk ends after the last element.
        Gizmos_PlayerControl playerControl = playerControls[seatNum];
        Gizmos_PlayerBean playerBean = playerControl.playerBean;
        // The card just built does not trigger itself here, so it is skipped and the walk moves to
        // the next built card.
        if (cardBean == nowCardBean)
        {
            int index = playerBean.buildCards.IndexOf(cardBean);
            if (index != playerBean.buildCards.Count - 1)
            {
                index++;
                // Tail call into the next card. For example, with buildCards [A, B, C] and B just
                // built, the chain checks A, skips B, then checks C before finishing.
                StartBuildBoom(seatNum, playerBean.buildCards[index], isOrder, nowCardBean);
            }
            else
            {
                ChangeBoomStatus(false);
                JudgeAfterBoom(playerBean);
            }
        }
        else if (!cardBean.hasUse)
        {
            PlayerBoomACard(seatNum, cardBean, 0, isOrder, nowCardBean, () =>
            {

                // The index is looked up again inside the callback, after the effect has run, so
                // the next step uses the list as it is then.
                int index = playerBean.buildCards.IndexOf(cardBean);
                if (index != playerBean.buildCards.Count - 1)
                {
                    index++;
                    StartBuildBoom(seatNum, playerBean.buildCards[index], isOrder, nowCardBean);
                }
                else
                {
                    ChangeBoomStatus(false);
                    JudgeAfterBoom(playerBean);
                }
            });
        }
        else
        {
            // Used cards are passed over without effect. The walk still goes on to the next card
            // so later unused cards get their turn.
            int index = playerBean.buildCards.IndexOf(cardBean);
            if (index != playerBean.buildCards.Count - 1)
            {
                index++;
                StartBuildBoom(seatNum, playerBean.buildCards[index], isOrder, nowCardBean);
            }
            else
            {
                ChangeBoomStatus(false);
                JudgeAfterBoom(playerBean);
            }
        }
    }

    /// <summary>
    /// 将搜寻卡片放回牌堆
    /// </summary>
    /// <param name="playerBean"></param>
    /// <param name="isClose">是否关闭搜寻时放回（全部放回）</param>
    void PutBackSearchingCards(Gizmos_PlayerBean playerBean, bool isClose)
    {
        // In a normal pick, one card was taken from the searched cards. When the search is closed
        // none was taken, so every revealed card goes back.
        int takenNum = 1;
        if (isClose)
        {
            takenNum = 0;
        }
        List<GameObject> cards = null;
        // nowSearchCardFrom selects the pile (5, 6 or 7) searched at the moment. It must still be
        // set when this runs, since it is reset to 0 at the end.
        switch (nowSearchCardFrom)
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
        // Moves the revealed cards from the top (end of the list) to the bottom (index 0), one at
        // a time. For example, searchMaxNum 3 after a pick rotates 2 cards. The loop stops early
        // if the pile runs out.
        for (int i = 0; i < playerBean.searchMaxNum - takenNum; i++)
        {
            if (cards.Count > 0)
            {
                GameObject card = cards[cards.Count - 1];
                cards.Remove(card);
                cards.Insert(0, card);
            }
            else
            {
                break;
            }
        }
        Vector3 deskCardPos = Vector3.zero;
        switch (nowSearchCardFrom)
        {
            case 5:
                deskCardPos = transform_deskCard1.position;
                break;
            case 6:
                deskCardPos = transform_deskCard2.position;
                break;
            case 7:
                deskCardPos = transform_deskCard3.position;
                break;
        }
        // Stacks the pile visually. The first five cards shift right by 3 units each, giving
        // offsets 0, 3, 6, 9, 12. Every later card stays at 12, and the top card is raised 6
        // units.
        for (int i = 0; i < cards.Count; i++)
        {
            Vector3 position = deskCardPos;
            GameObject card = cards[i];
            // Setting the world position first and then reading localPosition turns the desk
            // anchor into the parent's local space before the offsets are added.
            card.transform.position = position;
            position = card.transform.localPosition;
            if (i < 5)
            {
                position.x += i * 3;
            }
            else
            {
                position.x += 12f;
            }
            if (i == cards.Count - 1)
            {
                position.y += 6f;
            }
            card.transform.localPosition = position;
            // The sibling order follows list order, so the last element, the top of the pile,
            // draws above the rest.
            card.transform.SetSiblingIndex(i);
        }
        // Clears the searched pile so a later call cannot shuffle the same pile again by mistake.
        nowSearchCardFrom = 0;
    }
    /// <summary>
    /// 玩家预期购买卡牌
    /// </summary>
    /// <param name="seatNum">理论购买人座位号</param>
    /// <param name="cardFrom">卡牌来自牌堆：1,2,3，5,6,7搜寻牌堆</param>
    /// <param name="cardIndex">卡牌牌堆index</param>
    void PlayerOrderCard(int seatNum, int cardFrom, int cardIndex)
    {
        // Duration for each move and shrink step when showing another seat's ordered card flying
        // to its counter.
        float orderDuration = 0.3f;
        Gizmos_PlayerControl playerControl = playerControls[seatNum];

        GameObject card = null;
        Gizmos_CardControl cardControl = null;
        Gizmos_CardBean cardBean = null;
        // Same pick logic as PlayerBuildCard, but without case 4: a card already in the want list
        // cannot be ordered again.
        switch (cardFrom)
        {
            case 1:
                card = cards1_show[cardIndex];
                cards1_show[cardIndex] = null;
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                AddACard(1, cardIndex);
                break;
            case 2:
                card = cards2_show[cardIndex];
                cards2_show[cardIndex] = null;
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                AddACard(2, cardIndex);
                break;
            case 3:
                card = cards3_show[cardIndex];
                cards3_show[cardIndex] = null;
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                AddACard(3, cardIndex);
                break;
            case 5:
                card = cards1[cards1.Count - 1 - cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                cards1.Remove(card);
                break;
            case 6:
                card = cards2[cards2.Count - 1 - cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                cards2.Remove(card);
                break;
            case 7:
                card = cards3[cards3.Count - 1 - cardIndex];
                cardControl = card.GetComponent<Gizmos_CardControl>();
                cardBean = cardControl.cardBean;
                cards3.Remove(card);
                break;
        }
        // The card joins the player's want list right away. The effect state is opened before the
        // animation, and the final callback closes it.
        playerControl.playerBean.wantCards.Add(cardBean);
        ChangeBoomStatus(true);
        if (cardFrom > 4)
        {
            //搜寻翻牌预期
            PutBackSearchingCards(playerControl.playerBean, false);
            // Same half-turn flip and face swap as in the build path, followed by the
            // order-specific animation.
            card.transform.DOLocalRotate(new Vector3(0, 90, 0), 0.3f).OnComplete(() =>
            {
                Destroy(card);
                GameObject card1 = CreateACard(cardBean);
                card1.transform.SetParent(layer_activeShow, false);
                card1.transform.position = card.transform.position;
                card1.transform.eulerAngles = new Vector3(0, 90, 0);
                card = card1;
                cardControl = card.GetComponent<Gizmos_CardControl>();
                card.transform.SetAsLastSibling();
                DOTween.Sequence().Append(card1.transform.DORotate(Vector3.zero, 0.3f))
                                     .AppendInterval(0.3f)
                                     .OnComplete(() =>
                                     {
                                         // killSequence holds the move for whichever seat ordered,
                                         // so one chained onComplete can start the effect walk in
                                         // both cases.
                                         Sequence killSequence = DOTween.Sequence();
                                         if (seatNum == meSeat)
                                         {
                                             Vector3 position = transform_wantCards.position;
                                             position = layer_activeShow.transform.InverseTransformPoint(position);
                                             // The new card goes one step left of the last want
                                             // card, at -20 times the count before adding. This
                                             // matches the relayout done in PlayerBuildCard.
                                             position.x -= wantedCards.Count * 20;
                                             // Marking the card as coming from source 4 makes a
                                             // later build of this card use the want-list path.
                                             cardControl.cardFrom = 4;
                                             wantedCards.Add(card);
                                             // Restacks the want cards so the first one sits on
                                             // top and each later card is drawn beneath it.
                                             RefreshSiblingIndexs(wantedCards);
                                             killSequence.Append(card.transform.DOScale(0.325f, 0.5f))
                                                         .Join(card.transform.DOLocalMove(position, 0.5f));
                                         }
                                         else
                                         {
                                             card.transform.SetAsLastSibling();
                                             audioPlayer.playSound(sound_receiveCard);
                                             // For other seats the card flies to that seat's want
                                             // counter, shrinks and is destroyed. Its data stays
                                             // in wantCards.
                                             killSequence.Append(card.transform.DOMove(playerControl.image_order_num2.transform.position, orderDuration))
                                                        .Join(card.transform.DOScale(0.8f, orderDuration)).AppendInterval(0.5f)
                                                         .Append(card.transform.DOScale(0.3f, orderDuration)).OnComplete(() =>
                                                         {
                                                             Destroy(card);
                                                         });
                                         }
                                         // += adds to any callback set by OnComplete above instead
                                         // of replacing it. For other seats the Destroy still
                                         // runs, and then the refresh and effect walk run too.
                                         killSequence.onComplete += () =>
                                         {
                                             RefreshPlayerData(seatNum);
                                             if (playerControl.playerBean.orderCards.Count > 0)
                                             {
                                                 // After an order, effects are taken from orderCards,
                                                 // not buildCards, starting with the first entry.
                                                 StartOrderBoom(seatNum, playerControl.playerBean.orderCards[0]);
                                             }
                                             else
                                             {
                                                 ChangeBoomStatus(false);
                                                 JudgeAfterBoom(playerControl.playerBean);
                                             }
                                         };
                                     });
            });
        }
        else
        {
            // Cards from the face-up rows need no flip, so the same want-area or counter animation
            // starts at once.
            Sequence killSequence = DOTween.Sequence();
            if (seatNum == meSeat)
            {
                Vector3 position = transform_wantCards.position;
                position = layer_activeShow.transform.InverseTransformPoint(position);
                position.x -= wantedCards.Count * 20;
                cardControl.cardFrom = 4;
                wantedCards.Add(card);
                RefreshSiblingIndexs(wantedCards);
                // 0.325 is the scale of cards in the local want area. They shrink and slide to
                // their slot together in half a second.
                killSequence.Append(card.transform.DOScale(0.325f, 0.5f))
                            .Join(card.transform.DOLocalMove(position, 0.5f));
            }
            else
            {
                card.transform.SetAsLastSibling();
                audioPlayer.playSound(sound_receiveCard);
                killSequence.Append(card.transform.DOMove(playerControl.image_order_num2.transform.position, orderDuration))
                           .Join(card.transform.DOScale(0.8f, orderDuration)).AppendInterval(0.5f)
                            .Append(card.transform.DOScale(0.3f, orderDuration)).OnComplete(() =>
                            {
                                Destroy(card);
                            });
            }
            // Runs after the move ends for either branch, so data refresh and effects never start
            // while the card is still flying.
            killSequence.onComplete += () =>
            {
                RefreshPlayerData(seatNum);
                if (playerControl.playerBean.orderCards.Count > 0)
                {
                    StartOrderBoom(seatNum, playerControl.playerBean.orderCards[0]);
                }
                else
                {
                    ChangeBoomStatus(false);
                    JudgeAfterBoom(playerControl.playerBean);
                }
            };
        }
    }
    /// <summary>
    /// 当购买卡牌后引爆牌堆效果
    /// </summary>
    /// <param name="seatNum">座位号</param>
    /// <param name="cardBean">引爆卡牌</param>
    void StartOrderBoom(int seatNum, Gizmos_CardBean cardBean)
    {
        Gizmos_PlayerControl playerControl = playerControls[seatNum];
        Gizmos_PlayerBean playerBean = playerControl.playerBean;

        // Same one-at-a-time walk as StartBuildBoom, over orderCards. No card is skipped as the
        // current one, and isOrder is always false.
        if (!cardBean.hasUse)
        {
            PlayerBoomACard(seatNum, cardBean, 0, false, null, () =>
            {
                // Looked up again after the effect's callback, so the walk uses the list as it is
                // after the effect.
                int index = playerBean.orderCards.IndexOf(cardBean);
                if (index != playerBean.orderCards.Count - 1)
                {
                    index++;
                    StartOrderBoom(seatNum, playerBean.orderCards[index]);
                }
                else
                {
                    ChangeBoomStatus(false);
                    JudgeAfterBoom(playerBean);
                }
            });
        }
        else
        {
            // Used order cards are skipped, but the walk still goes on to the end of the list
            // before JudgeAfterBoom runs.
            int index = playerBean.orderCards.IndexOf(cardBean);
            if (index != playerBean.orderCards.Count - 1)
            {
                index++;
                StartOrderBoom(seatNum, playerBean.orderCards[index]);
            }
            else
            {
                ChangeBoomStatus(false);
                JudgeAfterBoom(playerBean);
            }
        }
    }

    /// <summary>
    /// 刷新卡牌栈的索引
    /// </summary>
    /// <param name="cards"></param>
    void RefreshSiblingIndexs(List<GameObject> cards)
    {
        // Sibling indices count from the bottom, so childCount - 1 is the front-most slot in
        // layer_activeShow.
        int topIndex = layer_activeShow.childCount;
        for (int i = 0; i < cards.Count; i++)
        {
            GameObject card = cards[i];
            // The first card in the list goes to the front and each later one sits one slot
            // further back. For example, with 10 children and 3 cards, they get indices 9, 8 and
            // 7.
            card.transform.SetSiblingIndex(topIndex - 1 - i);
        }
    }
}
