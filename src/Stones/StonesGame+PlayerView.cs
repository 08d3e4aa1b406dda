/*
 * Keeps the player-facing table UI in step with player data: it marks the cards that judgeCard
 * accepts for the local player, redraws a player's card and stone counts, wanted-card icons,
 * nobles, score and skills, sets the number badges on the stone piles, shows the local stone total
 * out of ten, and shows return arrows. Each method reads shared fields of the partial class (me,
 * needShowEastCard, showCards, cards_order, the per-colour stone lists, players and many sprite
 * fields) and finds widgets by fixed child indices in the scene hierarchy. Reordering children in
 * the prefabs therefore changes which widget each line updates. needShowEastCard switches most
 * methods between two layouts, the cardGroup_east one and the cardGroup one, so both layouts must
 * keep the child order assumed here.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Stones
{
    public partial class StonesGame : AlvaraGameControl
    {
        /// <summary>
        /// 在卡被选择后，处理全场卡的高亮
        /// </summary>
        void HandleCardHighlight(bool selfTurn)
        {
            // When me is null the method returns before touching any card, so every overlay keeps
            // whatever state it had from the last call.
            if (me == null) return;
            //处理明牌区的卡
            foreach (GameObject xGameObject in showCards)
            {
                // Empty slots in showCards are skipped, so the list may hold null entries for
                // board positions with no card.
                if (xGameObject != null)
                {
                    Card tmpCard = xGameObject.GetComponent<Card>();
                    // The highlight overlay must be the child at index 5 of each card object.
                    // GetChild throws when the card has fewer than six children.
                    GameObject enableBg = xGameObject.transform.GetChild(5).gameObject;
                    if (enableBg != null)
                    {
                        // Each call sets every overlay on or off from judgeCard's answer for the
                        // local player. Calling this again after any state change therefore
                        // re-syncs all overlays, and none are left on from an earlier state.
                        if (judgeCard(me, tmpCard.bean))
                        {
                            enableBg.SetActive(true);
                            // selfTurn only picks the look: bg_enableCard on the player's own turn
                            // and bg_enableCard2 otherwise. The same cards are marked in both
                            // cases.
                            if (selfTurn)
                                enableBg.GetComponent<Image>().sprite = bg_enableCard;
                            else
                                enableBg.GetComponent<Image>().sprite = bg_enableCard2;
                        }
                        else
                        {
                            enableBg.SetActive(false);
                        }
                    }
                }
            }
            //处理牌堆顶部卡
            foreach (GameObject xGameObject in cards_order)
            {
                // This loop repeats the board loop for cards_order, using the same overlay index
                // and sprite choice. A change to one loop has to be made in the other as well.
                if (xGameObject != null)
                {
                    Card tmpCard = xGameObject.GetComponent<Card>();
                    GameObject enableBg = xGameObject.transform.GetChild(5).gameObject;
                    if (enableBg != null)
                    {
                        if (judgeCard(me, tmpCard.bean))
                        {
                            enableBg.SetActive(true);
                            if (selfTurn)
                                enableBg.GetComponent<Image>().sprite = bg_enableCard;
                            else
                                enableBg.GetComponent<Image>().sprite = bg_enableCard2;
                        }
                        else
                        {
                            enableBg.SetActive(false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 更新一个玩家的界面显示
        /// </summary>
        void RefreshPlayerView(GameObject thePlayer)
        {
            // thePlayer must carry a Player component with a filled bean. Every count below is
            // read from that bean, and nothing is cached between calls.
            Player tmpPlayer = thePlayer.GetComponent<Player>();
            Transform tmpTransform = null;

            Transform holder = null;
            Transform childHolder = null;
            Transform tmpHolder = null;

            Image tmpImage = null;
            Text tmpText = null;
            // Only the local player's object gets the large resource panel. Other players skip
            // straight to the per-player card section drawn after this block.
            if (me == thePlayer)
            {
                //指定谁是东家视角
                Transform dongjiaGroup = null;
                // The panel is child 35 of cardGroup_east in the east layout and child 29 of
                // cardGroup otherwise. ShowSelfStonesNum reads its total label from child 0 of the
                // same child 35, so the two must move together.
                if (needShowEastCard)
                    dongjiaGroup = cardGroup_east.transform.GetChild(35);
                else
                    dongjiaGroup = cardGroup.transform.GetChild(29);
                //本人（唯一一个占卡区域的人）的五种资源
                //白[无论如何，都有panel]
                tmpTransform = dongjiaGroup.GetChild(1);
                // Panels for white, blue, green, red and brown sit at children 1 to 5 of the
                // group, and gold sits at child 6. Inside each colour panel, child 0 is the icon,
                // child 1 holds the card count and child 2 holds the stone count.
                tmpImage = tmpTransform.GetChild(0).GetComponent<Image>();
                // The icon is shown if the player has at least one card or one stone of the
                // colour. For example, 0 white cards and 2 white stones turn the icon on, hide the
                // card-count holder and show "2" in the stone holder.
                if (tmpPlayer.bean.whiteCards.Count > 0 || tmpPlayer.bean.stones.white > 0)
                {
                    tmpImage.gameObject.SetActive(true);
                }
                else
                {
                    tmpImage.gameObject.SetActive(false);
                }
                // The count Text sits on the first child of the holder, not on the holder itself.
                // The holder's active state is what hides the number.
                holder = tmpTransform.GetChild(1);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.whiteCards.Count > 0)
                {
                    // Text is written only in the positive branch. A hidden holder keeps its old
                    // number, which is harmless while it stays inactive.
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.whiteCards.Count + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                // The stone-count holder is handled separately from the card holder, so a player
                // with cards but no stones of a colour shows only the card number.
                holder = tmpTransform.GetChild(2);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.stones.white > 0)
                {
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.stones.white + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                //蓝[无论如何，都有panel]
                tmpTransform = dongjiaGroup.GetChild(2);
                // Blue repeats the white block at panel child 2, and green, red and brown follow
                // at children 3, 4 and 5 with the same structure. A layout change has to be
                // applied to all five blocks.
                tmpImage = tmpTransform.GetChild(0).GetComponent<Image>();
                if (tmpPlayer.bean.blueCards.Count > 0 || tmpPlayer.bean.stones.blue > 0)
                {
                    tmpImage.gameObject.SetActive(true);
                }
                else
                {
                    tmpImage.gameObject.SetActive(false);
                }
                holder = tmpTransform.GetChild(1);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.blueCards.Count > 0)
                {
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.blueCards.Count + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                holder = tmpTransform.GetChild(2);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.stones.blue > 0)
                {
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.stones.blue + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                //绿[无论如何，都有panel]
                tmpTransform = dongjiaGroup.GetChild(3);
                tmpImage = tmpTransform.GetChild(0).GetComponent<Image>();
                if (tmpPlayer.bean.greenCards.Count > 0 || tmpPlayer.bean.stones.green > 0)
                {
                    tmpImage.gameObject.SetActive(true);
                }
                else
                {
                    tmpImage.gameObject.SetActive(false);
                }
                holder = tmpTransform.GetChild(1);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.greenCards.Count > 0)
                {
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.greenCards.Count + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                holder = tmpTransform.GetChild(2);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.stones.green > 0)
                {
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.stones.green + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                //红[无论如何，都有panel]
                tmpTransform = dongjiaGroup.GetChild(4);
                tmpImage = tmpTransform.GetChild(0).GetComponent<Image>();
                if (tmpPlayer.bean.redCards.Count > 0 || tmpPlayer.bean.stones.red > 0)
                {
                    tmpImage.gameObject.SetActive(true);
                }
                else
                {
                    tmpImage.gameObject.SetActive(false);
                }
                holder = tmpTransform.GetChild(1);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.redCards.Count > 0)
                {
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.redCards.Count + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                holder = tmpTransform.GetChild(2);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.stones.red > 0)
                {
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.stones.red + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                //棕[无论如何，都有panel]
                tmpTransform = dongjiaGroup.GetChild(5);
                tmpImage = tmpTransform.GetChild(0).GetComponent<Image>();
                if (tmpPlayer.bean.brownCards.Count > 0 || tmpPlayer.bean.stones.brown > 0)
                {
                    tmpImage.gameObject.SetActive(true);
                }
                else
                {
                    tmpImage.gameObject.SetActive(false);
                }
                holder = tmpTransform.GetChild(1);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.brownCards.Count > 0)
                {
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.brownCards.Count + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                holder = tmpTransform.GetChild(2);
                tmpHolder = holder.GetChild(0);
                if (tmpPlayer.bean.stones.brown > 0)
                {
                    tmpText = tmpHolder.GetComponent<Text>();
                    tmpText.text = tmpPlayer.bean.stones.brown + "";
                    holder.gameObject.SetActive(true);
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }
                //如果不需要显示东家界面
                if (!needShowEastCard)
                {
                    //金
                    tmpTransform = dongjiaGroup.GetChild(6);
                    // In the normal layout the gold panel has no card count. Its child 1 carries
                    // the Text directly, with no nested child, and the icon and number are shown
                    // together only when gold stones are above zero.
                    tmpImage = tmpTransform.GetChild(0).GetComponent<Image>();
                    holder = tmpTransform.GetChild(1);
                    if (tmpPlayer.bean.stones.gold > 0)
                    {
                        tmpText = holder.GetComponent<Text>();
                        tmpText.text = tmpPlayer.bean.stones.gold + "";
                        tmpImage.gameObject.SetActive(true);
                        holder.gameObject.SetActive(true);
                    }
                    else//没有就不显示
                    {
                        holder.gameObject.SetActive(false);
                        tmpImage.gameObject.SetActive(false);
                    }
                }
                else//如果需要显示东家界面
                {
                    //金【无论如何，都有panel】
                    tmpTransform = dongjiaGroup.GetChild(6);
                    tmpImage = tmpTransform.GetChild(0).GetComponent<Image>();
                    // In the east layout the gold panel matches the other colours. The icon
                    // depends on gold cards or gold stones, and separate holders show the
                    // goldCards count and the gold stone count.
                    if (tmpPlayer.bean.goldCards.Count > 0 || tmpPlayer.bean.stones.gold > 0)
                    {
                        tmpImage.gameObject.SetActive(true);
                    }
                    else
                    {
                        tmpImage.gameObject.SetActive(false);
                    }
                    holder = tmpTransform.GetChild(1);
                    tmpHolder = holder.GetChild(0);
                    if (tmpPlayer.bean.goldCards.Count > 0)
                    {
                        // The gold holders write the Text inline instead of through tmpText, so
                        // tmpText still points at the brown stone label after this branch. Nothing
                        // below reads it before reassigning it.
                        tmpHolder.GetComponent<Text>().text = tmpPlayer.bean.goldCards.Count + "";
                        holder.gameObject.SetActive(true);
                    }
                    else
                    {
                        holder.gameObject.SetActive(false);
                    }
                    holder = tmpTransform.GetChild(2);
                    tmpHolder = holder.GetChild(0);
                    if (tmpPlayer.bean.stones.gold > 0)
                    {
                        tmpHolder.GetComponent<Text>().text = tmpPlayer.bean.stones.gold + "";
                        holder.gameObject.SetActive(true);
                    }
                    else
                    {
                        holder.gameObject.SetActive(false);
                    }
                }
            }
            //绘制卡牌部分的数据
            GameObject temp = thePlayer.transform.GetChild(2).GetChild(2).gameObject;
            // Every player, the local one included, gets this section. Child 2 then child 2 of the
            // player object holds six slots: indices 0 to 4 for the five colours and 5 for gold.
            for (int i = 0; i < 6; i++)
            {
                tmpTransform = temp.transform.GetChild(i);
                // Colour slots have a card badge at child 0, whose first child holds the Text, and
                // a stone badge at child 1. The gold slot is laid out differently, so it is
                // handled in the else branch.
                if (i < 5)
                {
                    //本人（唯一一个占卡区域的人）的五种资源
                    holder = tmpTransform.GetChild(0);
                    tmpImage = holder.GetComponent<Image>();
                    tmpHolder = holder.GetChild(0);
                    tmpText = tmpHolder.GetComponent<Text>();
                    int count = 0;
                    // The index maps to colours in the order white, blue, green, red, brown. This
                    // is the same order as the panel children above and the stone switch further
                    // down, so all three must agree.
                    switch (i)
                    {
                        case 0:
                            count = tmpPlayer.bean.whiteCards.Count;
                            break;
                        case 1:
                            count = tmpPlayer.bean.blueCards.Count;
                            break;
                        case 2:
                            count = tmpPlayer.bean.greenCards.Count;
                            break;
                        case 3:
                            count = tmpPlayer.bean.redCards.Count;
                            break;
                        case 4:
                            count = tmpPlayer.bean.brownCards.Count;
                            break;
                    }
                    // A colour with no cards hides its badge entirely rather than showing 0.
                    if (count > 0)
                    {
                        holder.gameObject.SetActive(true);
                        tmpText.text = count + "";
                    }
                    else
                    {
                        holder.gameObject.SetActive(false);
                    }
                    childHolder = tmpTransform.GetChild(1);
                }
                else
                {
                    // In the gold slot the stone badge is child 0. In the normal layout, children
                    // 1 to 3 hold up to three wanted-card icons.
                    childHolder = tmpTransform.GetChild(0);
                    if (!needShowEastCard)
                    {
                        // Three icon slots are filled from the wanteds list. For example, with 2
                        // wanted cards, icons 1 and 2 are shown and the third is hidden. Entries
                        // past the third have no slot and are not drawn.
                        for (int j = 0; j < 3; j++)
                        {
                            Transform tmpTransform2 = tmpTransform.GetChild(j + 1);
                            if (j < tmpPlayer.bean.wanteds.Count)
                            {
                                CardBean tmpCard = tmpPlayer.bean.wanteds[j];
                                tmpTransform2.gameObject.SetActive(true);
                                // Card level picks the icon sprite. A level other than 1, 2 or 3
                                // leaves the slot visible with whatever sprite it had before.
                                switch (tmpCard.level)
                                {
                                    case 3:
                                        tmpTransform2.GetComponent<Image>().sprite = icon_card3;
                                        break;
                                    case 2:
                                        tmpTransform2.GetComponent<Image>().sprite = icon_card2;
                                        break;
                                    case 1:
                                        tmpTransform2.GetComponent<Image>().sprite = icon_card1;
                                        break;
                                }
                            }
                            else
                            {
                                tmpTransform2.gameObject.SetActive(false);
                            }
                        }
                    }
                }
                //仅东家界面
                if (needShowEastCard)
                {
                    // The east-layout block sits inside the slot loop, so it runs on every
                    // iteration. Its output depends only on player data and not on i. Here the
                    // wanted icons live on child 9 of the player object instead of inside the gold
                    // slot.
                    Transform temp_holder = thePlayer.transform.GetChild(9);
                    for (int j = 0; j < 3; j++)
                    {
                        Transform tmpTransform2 = temp_holder.GetChild(j);
                        if (j < tmpPlayer.bean.wanteds.Count)
                        {
                            CardBean tmpCard = tmpPlayer.bean.wanteds[j];
                            tmpTransform2.gameObject.SetActive(true);
                            switch (tmpCard.level)
                            {
                                case 3:
                                    tmpTransform2.GetComponent<Image>().sprite = icon_card3;
                                    break;
                                case 2:
                                    tmpTransform2.GetComponent<Image>().sprite = icon_card2;
                                    break;
                                case 1:
                                    tmpTransform2.GetComponent<Image>().sprite = icon_card1;
                                    break;
                            }
                        }
                        else
                        {
                            tmpTransform2.gameObject.SetActive(false);
                        }
                    }
                    Transform temp_holder2 = thePlayer.transform.GetChild(10);
                    // The noble row at child 10 is shown only when orderNoble has entries. Its
                    // five slots are toggled by count: for example, 2 nobles turn slots 0 and 1 on
                    // and slots 2 to 4 off. Only visibility changes; slot images are not set here.
                    if (tmpPlayer.bean.orderNoble.Count > 0)
                    {
                        temp_holder2.transform.gameObject.SetActive(true);
                        for (int j = 0; j < 5; j++)
                        {
                            Transform tmpTransform2 = temp_holder2.GetChild(j);
                            if (j < tmpPlayer.bean.orderNoble.Count)
                            {
                                NobleCardBean noble = tmpPlayer.bean.orderNoble[j];
                                tmpTransform2.gameObject.SetActive(true);
                            }
                            else
                            {
                                tmpTransform2.gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        temp_holder2.transform.gameObject.SetActive(false);
                    }
                    //绘制未激活的卡
                    Transform not_actived_card = thePlayer.transform.GetChild(2).GetChild(2).GetChild(5).GetChild(4);
                    // The badge at child 4 of the gold slot shows the number of gold cards and is
                    // hidden when there are none. For example, 3 gold cards show "3".
                    if (tmpPlayer.bean.goldCards.Count > 0)
                    {
                        int count = tmpPlayer.bean.goldCards.Count;
                        if (count > 0)
                        {
                            not_actived_card.gameObject.SetActive(true);
                            not_actived_card.GetChild(0).GetComponent<Text>().text = count + "";
                        }
                    }
                    else
                    {
                        not_actived_card.gameObject.SetActive(false);
                    }
                }
                //本人（唯一一个占卡区域的人）的五种资源[数量和图标]
                holder = childHolder;
                // childHolder was chosen above: child 1 of a colour slot, or child 0 of the gold
                // slot. The same badge code then serves all six slots.
                tmpImage = holder.GetComponent<Image>();
                tmpHolder = holder.GetChild(0);
                tmpText = tmpHolder.GetComponent<Text>();
                int count2 = 0;
                // The index maps to stone colours in the order white, blue, green, red, brown,
                // gold. For example, at i = 5 with 3 gold stones the gold badge shows "3". At i =
                // 0 with none, the white badge is hidden.
                switch (i)
                {
                    case 0:
                        count2 = tmpPlayer.bean.stones.white;
                        break;
                    case 1:
                        count2 = tmpPlayer.bean.stones.blue;
                        break;
                    case 2:
                        count2 = tmpPlayer.bean.stones.green;
                        break;
                    case 3:
                        count2 = tmpPlayer.bean.stones.red;
                        break;
                    case 4:
                        count2 = tmpPlayer.bean.stones.brown;
                        break;
                    case 5:
                        count2 = tmpPlayer.bean.stones.gold;
                        break;
                }
                if (count2 > 0)
                {
                    holder.gameObject.SetActive(true);
                    tmpText.text = count2 + "";
                }
                else
                {
                    holder.gameObject.SetActive(false);
                }

            }
            // The score label is child 0 of child 2, then child 1 of the player object. It is
            // rewritten on every refresh with the prefix text followed by the score.
            temp = thePlayer.transform.GetChild(2).GetChild(1).gameObject;
            tmpTransform = temp.transform.GetChild(0);
            tmpText = tmpTransform.GetComponent<Text>();
            // The score is shown even when zero, unlike the resource badges, which hide at zero.
            tmpText.text = "得分:" + tmpPlayer.bean.score;
            //渲染技能条
            if (tmpPlayer.bean.playerSkillList != null && tmpPlayer.bean.playerSkillList.Count > 0)
            {
                // The skill bar is looked up through players by seat number rather than through
                // thePlayer. This relies on players being indexed by seatnum, and it is skipped
                // entirely when the skill list is null or empty.
                Transform skillHolder = players[tmpPlayer.bean.seatnum].transform.GetChild(8);
                // Skill ids 1 to 5 map to children 0 to 4 of the bar and to the matching
                // bg_playerSkill sprites. Ids outside 1 to 5 have no slot and change nothing.
                if (tmpPlayer.bean.playerSkillList.Contains(1))
                {
                    skillHolder.GetChild(0).GetComponent<Image>().sprite = bg_playerSkill1;
                }
                if (tmpPlayer.bean.playerSkillList.Contains(2))
                {
                    skillHolder.GetChild(1).GetComponent<Image>().sprite = bg_playerSkill2;
                }
                if (tmpPlayer.bean.playerSkillList.Contains(3))
                {
                    skillHolder.GetChild(2).GetComponent<Image>().sprite = bg_playerSkill3;
                }
                if (tmpPlayer.bean.playerSkillList.Contains(4))
                {
                    skillHolder.GetChild(3).GetComponent<Image>().sprite = bg_playerSkill4;
                }
                if (tmpPlayer.bean.playerSkillList.Contains(5))
                {
                    skillHolder.GetChild(4).GetComponent<Image>().sprite = bg_playerSkill5;
                }
            }
        }
        /// <summary>
        /// 根据球的数量，显示球的标识数目
        /// </summary>
        void showStonesNum(int theIndex)
        {
            // The index picks a pile badge. Cases 15 to 20 update the dedicated badge objects for
            // white, blue, green, red, brown and gold in the normal layout. Cases 21 to 26 update
            // the same colours on cardGroup_east children 21 to 26. Any other index changes
            // nothing.
            Image tmpImage = null;
            switch (theIndex)
            {
                case 15:
                    if (whiteStones.Count > 0)
                    {
                        gameObject_whiteNum.SetActive(true);
                        tmpImage = gameObject_whiteNum.GetComponent<Image>();
                        // The count picks a sprite from num1_stone to num7_stone. For example, 3
                        // white stones give num3_stone. A count above 7 leaves the badge visible
                        // with its previous sprite.
                        switch (whiteStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        // An empty pile hides its badge rather than showing zero.
                        gameObject_whiteNum.SetActive(false);
                    }
                    break;
                case 21:
                    if (whiteStones.Count > 0)
                    {
                        // In the east layout the badge is child 0 of the cardGroup_east child
                        // whose index equals theIndex, here 21. Cases 22 to 26 follow the same
                        // rule.
                        cardGroup_east.transform.GetChild(21).GetChild(0).gameObject.SetActive(true);
                        tmpImage = cardGroup_east.transform.GetChild(21).GetChild(0).GetComponent<Image>();
                        switch (whiteStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        cardGroup_east.transform.GetChild(21).GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                // Cases 16 and 22 repeat the white pattern for blueStones. Green uses 17 and 23,
                // red 18 and 24, brown 19 and 25, and gold 20 and 26, each reading its own stone
                // list.
                case 16:
                    if (blueStones.Count > 0)
                    {
                        gameObject_blueNum.SetActive(true);
                        tmpImage = gameObject_blueNum.GetComponent<Image>();
                        switch (blueStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        gameObject_blueNum.SetActive(false);
                    }
                    break;
                case 22:
                    if (blueStones.Count > 0)
                    {
                        cardGroup_east.transform.GetChild(22).GetChild(0).gameObject.SetActive(true);
                        tmpImage = cardGroup_east.transform.GetChild(22).GetChild(0).GetComponent<Image>();
                        switch (blueStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        cardGroup_east.transform.GetChild(22).GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                case 17:
                    if (greenStones.Count > 0)
                    {
                        gameObject_greenNum.SetActive(true);
                        tmpImage = gameObject_greenNum.GetComponent<Image>();
                        switch (greenStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        gameObject_greenNum.SetActive(false);
                    }
                    break;
                case 23:
                    if (greenStones.Count > 0)
                    {
                        cardGroup_east.transform.GetChild(23).GetChild(0).gameObject.SetActive(true);
                        tmpImage = cardGroup_east.transform.GetChild(23).GetChild(0).GetComponent<Image>();
                        switch (greenStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        cardGroup_east.transform.GetChild(23).GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                case 18:
                    if (redStones.Count > 0)
                    {
                        gameObject_redNum.SetActive(true);
                        tmpImage = gameObject_redNum.GetComponent<Image>();
                        switch (redStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        gameObject_redNum.SetActive(false);
                    }
                    break;
                case 24:
                    if (redStones.Count > 0)
                    {
                        cardGroup_east.transform.GetChild(24).GetChild(0).gameObject.SetActive(true);
                        tmpImage = cardGroup_east.transform.GetChild(24).GetChild(0).GetComponent<Image>();
                        switch (redStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        cardGroup_east.transform.GetChild(24).GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                case 19:
                    if (brownStones.Count > 0)
                    {
                        gameObject_brownNum.SetActive(true);
                        tmpImage = gameObject_brownNum.GetComponent<Image>();
                        switch (brownStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        gameObject_brownNum.SetActive(false);
                    }
                    break;
                case 25:
                    if (brownStones.Count > 0)
                    {
                        cardGroup_east.transform.GetChild(25).GetChild(0).gameObject.SetActive(true);
                        tmpImage = cardGroup_east.transform.GetChild(25).GetChild(0).GetComponent<Image>();
                        switch (brownStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        cardGroup_east.transform.GetChild(25).GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                // Gold uses the same 1 to 7 sprite table as the coloured piles, so its badge
                // follows the same count limit.
                case 20:
                    if (goldStones.Count > 0)
                    {
                        gameObject_goldNum.SetActive(true);
                        tmpImage = gameObject_goldNum.GetComponent<Image>();
                        switch (goldStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        gameObject_goldNum.SetActive(false);
                    }
                    break;
                case 26:
                    if (goldStones.Count > 0)
                    {
                        cardGroup_east.transform.GetChild(26).GetChild(0).gameObject.SetActive(true);
                        tmpImage = cardGroup_east.transform.GetChild(26).GetChild(0).GetComponent<Image>();
                        switch (goldStones.Count)
                        {
                            case 1:
                                tmpImage.sprite = num1_stone;
                                break;
                            case 2:
                                tmpImage.sprite = num2_stone;
                                break;
                            case 3:
                                tmpImage.sprite = num3_stone;
                                break;
                            case 4:
                                tmpImage.sprite = num4_stone;
                                break;
                            case 5:
                                tmpImage.sprite = num5_stone;
                                break;
                            case 6:
                                tmpImage.sprite = num6_stone;
                                break;
                            case 7:
                                tmpImage.sprite = num7_stone;
                                break;
                        }
                    }
                    else
                    {
                        cardGroup_east.transform.GetChild(26).GetChild(0).gameObject.SetActive(false);
                    }
                    break;
            }
        }
        void ShowSelfStonesNum(bool countClick)
        {
            // Writes the local player's stone total as "n/10". When countClick is set, stones
            // picked in the pending action are added, so the label previews the total after taking
            // them.
            Text tmpText = null;
            //东家视角
            if (needShowEastCard)
                tmpText = cardGroup_east.transform.GetChild(35).GetChild(0).GetChild(0).GetComponent<Text>();
            else
                tmpText = label_stonesNum.GetComponent<Text>();
            // This reads me without a null check, so me must be set before this is called.
            Player thePlayer = me.GetComponent<Player>();

            UserActionBean tmpBean = thePlayer.actionBean;
            // The base value is whatever allStoneNum reports for the stones already held in the
            // bean.
            int nowNum = thePlayer.bean.stones.allStoneNum();
            if (countClick)
            {
                // For example, 7 held stones, 2 clicked stones and a chosen gold stone give 7 + 2
                // + 1 = 10, shown as "10/10". A null stone_gold adds nothing.
                nowNum += tmpBean.stones_click.Count;
                if (tmpBean.stone_gold != null)
                {
                    nowNum += 1;
                }
            }
            // The number is not clamped, so a pending pick past the limit shows a value above ten,
            // such as "12/10".
            tmpText.text = nowNum + "/10";
        }
        void showBackStoneArrow()
        {
            // Without a local player nothing changes, and arrows shown earlier stay as they were.
            if (me == null) return;
            Player thePlayer = me.GetComponent<Player>();
            // Arrows appear only when the held total is strictly above 10. At exactly 10, the else
            // branch hides them all.
            if (thePlayer.bean.stones.allStoneNum() > 10)
            {
                // Arrow children 0 to 5 match white, blue, green, red, brown and gold. Each is
                // shown only if the player holds at least one stone of that colour, so only
                // colours that can be handed back get an arrow.
                if (thePlayer.bean.stones.white > 0)
                {
                    BackArrowLayer.transform.GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    BackArrowLayer.transform.GetChild(0).gameObject.SetActive(false);
                }
                if (thePlayer.bean.stones.blue > 0)
                {
                    BackArrowLayer.transform.GetChild(1).gameObject.SetActive(true);
                }
                else
                {
                    BackArrowLayer.transform.GetChild(1).gameObject.SetActive(false);
                }
                if (thePlayer.bean.stones.green > 0)
                {
                    BackArrowLayer.transform.GetChild(2).gameObject.SetActive(true);
                }
                else
                {
                    BackArrowLayer.transform.GetChild(2).gameObject.SetActive(false);
                }
                if (thePlayer.bean.stones.red > 0)
                {
                    BackArrowLayer.transform.GetChild(3).gameObject.SetActive(true);
                }
                else
                {
                    BackArrowLayer.transform.GetChild(3).gameObject.SetActive(false);
                }
                if (thePlayer.bean.stones.brown > 0)
                {
                    BackArrowLayer.transform.GetChild(4).gameObject.SetActive(true);
                }
                else
                {
                    BackArrowLayer.transform.GetChild(4).gameObject.SetActive(false);
                }
                if (thePlayer.bean.stones.gold > 0)
                {
                    BackArrowLayer.transform.GetChild(5).gameObject.SetActive(true);
                }
                else
                {
                    BackArrowLayer.transform.GetChild(5).gameObject.SetActive(false);
                }
            }
            else
            {
                // At or below the limit every child of the layer is hidden, including any beyond
                // the six colour arrows.
                for (int i = 0; i < BackArrowLayer.transform.childCount; i++)
                {
                    BackArrowLayer.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
}
