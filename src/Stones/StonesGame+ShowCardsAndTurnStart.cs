/*
 * Lays out the skill cards and the card market, and starts each turn. initShowSkills and
 * initShowCards fill the showSkills and showCards arrays. initShowCards does this by calling
 * addCard once per market slot. addCard takes the top object from the deck that matches the slot's
 * level, builds a new display card from that object's bean, and tweens it from the deck's spot
 * into the slot. startTurn reads index_turn to find the seat whose turn it is. For the local seat
 * it hands control to the card callbacks; for any other seat it picks a move itself and chains
 * DOTween callbacks that end in playerChoosed. otherPlayerChooseOrder builds a display card
 * straight from a CardBean and passes it to ChooseOrderCard.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using LitJson;

namespace Stones
{
    public partial class StonesGame:AlvaraGameControl
    {
        //初始化卡片预设
        private void initShowSkills()
        {
            // With no skill data nothing is built, and showSkills keeps whatever value it already
            // had, because it is not reset on this path.
            if (skillBeans == null)
            {
                return;
            }
            // showSkills is sized to skillBeans, so slot i mirrors bean i. A null bean leaves its
            // slot null, so anything reading showSkills must skip null entries.
            showSkills = new GameObject[skillBeans.Count];
            for (int i = 0; i < skillBeans.Count; i++)
            {
                SkillCardBean skillCardBean = skillBeans[i];
                if (skillCardBean == null)
                {
                    continue;
                }
                GameObject thisSkill = GameObject.Instantiate(Prefab_skillcard);
                Image skillImage = thisSkill.GetComponent<Image>();
                // The card id picks the background sprite. Ids outside 1 to 5 keep the sprite the
                // prefab already has.
                switch (skillCardBean.id)
                {
                    case 1:
                        skillImage.sprite = bg_skill1;
                        break;
                    case 2:
                        skillImage.sprite = bg_skill2;
                        break;
                    case 3:
                        skillImage.sprite = bg_skill3;
                        break;
                    case 4:
                        skillImage.sprite = bg_skill4;
                        break;
                    case 5:
                        skillImage.sprite = bg_skill5;
                        break;
                }
                Transform transform = null;
                Transform numIcon = null;
                Transform numText = null;
                // Requirement counts are listed in a fixed colour order: white, blue, green, red,
                // brown. The index j below picks the icon and text colour, so this order must
                // match the switch cases.
                int[] result = new int[] { skillCardBean.white, skillCardBean.blue, skillCardBean.green, skillCardBean.red, skillCardBean.brown };
                // showIndex packs the non-zero requirements into the prefab's first children with
                // no gaps. For example, white 0, blue 3, green 0, red 2, brown 0 puts blue 3 in
                // child 0 and red 2 in child 1. The remaining children stay as the prefab left
                // them.
                int showIndex = 0;
                for (int j = 0; j < result.Length; j++)
                {
                    int num = result[j];
                    if (num <= 0)
                    {
                        continue;
                    }
                    // Each requirement row is expected to have its icon at child 0 and its text at
                    // child 1.
                    transform = thisSkill.transform.GetChild(showIndex);
                    transform.gameObject.SetActive(true);
                    numIcon = transform.GetChild(0);
                    numText = transform.GetChild(1);
                    Text numTextText = numText.GetComponent<Text>();
                    numTextText.text = num.ToString();
                    Image numIconImage = numIcon.GetComponent<Image>();
                    switch (j)
                    {
                        case 0:
                            numIconImage.sprite = bg_whiteCardNum;
                            // Text colours are RGBA hex strings parsed by CommonFunc.HexToColor.
                            // The same five strings are used for the stone rows in
                            // otherPlayerChooseOrder and addCard.
                            numTextText.color = CommonFunc.HexToColor("717171FF");
                            break;
                        case 1:
                            numIconImage.sprite = bg_blueCardNum;
                            numTextText.color = CommonFunc.HexToColor("AEFCFFFF");
                            break;
                        case 2:
                            numIconImage.sprite = bg_greenCardNum;
                            numTextText.color = CommonFunc.HexToColor("E3FFBCFF");
                            break;
                        case 3:
                            numIconImage.sprite = bg_redCardNum;
                            numTextText.color = CommonFunc.HexToColor("FFD7B6FF");
                            break;
                        case 4:
                            numIconImage.sprite = bg_brownCardNum;
                            numTextText.color = CommonFunc.HexToColor("FFB866FF");
                            break;
                    }
                    showIndex++;
                }
                // The SkillCard component holds the bean, so a long tap reaches longTapSkillCard
                // with the card that carries that bean.
                SkillCard thisSkillCard = thisSkill.GetComponent<SkillCard>();
                thisSkillCard.bean = skillCardBean;
                thisSkillCard.longTapCallBack = longTapSkillCard;
                showSkills[i] = thisSkill;
                // Skill slot positions start at child 32 of cardGroup, so skill i uses child 32 +
                // i. cardGroup must have at least 32 + skillBeans.Count children, or GetChild
                // throws.
                Transform cardGroup_db = cardGroup.transform.GetChild(32 + i);
                // With worldPositionStays false, the slot's localPosition is copied as is into
                // stonesLayer space rather than converted from cardGroup space.
                thisSkill.transform.SetParent(stonesLayer.transform, false);
                thisSkill.transform.localPosition = cardGroup_db.localPosition;
                // When animated, each skill card grows to 1.1 scale and returns to 1, and each leg
                // lasts AnimationTime.
                if (this.animated)
                {
                    Sequence addSkillSequence = DOTween.Sequence();
                    addSkillSequence.Append(thisSkill.transform.DOScale(1.1f,AnimationTime)).Append(thisSkill.transform.DOScale(1, AnimationTime));
                }
            }
        }

        //显示井字符的层数
        private void showPlayerSkillMark()
        {
            // This loops over one playersLayer child per seat, from 0 to gameRule.num - 1, and
            // turns on child 8 of each.
            for (int i = 0; i < GameRuleSetting.instance().gameRule.num; i++)
            {
                Transform p = playersLayer.transform.GetChild(i);
                p.GetChild(8).gameObject.SetActive(true);
            }
        }

        //初始化卡片预设
        private void initShowCards()
        {
            // With needShowEastCard the market has 18 slots: 0 to 11 for the base decks and 12 to
            // 17 for the east decks. Otherwise it has 12. addCard writes into showCards[index], so
            // the array must have this length before it is called.
            if (needShowEastCard)
            {
                showCards = new GameObject[18];
                for (int i = 0; i < 18; i++)
                {
                    // addCard returns null and leaves the slot null when its deck is empty, so
                    // showCards can hold nulls from the very start.
                    addCard(i);
                }
            }
            else
            {
                showCards = new GameObject[12];
                for (int i = 0; i < 12; i++)
                {
                    addCard(i);
                }
            }
        }

        //轮次开始
        private void startTurn()
        {
            // players[index_turn] is the acting seat. Moving it to the last sibling draws it above
            // the other seats.
            GameObject player_turn = players[index_turn];
            player_turn.transform.SetAsLastSibling();
            // The turn arrow is updated before the branch, so it changes for local and other seats
            // alike.
            HighlightTurePlayer(player_turn);
            // The local seat is found by comparing GameObject references with me.
            if (me == player_turn)
            {
                audioPlayer.playSound(audioPlayer.sounds[1]);
                // stepCount goes up only on the local player's turns.
                stepCount++;
                state = GameState.PlayerTurn;
                ShowToast("该你选了!");
                // Market cards are highlighted, and with state PlayerTurn the turn now waits for
                // the player's input through the card callbacks.
                HandleCardHighlight(true);
            }
            else
            {
                // For any other seat, the move is chosen in this priority: buy an affordable
                // market card, else buy one of its own reserved cards, else reserve the cheapest
                // card or take stones.
                HandleCardHighlight(false);
                state = GameState.Wait;
                Player playerScript = player_turn.GetComponent<Player>();
                UserActionBean bean = playerScript.actionBean;
                GameObject canHaveCard = null;
                // The first affordable market card in slot order wins, and judgeCard decides what
                // this player can afford. Empty slots, whose decks ran out, are skipped.
                foreach (GameObject g in showCards)
                {
                    if (g == null)
                    {
                        continue;
                    }
                    Card cardScript = g.GetComponent<Card>();
                    if (judgeCard(player_turn, cardScript.bean))
                    {
                        canHaveCard = g;
                        break;
                    }
                }
                CardBean cardReach_order = null;
                // The player's wanteds list is checked the same way, in list order. The result is
                // used only when no market card qualified.
                foreach (CardBean g in playerScript.bean.wanteds)
                {
                    if (judgeCard(player_turn, g))
                    {
                        cardReach_order = g;
                        break;
                    }
                }
                // Of the three branches, exactly one runs. Each calls playerChoosed from the
                // onComplete of its last tween, so the turn closes only after the animation.
                if (canHaveCard != null)
                {
                    Card cardScript = canHaveCard.GetComponent<Card>();
                    // OpenChooseBox returns the tween that opens the choose box, and the pick is
                    // made in its onComplete so it plays after the box is open. If it returns
                    // null, this branch does nothing further.
                    var tweeny = OpenChooseBox(player_turn);
                    if (tweeny != null)
                    { 
                        tweeny.onComplete = () =>
                        {
                            // playerChooseCard takes the card by its market slot index, which
                            // addCard stored on the Card.
                            var tweener = playerChooseCard(player_turn, cardScript.index);
                            tweener.onComplete = () =>
                            {
                                playerChoosed(player_turn);
                            };
                        };
                    }

                }
                else if (cardReach_order != null)
                {
                    var tweeny = OpenChooseBox(player_turn);
                    if (tweeny != null)
                    {
                        tweeny.onComplete = () =>
                        {
                            // A reserved card has no object in the market, so
                            // otherPlayerChooseOrder builds a display card from the bean and
                            // returns its tween.
                            var tweener = otherPlayerChooseOrder(player_turn, cardReach_order);
                            tweener.onComplete = () =>
                            {
                                playerChoosed(player_turn);
                            };
                        };
                    }
                }
                else
                {
                    // Fallback target: the market card with the fewest stones needed. It starts
                    // from slot 0, or from the first filled slot when slot 0 is empty.
                    GameObject wantCard = showCards[0];
                    // Example: slots needing 7, null, 4 and 4 stones end on the first slot that
                    // needs 4, because only a strictly smaller need replaces the current pick.
                    // When slot 0 is empty, the first filled slot is compared with itself and is
                    // kept.
                    foreach (GameObject g in showCards)
                    {
                        if (g != null)
                        {
                            if (wantCard == null)
                            {
                                wantCard = g;
                            }
                            Card wantCardS = wantCard.GetComponent<Card>();
                            Card gS = g.GetComponent<Card>();
                            // stonesNeed on each bean gives the stone count the card asks for. The
                            // strict > keeps the earlier slot on ties.
                            if (wantCardS.bean.stonesNeed() > gS.bean.stonesNeed())
                            {
                                wantCard = g;
                            }
                        }
                    }
                    Card cardScript = wantCard.GetComponent<Card>();
                    // Reserve branch: with at least 8 stones held and fewer than 3 cards in
                    // wanteds, the player reserves the cheapest card. Example: 8 stones and 2
                    // wanteds reserves, but 8 stones and 3 wanteds falls through to taking stones.
                    if (playerScript.bean.stones.allStoneNum() >= 8 && playerScript.bean.wanteds.Count < 3)
                    {
                        if (cardScript != null)
                        {
                            // isWanted on the seat's action bean is set before playerChooseCard
                            // runs, which marks this pick as a reservation rather than a purchase.
                            bean.isWanted = true;
                            var tweeny = OpenChooseBox(player_turn);
                            if (tweeny != null)
                            {
                                tweeny.onComplete = () =>
                                {
                                    var tweener = playerChooseCard(player_turn, cardScript.index);
                                    // A gold stone is taken along with the reservation only while
                                    // the gold pile still has stones. Its tween is not part of the
                                    // chain that ends the turn.
                                    if (goldStones.Count > 0)
                                    {
                                        playerChooseStone(player_turn, (int) StoneType.Gold);
                                    }
                                    tweener.onComplete = () =>
                                    {
                                        playerChoosed(player_turn);
                                    };
                                };
                            }
                        }
                    }
                    else
                    {
                        // hasChoose caps this turn at three stones. It is declared outside the
                        // callback, and the lambda captures it.
                        int hasChoose = 0;
                        var tweeny = OpenChooseBox(player_turn);
                        tweeny.onComplete = () =>
                        {
                            // Each chosen stone tween is appended to q, so the stones move one
                            // after another.
                            var q = DOTween.Sequence();
                            // First pass: a colour is taken only if its pile has stones, the
                            // player holds fewer than the target card asks for, and JudgeStone
                            // allows the take. Colours are tried in the order white, blue, green,
                            // red, brown.
                            if (hasChoose < 3 && whiteStones.Count > 0 &&
                                playerScript.bean.stones.white < cardScript.bean.white && JudgeStone(player_turn, (int) StoneType.White))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.White));
                                hasChoose++;
                            }
                            if (hasChoose < 3 && blueStones.Count > 0 &&
                                playerScript.bean.stones.blue < cardScript.bean.blue && JudgeStone(player_turn, (int) StoneType.Blue))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.Blue));
                                hasChoose++;
                            }
                            if (hasChoose < 3 &&
                                greenStones.Count > 0 && playerScript.bean.stones.green < cardScript.bean.green && JudgeStone(player_turn, (int) StoneType.Green))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.Green));
                                hasChoose++;
                            }
                            if (hasChoose < 3 &&
                                redStones.Count > 0 && playerScript.bean.stones.red < cardScript.bean.red && JudgeStone(player_turn, (int) StoneType.Red))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.Red));
                                hasChoose++;
                            }
                            if (hasChoose < 3 &&
                                brownStones.Count > 0 && playerScript.bean.stones.brown < cardScript.bean.brown && JudgeStone(player_turn, (int) StoneType.Brown))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.Brown));
                                hasChoose++;
                            }

                            // Second pass: any remaining picks go to colours in the order red,
                            // blue, brown, white, green, and the target card is no longer
                            // considered. A colour taken in the first pass can be taken again.
                            // Example: the card needs only blue and the player lacks it. Pass one
                            // takes blue, and pass two takes red and then blue again, three stones
                            // in all, provided the piles and JudgeStone permit.
                            if (hasChoose < 3 && redStones.Count > 0 && JudgeStone(player_turn, (int) StoneType.Red))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.Red));
                                hasChoose++;
                            }
                            if (hasChoose < 3 && blueStones.Count > 0 && JudgeStone(player_turn, (int) StoneType.Blue))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.Blue));
                                hasChoose++;
                            }
                            if (hasChoose < 3 && brownStones.Count > 0 && JudgeStone(player_turn, (int) StoneType.Brown))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.Brown));
                                hasChoose++;
                            }
                            if (hasChoose < 3 && whiteStones.Count > 0 && JudgeStone(player_turn, (int) StoneType.White))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.White));
                                hasChoose++;
                            }
                            if (hasChoose < 3 && greenStones.Count > 0 && JudgeStone(player_turn, (int) StoneType.Green))
                            {
                                q.Append(playerChooseStone(player_turn, (int) StoneType.Green));
                                hasChoose++;
                            }

                            // playerChoosed runs after every appended stone tween has finished.
                            q.onComplete = () =>
                            {
                                playerChoosed(player_turn);
                            };
                        };
                    }
                }
            }

        }

        //玩家轮次高亮
        private void HighlightTurePlayer(GameObject thePlayer)
        {
            // Child 0 of each seat is its turn arrow. Only the acting seat's arrow is shown and
            // the rest are hidden, so a new call also clears the previous seat's arrow.
            foreach (GameObject g in players)
            {
                GameObject arrow = g.transform.GetChild(0).gameObject;
                arrow.SetActive(g == thePlayer);
            }
        }

        //给其他玩家选择的牌创建一个
        private Tweener otherPlayerChooseOrder(GameObject thePlayer, CardBean bean)
        {
            // Builds a card display from a bean that has no market slot behind it, using the same
            // visual rules as addCard. The two must be kept in step when card visuals change.
            GameObject thisCard = GameObject.Instantiate(Prefab_card);
            Image cardImage = thisCard.GetComponent<Image>();
            // fcolor 1 to 5 combined with level 1 to 3 picks the base background. Any other pair
            // keeps the prefab's sprite.
            switch (bean.fcolor)
            {
                case 1:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_white1;
                            break;
                        case 2:
                            cardImage.sprite = bg_white2;
                            break;
                        case 3:
                            cardImage.sprite = bg_white3;
                            break;
                    }
                    break;
                case 2:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_blue1;
                            break;
                        case 2:
                            cardImage.sprite = bg_blue2;
                            break;
                        case 3:
                            cardImage.sprite = bg_blue3;
                            break;
                    }
                    break;
                case 3:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_green1;
                            break;
                        case 2:
                            cardImage.sprite = bg_green2;
                            break;
                        case 3:
                            cardImage.sprite = bg_green3;
                            break;
                    }
                    break;
                case 4:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_red1;
                            break;
                        case 2:
                            cardImage.sprite = bg_red2;
                            break;
                        case 3:
                            cardImage.sprite = bg_red3;
                            break;
                    }
                    break;
                case 5:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_brown1;
                            break;
                        case 2:
                            cardImage.sprite = bg_brown2;
                            break;
                        case 3:
                            cardImage.sprite = bg_brown3;
                            break;
                    }
                    break;
            }
            // The score badge is child 0. Scores 1 to 7 have their own sprites; any other positive
            // score shows the badge with the prefab's image.
            if (bean.score > 0)
            {
                Transform transform = thisCard.transform.GetChild(0);
                transform.gameObject.SetActive(true);
                Image scoreImg = transform.GetComponent<Image>();
                switch (bean.score)
                {
                    case 1:
                        scoreImg.sprite = num1_stone;
                        break;
                    case 2:
                        scoreImg.sprite = num2_stone;
                        break;
                    case 3:
                        scoreImg.sprite = num3_stone;
                        break;
                    case 4:
                        scoreImg.sprite = num4_stone;
                        break;
                    case 5:
                        scoreImg.sprite = num5_stone;
                        break;
                    case 6:
                        scoreImg.sprite = num6_stone;
                        break;
                    case 7:
                        scoreImg.sprite = num7_stone;
                        break;
                }
            }
            // special 1 and 2 replace the background. special 3, 4 and 5 turn on a marker under
            // child 7, namely children 0, 2 and 1 in that order.
            if (bean.special > 0)
            {
                Transform showSpecialT = thisCard.transform.GetChild(7);
                switch (bean.special)
                {
                    case 1:
                        cardImage.sprite = bg_anyColor1;
                        break;
                    case 2:
                        cardImage.sprite = bg_goldCard;
                        break;
                    case 3:
                        showSpecialT.GetChild(0).gameObject.SetActive(true);
                        break;
                    case 4:
                        showSpecialT.GetChild(2).gameObject.SetActive(true);
                        break;
                    case 5:
                        showSpecialT.GetChild(1).gameObject.SetActive(true);
                        break;
                }
                // At level 2, any special other than 4 swaps in the alternate background picked by
                // fcolor, which here also covers fcolor 6. This runs after the special switch, so
                // for special 1 or 2 it overwrites that background whenever fcolor is 1 to 6.
                if (bean.level == 2 && bean.special != 4)
                {
                    switch (bean.fcolor)
                    {
                        case 1:
                            cardImage.sprite = bg_whiteEast2;
                            break;
                        case 2:
                            cardImage.sprite = bg_blueEast2;
                            break;
                        case 3:
                            cardImage.sprite = bg_greenEast2;
                            break;
                        case 4:
                            cardImage.sprite = bg_redEast2;
                            break;
                        case 5:
                            cardImage.sprite = bg_brownEast2;
                            break;
                        case 6:
                            cardImage.sprite = bg_anyColor2;
                            break;
                    }
                }
            }
            // fnum 2 applies the same alternate background no matter what special is. Because it
            // runs last, it wins over every earlier background choice.
            if (bean.fnum == 2)
            {
                switch (bean.fcolor)
                {
                    case 1:
                        cardImage.sprite = bg_whiteEast2;
                        break;
                    case 2:
                        cardImage.sprite = bg_blueEast2;
                        break;
                    case 3:
                        cardImage.sprite = bg_greenEast2;
                        break;
                    case 4:
                        cardImage.sprite = bg_redEast2;
                        break;
                    case 5:
                        cardImage.sprite = bg_brownEast2;
                        break;
                    case 6:
                        cardImage.sprite = bg_anyColor2;
                        break;
                }
            }
            // rcolor sets one colour icon on every row under child 3 of child 7. The loop uses
            // childCount, so the prefab decides how many rows there are.
            if (bean.rcolor > 0)
            {
                Transform rImgT = thisCard.transform.GetChild(7).GetChild(3);
                rImgT.gameObject.SetActive(true);
                Image rImg = null;
                for (int i = 0; i < rImgT.childCount; i++)
                {
                    rImg = rImgT.GetChild(i).GetChild(0).GetComponent<Image>();
                    switch (bean.rcolor)
                    {
                        case 1:
                            rImg.sprite = bg_whiteCardNum;
                            break;
                        case 2:
                            rImg.sprite = bg_blueCardNum;
                            break;
                        case 3:
                            rImg.sprite = bg_greenCardNum;
                            break;
                        case 4:
                            rImg.sprite = bg_redCardNum;
                            break;
                        case 5:
                            rImg.sprite = bg_brownCardNum;
                            break;
                    }
                }
            }
            Transform transform1 = null;
            Transform numIcon = null;
            Transform numText = null;
            // These are the same packed requirement rows as on the skill cards, but they start at
            // child 1 because child 0 holds the score badge. Five colours use at most children 1
            // to 5.
            int[] result = new int[] { bean.white, bean.blue, bean.green, bean.red, bean.brown };
            int showIndex = 1;
            for (int i = 0; i < result.Length; i++)
            {
                int num = result[i];
                if (num <= 0)
                {
                    continue;
                }
                transform1 = thisCard.transform.GetChild(showIndex);
                transform1.gameObject.SetActive(true);
                numIcon = transform1.GetChild(0);
                numText = transform1.GetChild(1);
                Text numTextText = numText.GetComponent<Text>();
                numTextText.text = num.ToString();
                Image numIconImage = numIcon.GetComponent<Image>();
                switch (i)
                {
                    case 0:
                        numIconImage.sprite = bg_whiteStoneNum;
                        numTextText.color = CommonFunc.HexToColor("717171FF");
                        break;
                    case 1:
                        numIconImage.sprite = bg_blueStoneNum;
                        numTextText.color = CommonFunc.HexToColor("AEFCFFFF");
                        break;
                    case 2:
                        numIconImage.sprite = bg_greenStoneNum;
                        numTextText.color = CommonFunc.HexToColor("E3FFBCFF");
                        break;
                    case 3:
                        numIconImage.sprite = bg_redStoneNum;
                        numTextText.color = CommonFunc.HexToColor("FFD7B6FF");
                        break;
                    case 4:
                        numIconImage.sprite = bg_brownStoneNum;
                        numTextText.color = CommonFunc.HexToColor("FFB866FF");
                        break;
                }
                showIndex++;
            }
            Card thisCardScript = thisCard.GetComponent<Card>();
            thisCardScript.bean = bean;
            // Index 100 lies outside the 0 to 17 range that addCard uses for market slots. State
            // IsOrder sets this card apart from the IsShowing market cards.
            thisCardScript.index = 100;
            thisCardScript.state = CardState.IsOrder;
            // The tween from ChooseOrderCard is returned, so startTurn can attach playerChoosed to
            // its completion.
            return ChooseOrderCard(thePlayer, thisCard);
        }

        //生成或显示卡片
        private Sequence addCard(int index)
        {
            // card is the deck object being replaced. nextCard is the object left on top of that
            // deck afterwards, and it gets shifted below.
            GameObject card = null;
            GameObject nextCard = null;
            // The slot range picks the deck: 0 to 3 level 3, 4 to 7 level 2, 8 to 11 level 1, 12
            // and 13 east level 3, 14 and 15 east level 2, 16 and 17 east level 1. Each deck is a
            // list whose last element is its top card.
            if (index < 4)
            {
                if (level3Cards.Count > 0)
                {
                    card = level3Cards[level3Cards.Count - 1];
                    level3Cards.RemoveAt(level3Cards.Count - 1);
                    // nextCard is read after RemoveAt, so it is the new top of the deck.
                    if (level3Cards.Count > 0)
                    {
                        nextCard = level3Cards[level3Cards.Count - 1];
                    }
                }
            }
            else if (index < 8)
            {
                if (level2Cards.Count > 0)
                {
                    card = level2Cards[level2Cards.Count - 1];
                    level2Cards.RemoveAt(level2Cards.Count - 1);
                    if (level2Cards.Count > 0)
                    {
                        nextCard = level2Cards[level2Cards.Count - 1];
                    }
                }
            }
            else if (index < 12)
            {
                if (level1Cards.Count > 0)
                {
                    card = level1Cards[level1Cards.Count - 1];
                    level1Cards.RemoveAt(level1Cards.Count - 1);
                    if (level1Cards.Count > 0)
                    {
                        nextCard = level1Cards[level1Cards.Count - 1];
                    }
                }
            }
            else if (11 < index && index < 14)
            {
                if (level3Cards_east.Count > 0)
                {
                    card = level3Cards_east[level3Cards_east.Count - 1];
                    level3Cards_east.RemoveAt(level3Cards_east.Count - 1);
                    if (level3Cards_east.Count > 0)
                    {
                        nextCard = level3Cards_east[level3Cards_east.Count - 1];
                    }
                }
            }
            else if (13 < index && index < 16)
            {
                if (level2Cards_east.Count > 0)
                {
                    card = level2Cards_east[level2Cards_east.Count - 1];
                    level2Cards_east.RemoveAt(level2Cards_east.Count - 1);
                    if (level2Cards_east.Count > 0)
                    {
                        nextCard = level2Cards_east[level2Cards_east.Count - 1];
                    }
                }
            }
            else if (15 < index && index < 18)
            {
                if (level1Cards_east.Count > 0)
                {
                    card = level1Cards_east[level1Cards_east.Count - 1];
                    level1Cards_east.RemoveAt(level1Cards_east.Count - 1);
                    if (level1Cards_east.Count > 0)
                    {
                        nextCard = level1Cards_east[level1Cards_east.Count - 1];
                    }
                }
            }
            // An empty deck leaves showCards[index] unchanged and returns null, so callers that
            // chain on the result must check for null first.
            if (card == null)
            {
                return null;
            }
            // The new top card moves 4 units right and 4 units down in local space. Example: a
            // card at (10, 20) ends at (14, 16).
            if (nextCard != null)
            {
                Vector3 pos = nextCard.transform.localPosition;
                pos.x += 4;
                pos.y -= 4;
                nextCard.transform.localPosition = pos;
            }
            GameObject thisCard = GameObject.Instantiate(Prefab_card);
            // In the 18-slot layout each new card is shrunk to 93 percent on X and Y, and slot
            // positions come from cardGroup_east. The 12-slot layout keeps full size and uses
            // cardGroup.
            if (needShowEastCard)
            {
                thisCard.transform.localScale = new Vector3(thisCard.transform.localScale.x * 0.93f, thisCard.transform.localScale.y * 0.93f, 1);
            }
            Transform cardGroup_db = null;
            if (needShowEastCard)
            {
                cardGroup_db = cardGroup_east.transform.GetChild(index);
            }
            else
            {
                cardGroup_db = cardGroup.transform.GetChild(index);
            }
            // Only the deck object's bean is used. The visible card is a fresh prefab built from
            // that bean, and the deck object is destroyed once its position has been read.
            Card cardScript = card.GetComponent<Card>();
            CardBean bean = cardScript.bean;
            Image cardImage = thisCard.GetComponent<Image>();
            switch (bean.fcolor)
            {
                case 1:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_white1;
                            break;
                        case 2:
                            cardImage.sprite = bg_white2;
                            break;
                        case 3:
                            cardImage.sprite = bg_white3;
                            break;
                    }
                    break;
                case 2:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_blue1;
                            break;
                        case 2:
                            cardImage.sprite = bg_blue2;
                            break;
                        case 3:
                            cardImage.sprite = bg_blue3;
                            break;
                    }
                    break;
                case 3:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_green1;
                            break;
                        case 2:
                            cardImage.sprite = bg_green2;
                            break;
                        case 3:
                            cardImage.sprite = bg_green3;
                            break;
                    }
                    break;
                case 4:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_red1;
                            break;
                        case 2:
                            cardImage.sprite = bg_red2;
                            break;
                        case 3:
                            cardImage.sprite = bg_red3;
                            break;
                    }
                    break;
                case 5:
                    switch (bean.level)
                    {
                        case 1:
                            cardImage.sprite = bg_brown1;
                            break;
                        case 2:
                            cardImage.sprite = bg_brown2;
                            break;
                        case 3:
                            cardImage.sprite = bg_brown3;
                            break;
                    }
                    break;
            }
            if (bean.score > 0)
            {
                Transform transform = thisCard.transform.GetChild(0);
                transform.gameObject.SetActive(true);
                Image scoreImg = transform.GetComponent<Image>();
                switch (bean.score)
                {
                    case 1:
                        scoreImg.sprite = num1_stone;
                        break;
                    case 2:
                        scoreImg.sprite = num2_stone;
                        break;
                    case 3:
                        scoreImg.sprite = num3_stone;
                        break;
                    case 4:
                        scoreImg.sprite = num4_stone;
                        break;
                    case 5:
                        scoreImg.sprite = num5_stone;
                        break;
                    case 6:
                        scoreImg.sprite = num6_stone;
                        break;
                    case 7:
                        scoreImg.sprite = num7_stone;
                        break;
                }
            }
            if (bean.special > 0)
            {
                Transform showSpecialT = thisCard.transform.GetChild(7);
                switch (bean.special)
                {
                    case 1:
                        cardImage.sprite = bg_anyColor1;
                        break;
                    case 2:
                        cardImage.sprite = bg_goldCard;
                        break;
                    case 3:
                        showSpecialT.GetChild(0).gameObject.SetActive(true);
                        break;
                    case 4:
                        showSpecialT.GetChild(2).gameObject.SetActive(true);
                        break;
                    case 5:
                        showSpecialT.GetChild(1).gameObject.SetActive(true);
                        break;
                }
                if (bean.level == 2 && bean.special != 4)
                {
                    switch (bean.fcolor)
                    {
                        case 1:
                            cardImage.sprite = bg_whiteEast2;
                            break;
                        case 2:
                            cardImage.sprite = bg_blueEast2;
                            break;
                        case 3:
                            cardImage.sprite = bg_greenEast2;
                            break;
                        case 4:
                            cardImage.sprite = bg_redEast2;
                            break;
                        case 5:
                            cardImage.sprite = bg_brownEast2;
                            break;
                        case 6:
                            cardImage.sprite = bg_anyColor2;
                            break;
                    }
                }
            }
            if (bean.fnum == 2)
            {
                switch (bean.fcolor)
                {
                    case 1:
                        cardImage.sprite = bg_whiteEast2;
                        break;
                    case 2:
                        cardImage.sprite = bg_blueEast2;
                        break;
                    case 3:
                        cardImage.sprite = bg_greenEast2;
                        break;
                    case 4:
                        cardImage.sprite = bg_redEast2;
                        break;
                    case 5:
                        cardImage.sprite = bg_brownEast2;
                        break;
                    case 6:
                        cardImage.sprite = bg_anyColor2;
                        break;
                }
            }
            if (bean.rcolor > 0)
            {
                Transform rImgT = thisCard.transform.GetChild(7).GetChild(3);
                rImgT.gameObject.SetActive(true);
                Image rImg = null;
                for (int i = 0; i < rImgT.childCount; i++)
                {
                    rImg = rImgT.GetChild(i).GetChild(0).GetComponent<Image>();
                    switch (bean.rcolor)
                    {
                        case 1:
                            rImg.sprite = bg_whiteCardNum;
                            break;
                        case 2:
                            rImg.sprite = bg_blueCardNum;
                            break;
                        case 3:
                            rImg.sprite = bg_greenCardNum;
                            break;
                        case 4:
                            rImg.sprite = bg_redCardNum;
                            break;
                        case 5:
                            rImg.sprite = bg_brownCardNum;
                            break;
                    }
                }
            }
            Transform transform1 = null;
            Transform numIcon = null;
            Transform numText = null;
            // Requirement rows fill children from 1 upward with no gaps. For example, blue 2 and
            // brown 1 put blue in child 1 and brown in child 2.
            int[] result = new int[] { bean.white, bean.blue, bean.green, bean.red, bean.brown };
            int showIndex = 1;
            for (int i = 0; i < result.Length; i++)
            {
                int num = result[i];
                if (num <= 0)
                {
                    continue;
                }
                transform1 = thisCard.transform.GetChild(showIndex);
                transform1.gameObject.SetActive(true);
                numIcon = transform1.GetChild(0);
                numText = transform1.GetChild(1);
                Text numTextText = numText.GetComponent<Text>();
                numTextText.text = num.ToString();
                Image numIconImage = numIcon.GetComponent<Image>();
                switch (i)
                {
                    case 0:
                        numIconImage.sprite = bg_whiteStoneNum;
                        numTextText.color = CommonFunc.HexToColor("717171FF");
                        break;
                    case 1:
                        numIconImage.sprite = bg_blueStoneNum;
                        numTextText.color = CommonFunc.HexToColor("AEFCFFFF");
                        break;
                    case 2:
                        numIconImage.sprite = bg_greenStoneNum;
                        numTextText.color = CommonFunc.HexToColor("E3FFBCFF");
                        break;
                    case 3:
                        numIconImage.sprite = bg_redStoneNum;
                        numTextText.color = CommonFunc.HexToColor("FFD7B6FF");
                        break;
                    case 4:
                        numIconImage.sprite = bg_brownStoneNum;
                        numTextText.color = CommonFunc.HexToColor("FFB866FF");
                        break;
                }
                showIndex++;
            }
            // The market card keeps its slot index, so clickCard and longTapCard can tell which
            // slot was touched.
            Card thisCardScript = thisCard.GetComponent<Card>();
            thisCardScript.bean = bean;
            thisCardScript.index = index;
            thisCardScript.state = CardState.IsShowing;
            thisCardScript.clickCallBack = clickCard;
            thisCardScript.longTapCallBack = longTapCard;
            // showCards[index] now points to the new card and replaces whatever was in that slot
            // before.
            showCards[index] = thisCard;
            // The highlight is refreshed each time a card is added, and it is on only when the
            // local seat is the acting seat.
            HandleCardHighlight(index_turn == meSeat);
            // The card starts turned 60 degrees about Y, and the sequence below rotates it back to
            // zero.
            thisCard.transform.Rotate(new Vector3(0, 60, 0));
            thisCard.transform.SetParent(showCardsLayer.transform, false);
            // The deck object's world position is converted into showCardsLayer space, so the new
            // card starts where the deck object sat. This must happen before Destroy removes that
            // object.
            thisCard.transform.localPosition = showCardsLayer.transform.InverseTransformPoint(card.transform.position);
            GameObject.Destroy(card);
            // As last sibling, the moving card is drawn over the other market cards.
            thisCard.transform.SetAsLastSibling();
            // Phase one runs the turn back to zero and a slide 70 units right in local space
            // together, each taking AnimationTime. Phase two then moves the card to the slot's
            // world position. Example: from local (0, 0) the card first reaches (70, 0), then the
            // slot.
            Sequence q = DOTween.Sequence();
            q.Join(thisCard.transform.DORotate(new Vector3(0, 0, 0), AnimationTime));
            Vector3 qpos = thisCard.transform.localPosition;
            qpos.x += 70;
            q.Join(thisCard.transform.DOMove(showCardsLayer.transform.TransformPoint(qpos), AnimationTime, false));
            // The sequence is returned so callers can wait for the card to settle, and
            // initShowCards ignores it.
            return q.Append(thisCard.transform.DOMove(cardGroup_db.position, AnimationTime, false));
        }
    }

}
