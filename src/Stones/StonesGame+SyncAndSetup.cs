/*
 * Keeps the board and the player seats in step with game data, and prepares a local match.
 * SynPlayerData writes a player's server data into that seat's Player.bean. For the local player
 * it also builds the reserved cards and reserved nobles. SynShowCards rebuilds the face-up card
 * objects from a list of CardBean and puts fortress markers on them. initGame picks the board
 * layout, sizes the players array, gives each seat an empty PlayerBean and wires the stone boxes.
 * StartSingleGame sets up seats, decks and stones for a local game, then schedules the deal steps
 * by name with timed Invoke calls.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
namespace Stones
{
    public partial class StonesGame : AlvaraGameControl
    {
        /// <summary>
        /// Writes one PlayerData snapshot onto the Player component of thePlayer. Only the local
        /// player (me) gets reserved card and noble objects built here. Every seat is redrawn by
        /// RefreshPlayerView at the end.
        /// </summary>
        void SynPlayerData(GameObject thePlayer,PlayerData theData)
        {
            // GetComponent<Player> has no null check, so thePlayer must be one of the seat objects
            // set up by initGame.
            Player player = thePlayer.GetComponent<Player>();
            player.bean.stones = theData.chips;
            player.bean.nobles = theData.nobleList;
            player.bean.wanteds = theData.book;
            player.bean.whiteCards = theData.white;
            player.bean.blueCards = theData.blue;
            player.bean.greenCards = theData.green;
            player.bean.redCards = theData.red;
            player.bean.brownCards = theData.brown;
            player.bean.score = theData.score;
            player.bean.orderNoble = theData.bookNoble;
            // goldCards is replaced only when the snapshot carries a gold list, so a null
            // goldGroup keeps the list the bean already had.
            if (theData.goldGroup != null)
            {
                player.bean.goldCards = theData.goldGroup;
            }
            // Both branches call ShowPlayerFortressNum, so the fortress display always refreshes.
            // A zero or negative count is stored as 0, for example -1 becomes 0.
            if (theData.fortresses > 0)
            {
                player.bean.fortressNum = theData.fortresses;
                ShowPlayerFortressNum(thePlayer);
            }
            else
            {
                player.bean.fortressNum = 0;
                ShowPlayerFortressNum(thePlayer);
            }
            // Skills are replaced only when the incoming list has entries, so an empty skillList
            // leaves the earlier skills on the bean.
            if (theData.skillList.Count > 0)
            {
                player.bean.playerSkillList = theData.skillList;
            }
            // Reserved-card and reserved-noble objects are built only for the seat that is me;
            // other seats get only the bean update and the refresh.
            if (me == thePlayer)
            {                
                ShowSelfStonesNum(false);
                if (theData.book.Count > 0)
                {
                    // Each reserved CardBean becomes a Prefab_card instance. It is styled with the
                    // same rules SynShowCards uses, then given CardState.IsOrder and placed on a
                    // reserve slot.
                    for (int i = 0; i < theData.book.Count; i++)
                    {
                        CardBean card = theData.book[i];
                        GameObject newCard = Instantiate(Prefab_card);
                        Image imgCard = newCard.GetComponent<Image>();
                        // The base background comes from fcolor 1 to 5 (white, blue, green, red,
                        // brown sprites) and level 1 to 3. Any other pair leaves the prefab's own
                        // sprite.
                        switch (card.fcolor)
                        {
                            case 1:
                                switch (card.level)
                                {
                                    case 1:
                                        imgCard.sprite = bg_white1; break;
                                    case 2:
                                        imgCard.sprite = bg_white2; break;
                                    case 3:
                                        imgCard.sprite = bg_white3; break;
                                }
                                break;
                            case 2:
                                switch (card.level)
                                {
                                    case 1:
                                        imgCard.sprite = bg_blue1; break;
                                    case 2:
                                        imgCard.sprite = bg_blue2; break;
                                    case 3:
                                        imgCard.sprite = bg_blue3; break;
                                }
                                break;
                            case 3:
                                switch (card.level)
                                {
                                    case 1:
                                        imgCard.sprite = bg_green1; break;
                                    case 2:
                                        imgCard.sprite = bg_green2; break;
                                    case 3:
                                        imgCard.sprite = bg_green3; break;
                                }
                                break;
                            case 4:
                                switch (card.level)
                                {
                                    case 1:
                                        imgCard.sprite = bg_red1; break;
                                    case 2:
                                        imgCard.sprite = bg_red2; break;
                                    case 3:
                                        imgCard.sprite = bg_red3; break;
                                }
                                break;
                            case 5:
                                switch (card.level)
                                {
                                    case 1:
                                        imgCard.sprite = bg_brown1; break;
                                    case 2:
                                        imgCard.sprite = bg_brown2; break;
                                    case 3:
                                        imgCard.sprite = bg_brown3; break;
                                }
                                break;
                        }
                        // Child 0 is the score badge, shown only for a positive score. Scores 1 to
                        // 7 get a digit sprite; a higher score shows the badge with the prefab's
                        // sprite.
                        if (card.score > 0)
                        {
                            Transform cardScoreBg = newCard.transform.GetChild(0);
                            cardScoreBg.gameObject.SetActive(true);
                            Image imgScore = cardScoreBg.GetComponent<Image>();
                            switch (card.score)
                            {
                                case 1:
                                    imgScore.sprite = num1_stone; break;
                                case 2:
                                    imgScore.sprite = num2_stone; break;
                                case 3:
                                    imgScore.sprite = num3_stone; break;
                                case 4:
                                    imgScore.sprite = num4_stone; break;
                                case 5:
                                    imgScore.sprite = num5_stone; break;
                                case 6:
                                    imgScore.sprite = num6_stone; break;
                                case 7:
                                    imgScore.sprite = num7_stone; break;
                            }
                        }
                        //特殊卡判断
                        if (card.special > 0)
                        {
                            // Child 7 holds the special overlays. Specials 1 and 2 swap the
                            // background sprite. Specials 3, 4 and 5 switch on overlay children 0,
                            // 2 and 1, in that order, not in number order.
                            Transform spBg = newCard.transform.GetChild(7);
                            switch (card.special)
                            {
                                case 1:
                                    imgCard.sprite = bg_anyColor1; break;
                                case 2:
                                    imgCard.sprite = bg_goldCard; break;
                                case 3:
                                    spBg.GetChild(0).gameObject.SetActive(true); break;
                                case 4:
                                    spBg.GetChild(2).gameObject.SetActive(true); break;
                                case 5:
                                    spBg.GetChild(1).gameObject.SetActive(true); break;
                                default:
                                    break;
                            }
                            // A level-2 special card, except special 4, then gets the East level-2
                            // background for its fcolor. This overrides special 1 or 2. Example:
                            // special 2, level 2, fcolor 3 ends with bg_greenEast2, not
                            // bg_goldCard.
                            if (card.level == 2 && card.special != 4)
                            {
                                switch (card.fcolor)
                                {
                                    case 1:
                                        imgCard.sprite = bg_whiteEast2; break;
                                    case 2:
                                        imgCard.sprite = bg_blueEast2; break;
                                    case 3:
                                        imgCard.sprite = bg_greenEast2; break;
                                    case 4:
                                        imgCard.sprite = bg_redEast2; break;
                                    case 5:
                                        imgCard.sprite = bg_brownEast2; break;
                                    case 6:
                                        imgCard.sprite = bg_anyColor2; break;
                                    default:
                                        break;
                                }
                            }
                        }
                        // This check runs after the special checks, so fnum 2 forces the East
                        // level-2 background over any sprite chosen above. fcolor 6 maps to
                        // bg_anyColor2.
                        if (card.fnum == 2)
                        {
                            switch (card.fcolor)
                            {
                                case 1:
                                    imgCard.sprite = bg_whiteEast2; break;
                                case 2:
                                    imgCard.sprite = bg_blueEast2; break;
                                case 3:
                                    imgCard.sprite = bg_greenEast2; break;
                                case 4:
                                    imgCard.sprite = bg_redEast2; break;
                                case 5:
                                    imgCard.sprite = bg_brownEast2; break;
                                case 6:
                                    imgCard.sprite = bg_anyColor2; break;
                                default:
                                    break;
                            }
                        }
                        if (card.rcolor > 0)
                        {
                            // Child 3 of the overlay group is switched on when rcolor is set. The
                            // first child of every entry under it gets the same colour sprite, so
                            // all icons in the group match.
                            Transform cardReplace = newCard.transform.GetChild(7).GetChild(3);
                            cardReplace.gameObject.SetActive(true);
                            Image imgRp = null;
                            for (int m = 0; m < cardReplace.childCount; m++)
                            {
                                imgRp = cardReplace.GetChild(m).GetChild(0).GetComponent<Image>();
                                switch (card.rcolor)
                                {
                                    case 1:
                                        imgRp.sprite = bg_whiteCardNum; break;
                                    case 2:
                                        imgRp.sprite = bg_blueCardNum; break;
                                    case 3:
                                        imgRp.sprite = bg_greenCardNum; break;
                                    case 4:
                                        imgRp.sprite = bg_redCardNum; break;
                                    case 5:
                                        imgRp.sprite = bg_brownCardNum; break;
                                    default:
                                        break;
                                }
                            }
                        }
                        Transform storeBg = null;
                        Transform num = null;
                        Transform color = null;
                        // Costs are laid out in the order white, blue, green, red, brown. Slots 1
                        // to 5 are filled only for non-zero costs, and k moves on only when a slot
                        // is used, so shown costs sit next to each other with no gaps.
                        int[] stones = new int[] { card.white, card.blue, card.green, card.red, card.brown };
                        // Example: white 0, blue 3, green 0, red 2, brown 0 puts blue 3 in child 1
                        // and red 2 in child 2. Children 3 to 5 keep their prefab state.
                        int k = 1;
                        for (int j = 0; j < stones.Length; j++)
                        {
                            int stoneNum = stones[j];
                            if (stoneNum > 0)
                            {
                                storeBg = newCard.transform.GetChild(k);
                                storeBg.gameObject.SetActive(true);
                                num = storeBg.GetChild(0);
                                color = storeBg.GetChild(1);
                                Text txt = color.GetComponent<Text>();
                                txt.text = stoneNum.ToString();
                                Image img = num.GetComponent<Image>();
                                // j chooses both the stone sprite on child 0 and a fixed hex text
                                // colour for the number on child 1.
                                switch (j)
                                {
                                    case 0:
                                        img.sprite = bg_whiteStoneNum;
                                        txt.color = CommonFunc.HexToColor("717171FF");
                                        break;
                                    case 1:
                                        img.sprite = bg_blueStoneNum;
                                        txt.color = CommonFunc.HexToColor("AEFCFFFF");
                                        break;
                                    case 2:
                                        img.sprite = bg_greenStoneNum;
                                        txt.color = CommonFunc.HexToColor("E3FFBCFF");
                                        break;
                                    case 3:
                                        img.sprite = bg_redStoneNum;
                                        txt.color = CommonFunc.HexToColor("FFD7B6FF");
                                        break;
                                    case 4:
                                        img.sprite = bg_brownStoneNum;
                                        txt.color = CommonFunc.HexToColor("FFB866FF");
                                        break;
                                }
                                k++;
                            }
                        }
                        Card orderCard = newCard.GetComponent<Card>();
                        orderCard.state = CardState.IsOrder;
                        // Reserved cards take board indices after the face-up slots: 32+i on the
                        // East layout, 26+i otherwise. The same number is used below to find the
                        // placeholder child, so index and position always match.
                        if (needShowEastCard)
                        {
                            orderCard.index = 32 + i;
                        }
                        else
                        {
                            orderCard.index = 26 + i;
                        }
                        orderCard.clickCallBack += clickCard;
                        orderCard.bean = card;
                        newCard.transform.localScale = new Vector3(0.55714285f, 0.5555556f, 1);
                        Transform layer = null;
                        if (needShowEastCard)
                        {
                            layer = cardGroup_east.transform.GetChild(32 + i);
                        }
                        else
                        {
                            layer = cardGroup.transform.GetChild(26 + i);
                        }
                        // The card is parented with worldPositionStays false, then given the
                        // placeholder's localPosition. It lines up only if playersLayer and the
                        // card group share the same local space.
                        newCard.transform.SetParent(playersLayer.transform, false);
                        newCard.transform.localPosition = layer.localPosition;
                        cards_order.Add(newCard);
                    }
                }
                // This block runs only when bookNoble has entries. It builds every non-null
                // reserved noble, updates the counter on the East board, then lays all entries of
                // myOrderNoble into the check view.
                if (theData.bookNoble.Count > 0)
                {
                    for (int i = 0; i < theData.bookNoble.Count; i++)
                    {
                        NobleCardBean noble = theData.bookNoble[i];
                        // Null entries are skipped, so myOrderNoble can hold fewer objects than
                        // bookNoble has entries.
                        if (noble != null)
                        {
                            GameObject newNoble = Instantiate(Prefab_noble);
                            Image img_noble = newNoble.GetComponent<Image>();
                            // Noble ids 1 to 10 map to their own background sprites; any other id
                            // keeps the prefab sprite.
                            switch (noble.id)
                            {
                                case 1:
                                    img_noble.sprite = bg_noble1; break;
                                case 2:
                                    img_noble.sprite = bg_noble2; break;
                                case 3:
                                    img_noble.sprite = bg_noble3; break;
                                case 4:
                                    img_noble.sprite = bg_noble4; break;
                                case 5:
                                    img_noble.sprite = bg_noble5; break;
                                case 6:
                                    img_noble.sprite = bg_noble6; break;
                                case 7:
                                    img_noble.sprite = bg_noble7; break;
                                case 8:
                                    img_noble.sprite = bg_noble8; break;
                                case 9:
                                    img_noble.sprite = bg_noble9; break;
                                case 10:
                                    img_noble.sprite = bg_noble10; break;
                                default:
                                    break;
                            }
                            if (noble.score > 0)
                            {
                                Transform nobleScoreBg = newNoble.transform.GetChild(0);
                                nobleScoreBg.gameObject.SetActive(true);
                                Image imgScore = nobleScoreBg.GetComponent<Image>();
                                switch (noble.score)
                                {
                                    case 1:
                                        imgScore.sprite = num1_stone; break;
                                    case 2:
                                        imgScore.sprite = num2_stone; break;
                                    case 3:
                                        imgScore.sprite = num3_stone; break;
                                    case 4:
                                        imgScore.sprite = num4_stone; break;
                                    case 5:
                                        imgScore.sprite = num5_stone; break;
                                    case 6:
                                        imgScore.sprite = num6_stone; break;
                                    case 7:
                                        imgScore.sprite = num7_stone; break;
                                }
                            }
                            Transform storeBg = null;
                            Transform num = null;
                            Transform color = null;
                            // Requirements are packed into children 1 to 5 in the same way as card
                            // costs. Nobles use the CardNum sprites, where cards use the StoneNum
                            // sprites.
                            int[] stones = new int[] { noble.white, noble.blue, noble.green, noble.red, noble.brown };
                            int k = 1;
                            for (int j = 0; j < stones.Length; j++)
                            {
                                int stoneNum = stones[j];
                                if (stoneNum > 0)
                                {
                                    storeBg = newNoble.transform.GetChild(k);
                                    storeBg.gameObject.SetActive(true);
                                    num = storeBg.GetChild(0);
                                    color = storeBg.GetChild(1);
                                    Text txt = color.GetComponent<Text>();
                                    txt.text = stoneNum.ToString();
                                    Image img = num.GetComponent<Image>();
                                    switch (j)
                                    {
                                        case 0:
                                            img.sprite = bg_whiteCardNum;
                                            txt.color = CommonFunc.HexToColor("717171FF");
                                            break;
                                        case 1:
                                            img.sprite = bg_blueCardNum;
                                            txt.color = CommonFunc.HexToColor("AEFCFFFF");
                                            break;
                                        case 2:
                                            img.sprite = bg_greenCardNum;
                                            txt.color = CommonFunc.HexToColor("E3FFBCFF");
                                            break;
                                        case 3:
                                            img.sprite = bg_redCardNum;
                                            txt.color = CommonFunc.HexToColor("FFD7B6FF");
                                            break;
                                        case 4:
                                            img.sprite = bg_brownCardNum;
                                            txt.color = CommonFunc.HexToColor("FFB866FF");
                                            break;
                                    }
                                    k++;
                                }
                            }
                            Noble orderNoble = newNoble.GetComponent<Noble>();
                            orderNoble.bean = noble;
                            // The noble's bean gets the local user's id, since this branch runs
                            // only for the local player.
                            orderNoble.bean.userid = NetManager.Instance().userData.userid;
                            // Plain assignment replaces any handler already on the noble, unlike
                            // the += used for cards.
                            orderNoble.clickCallBack = ClickNoble;
                            myOrderNoble.Add(newNoble);
                        }
                    }
                    // The counter is child 41 of cardGroup_east and is turned on whatever the
                    // layout. Its digit sprite is set only for counts 1 to 5; other counts keep
                    // the current sprite.
                    cardGroup_east.transform.GetChild(41).gameObject.SetActive(true);
                    GameObject numOrder = cardGroup_east.transform.GetChild(41).GetChild(0).gameObject;
                    numOrder.SetActive(true);
                    switch (myOrderNoble.Count)
                    {
                        case 1:
                            numOrder.GetComponent<Image>().sprite = num1_stone;break;
                        case 2:
                            numOrder.GetComponent<Image>().sprite = num2_stone; break;
                        case 3:
                            numOrder.GetComponent<Image>().sprite = num3_stone; break;
                        case 4:
                            numOrder.GetComponent<Image>().sprite = num4_stone; break;
                        case 5:
                            numOrder.GetComponent<Image>().sprite = num5_stone; break;
                    }
                    // Every noble in myOrderNoble, not only the ones just made, gets a new index
                    // and is moved into the check view. Noble i goes into child i+1, so child 0 of
                    // the view is never used as a slot.
                    for (int i = 0; i < myOrderNoble.Count; i++)
                    {
                        GameObject noble = myOrderNoble[i];
                        noble.GetComponent<Noble>().index = i;
                        // The world position is set first, then SetParent keeps world position by
                        // default, so the noble sits exactly on its slot before the 1.2 scale is
                        // applied.
                        noble.transform.position = view_checkOrderNoble.transform.GetChild(i + 1).position;
                        noble.transform.SetParent(view_checkOrderNoble.transform.GetChild(i + 1));
                        noble.transform.localScale = new Vector3(1.2f, 1.2f, 1);
                     }
                }
            }
            RefreshPlayerView(thePlayer);
        }
        /// <summary>
        /// Rebuilds the face-up board from cardBeans. List position i becomes slot i, card index i
        /// and placeholder child i. Each card gets click and long-tap handlers and, when the card
        /// lists any, fortress markers coloured by seat.
        /// </summary>
        void SynShowCards(List<CardBean> cardBeans)
        {
            // A null list returns before showCards is reallocated, so the earlier array and its
            // objects stay in place.
            if (cardBeans == null)
            {
                return;
            }
            // showCards is always a new array, 18 slots for the East layout and 12 otherwise.
            // Slots whose CardBean is null stay null in the new array.
            if (needShowEastCard)
            {
                showCards = new GameObject[18];
            }
            else
            {
                showCards = new GameObject[12];
            }
            for (int i = 0; i < cardBeans.Count; i++)
            {
                CardBean card = cardBeans[i];
                if (card != null)
                {
                    GameObject newCard = Instantiate(Prefab_card);
                    if (needShowEastCard)
                    {
                        // East cards are shrunk to 0.93 of the prefab's own scale on x and y, so
                        // they fit the denser East grid.
                        newCard.transform.localScale = new Vector3(newCard.transform.localScale.x *0.93f, newCard.transform.localScale.y * 0.93f, 1);
                    }
                    Transform layer = null;
                    if (needShowEastCard)
                    {
                        layer = cardGroup_east.transform.GetChild(i);
                    }
                    else
                    {
                        layer = cardGroup.transform.GetChild(i);
                    }
                    Image imgCard = newCard.GetComponent<Image>();
                    // Background, score badge, special overlays, East override, replacement colour
                    // and cost slots follow the same rules as the reserved cards in SynPlayerData.
                    // In both places a later sprite assignment wins over an earlier one.
                    switch (card.fcolor)
                    {
                        case 1:
                            switch (card.level)
                            {
                                case 1:
                                    imgCard.sprite = bg_white1; break;
                                case 2:
                                    imgCard.sprite = bg_white2; break;
                                case 3:
                                    imgCard.sprite = bg_white3; break;
                            }
                            break;
                        case 2:
                            switch (card.level)
                            {
                                case 1:
                                    imgCard.sprite = bg_blue1; break;
                                case 2:
                                    imgCard.sprite = bg_blue2; break;
                                case 3:
                                    imgCard.sprite = bg_blue3; break;

                            }
                            break;
                        case 3:
                            switch (card.level)
                            {
                                case 1:
                                    imgCard.sprite = bg_green1; break;
                                case 2:
                                    imgCard.sprite = bg_green2; break;
                                case 3:
                                    imgCard.sprite = bg_green3; break;

                            }
                            break;
                        case 4:
                            switch (card.level)
                            {
                                case 1:
                                    imgCard.sprite = bg_red1; break;
                                case 2:
                                    imgCard.sprite = bg_red2; break;
                                case 3:
                                    imgCard.sprite = bg_red3; break;

                            }
                            break;
                        case 5:
                            switch (card.level)
                            {
                                case 1:
                                    imgCard.sprite = bg_brown1; break;
                                case 2:
                                    imgCard.sprite = bg_brown2; break;
                                case 3:
                                    imgCard.sprite = bg_brown3; break;

                            }
                            break;
                    }
                    if (card.score > 0)
                    {
                        Transform cardScoreBg = newCard.transform.GetChild(0);
                        cardScoreBg.gameObject.SetActive(true);
                        Image imgScore = cardScoreBg.GetComponent<Image>();
                        switch (card.score)
                        {
                            case 1:
                                imgScore.sprite = num1_stone;break;
                            case 2:
                                imgScore.sprite = num2_stone;break;
                            case 3:
                                imgScore.sprite = num3_stone; break;
                            case 4:
                                imgScore.sprite = num4_stone; break;
                            case 5:
                                imgScore.sprite = num5_stone; break;
                            case 6:
                                imgScore.sprite = num6_stone; break;
                            case 7:
                                imgScore.sprite = num7_stone; break;
                        }
                    }
                    //特殊卡判断
                    if (card.special > 0)
                    {
                        Transform spBg = newCard.transform.GetChild(7);
                        switch (card.special)
                        {
                            case 1:
                                imgCard.sprite = bg_anyColor1;break;
                            case 2:
                                imgCard.sprite = bg_goldCard;break;
                            case 3:
                                spBg.GetChild(0).gameObject.SetActive(true);break;
                            case 4:
                                spBg.GetChild(2).gameObject.SetActive(true);break;
                            case 5:
                                spBg.GetChild(1).gameObject.SetActive(true);break;
                            default:
                                break;
                        }
                        if (card.level == 2 && card.special != 4)
                        {
                            switch (card.fcolor)
                            {
                                case 1:
                                    imgCard.sprite = bg_whiteEast2; break;
                                case 2:
                                    imgCard.sprite = bg_blueEast2; break;
                                case 3:
                                    imgCard.sprite = bg_greenEast2; break;
                                case 4:
                                    imgCard.sprite = bg_redEast2; break;
                                case 5:
                                    imgCard.sprite = bg_brownEast2; break;
                                case 6:
                                    imgCard.sprite = bg_anyColor2; break;
                                default:
                                    break;
                            }
                        }
                    }
                    if (card.fnum == 2)
                    {
                        switch (card.fcolor)
                        {
                            case 1:
                                imgCard.sprite = bg_whiteEast2; break;
                            case 2:
                                imgCard.sprite = bg_blueEast2; break;
                            case 3:
                                imgCard.sprite = bg_greenEast2; break;
                            case 4:
                                imgCard.sprite = bg_redEast2; break;
                            case 5:
                                imgCard.sprite = bg_brownEast2; break;
                            case 6:
                                imgCard.sprite = bg_anyColor2; break;
                            default:
                                break;
                        }
                    }
                    if (card.rcolor > 0)
                    {
                        Transform cardReplace = newCard.transform.GetChild(7).GetChild(3);
                        cardReplace.gameObject.SetActive(true);
                        Image imgRp = null;
                        for (int m = 0; m < cardReplace.childCount; m++)
                        {
                            imgRp = cardReplace.GetChild(m).GetChild(0).GetComponent<Image>();
                            switch (card.rcolor)
                            {
                                case 1:
                                    imgRp.sprite = bg_whiteCardNum;break;
                                case 2:
                                    imgRp.sprite = bg_blueCardNum;break;
                                case 3:
                                    imgRp.sprite = bg_greenCardNum;break;
                                case 4:
                                    imgRp.sprite = bg_redCardNum;break;
                                case 5:
                                    imgRp.sprite = bg_brownCardNum;break;
                                default:
                                    break;
                            }
                        }
                    }
                    Transform storeBg = null;
                    Transform num = null;
                    Transform color = null;
                    int[] stones = new int[] { card.white, card.blue, card.green, card.red, card.brown };
                    int k = 1;
                    for (int j = 0; j < stones.Length; j++)
                    {
                        int stoneNum = stones[j];
                        if (stoneNum > 0)
                        {
                            storeBg = newCard.transform.GetChild(k);
                            storeBg.gameObject.SetActive(true);
                            num = storeBg.GetChild(0);
                            color = storeBg.GetChild(1);
                            Text txt = color.GetComponent<Text>();
                            txt.text = stoneNum.ToString();
                            Image img = num.GetComponent<Image>();
                            switch (j)
                            {
                                case 0:
                                    img.sprite = bg_whiteStoneNum;
                                    txt.color = CommonFunc.HexToColor("717171FF");
                                    break;
                                case 1:
                                    img.sprite = bg_blueStoneNum;
                                    txt.color = CommonFunc.HexToColor("AEFCFFFF");
                                    break;
                                case 2:
                                    img.sprite = bg_greenStoneNum;
                                    txt.color = CommonFunc.HexToColor("E3FFBCFF");
                                    break;
                                case 3:
                                    img.sprite = bg_redStoneNum;
                                    txt.color = CommonFunc.HexToColor("FFD7B6FF");
                                    break;
                                case 4:
                                    img.sprite = bg_brownStoneNum;
                                    txt.color = CommonFunc.HexToColor("FFB866FF");
                                    break;

                            }
                            k++;
                        }
                    }                    
                    Card deskCard = newCard.GetComponent<Card>();
                    deskCard.bean = card;
                    // index is the list position i. The fortress code below reads it back to find
                    // the slot in showCards.
                    deskCard.index = i;
                    deskCard.state = CardState.IsShowing;
                    deskCard.clickCallBack += clickCard;
                    deskCard.longTapCallBack += longTapCard;
                    showCards[i] = newCard;
                    newCard.transform.SetParent(showCardsLayer.transform, false);
                    newCard.transform.localPosition = layer.localPosition;
                    // SetAsLastSibling draws each new card over the earlier ones in
                    // showCardsLayer.
                    newCard.transform.SetAsLastSibling();
                    // Fortress markers: each marker takes the colour of the seat whose userid
                    // matches its entry in card.fortresses. If no seat matches any entry,
                    // PlayerObj stays null and the seat lookup throws.
                    if (card.fortresses.Count > 0)
                    {
                        // This first pass finds the first seat whose userid is anywhere in
                        // card.fortresses. It acts only as a starting value for PlayerObj; the
                        // marker loop below looks the seat up again for each entry.
                        GameObject PlayerObj = null;
                        for (int g = 0; g < players.Length; g++)
                        {
                            Player p = players[g].GetComponent<Player>();
                            if (card.fortresses.Contains(p.bean.userid))
                            {
                                PlayerObj = players[g];
                                break;
                            }
                        }
                        GameObject showCardObj = null;
                        // This scans showCards while it is still being filled, so empty slots are
                        // skipped; the current card is found at or before index i.
                        for (int b = 0; b < showCards.Length; b++)
                        {
                            if (showCards[b] != null && showCards[b].GetComponent<Card>().bean.id == card.id)
                            {
                                showCardObj = showCards[b];
                                break;
                            }
                        }
                        Image fortIcon = null;

                        // Entry h switches on marker h under child 6, so the count of fortress
                        // entries must not exceed the number of marker children.
                        for (int h = 0; h < card.fortresses.Count; h++)
                        {
                            showCards[showCardObj.GetComponent<Card>().index].transform.GetChild(6).GetChild(h).gameObject.SetActive(true);
                            fortIcon = showCards[showCardObj.GetComponent<Card>().index].transform.GetChild(6).GetChild(h).GetComponent<Image>();
                            // If entry h matches no seat, PlayerObj keeps its last match, from the
                            // first pass or an earlier entry, and the marker takes that seat's
                            // colour.
                            for (int g = 0; g < players.Length; g++)
                            {
                                if (players[g].GetComponent<Player>().bean.userid == card.fortresses[h])
                                {
                                    PlayerObj = players[g];
                                    break;
                                }
                            }
                            // Seats 0 to 3 map to yellow, green, blue and red fortress sprites;
                            // any other seat number leaves the marker's sprite unchanged.
                            switch (PlayerObj.GetComponent<Player>().bean.seatnum)
                            {
                                case 0:
                                    fortIcon.sprite = fort_yellow; break;
                                case 1:
                                    fortIcon.sprite = fort_green; break;
                                case 2:
                                    fortIcon.sprite = fort_blue; break;
                                case 3:
                                    fortIcon.sprite = fort_red; break;
                                default:break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the board from GameRuleSetting. Call it before the sync and deal methods, which
        /// read needShowEastCard, players and the stone box wiring.
        /// </summary>
        void initGame()
        {
            // Only the East Door expansion sets needShowEastCard here. The flag also controls slot
            // indices, array sizes and stone box choice in this file.
            if (GameRuleSetting.instance().stoneVersion == StoneGameVersion.EastDoorExpand)
            {
                needShowEastCard = true;
                cardGroup.SetActive(false);
                cardGroup_east.SetActive(true);
            }
            else
            {
                cardGroup.SetActive(true);
                cardGroup_east.SetActive(false);
            }
            int maxnum = 0;
            // In Online and History modes the seat count comes from the room, and gameRule is
            // replaced by a new GameRuleItem with only num set. Other modes read num from the
            // gameRule already in place.
            if (GameRuleSetting.instance().mode == GameMode.Online || GameRuleSetting.instance().mode == GameMode.History)
            {
                maxnum = GameRuleSetting.instance().room.maxnum;
                GameRuleSetting.instance().gameRule = new GameRuleItem();
                GameRuleSetting.instance().gameRule.num = maxnum;
            }
            else
            {
                maxnum = GameRuleSetting.instance().gameRule.num;
            }
            // Seats are the first maxnum children of playersLayer. Seat i is players[i] and
            // Player.index i, so playersLayer needs at least maxnum children.
            players = new GameObject[maxnum];
            for (int i = 0; i < maxnum; i++)
            {
                Transform layer = playersLayer.transform.GetChild(i);
                layer.gameObject.SetActive(true);
                Player player = layer.GetComponent<Player>();
                player.clickCallBack += clickPlayer;
                player.index = i;
                // Every list starts empty, not null, so code that reads Count or adds items works
                // before the first sync. playerSkillList and fortressNum are not set here.
                PlayerBean thebean = new PlayerBean
                {
                    stones = new StonesBean(),
                    whiteCards = new List<CardBean>(),
                    blueCards = new List<CardBean>(),
                    greenCards = new List<CardBean>(),
                    redCards = new List<CardBean>(),
                    brownCards = new List<CardBean>(),
                    wanteds = new List<CardBean>(),
                    nobles = new List<NobleCardBean>(),
                    goldCards = new List<CardBean>(),
                    orderNoble = new List<NobleCardBean>()
                };
                player.bean = thebean;
                players[i] = layer.gameObject;
                // With the honour expansion, child 7 of each seat is shown.
                if(GameRuleSetting.instance().stoneVersion == StoneGameVersion.HonourExPand)
                {
                    players[i].transform.GetChild(7).gameObject.SetActive(true);
                }
            }
            // The six stone boxes get indices 15 to 20 in the order white, blue, green, red,
            // brown, gold, and share clickStoneBox. The East box of each colour is wired instead
            // of the normal one when needShowEastCard is true.
            StoneBox stonebox = stoneBox_white.GetComponent<StoneBox>();
            if (needShowEastCard)
            {
                stonebox = stoneBox_whiteEast.GetComponent<StoneBox>();
            }
            // Only the box picked for the current layout gets its index and callback here; the
            // other box of that colour is not changed by this method.
            stonebox.index = 15;
            stonebox.clickCallBack = clickStoneBox;
            stonebox = stoneBox_blue.GetComponent<StoneBox>();
            if (needShowEastCard)
            {
                stonebox = stoneBox_blueEast.GetComponent<StoneBox>();
            }
            stonebox.index = 16;
            stonebox.clickCallBack = clickStoneBox;
            stonebox = stoneBox_green.GetComponent<StoneBox>();
            if (needShowEastCard)
            {
                stonebox = stoneBox_greenEast.GetComponent<StoneBox>();
            }
            stonebox.index = 17;
            stonebox.clickCallBack = clickStoneBox;
            stonebox = stoneBox_red.GetComponent<StoneBox>();
            if (needShowEastCard)
            {
                stonebox = stoneBox_redEast.GetComponent<StoneBox>();
            }
            stonebox.index = 18;
            stonebox.clickCallBack = clickStoneBox;
            stonebox = stoneBox_brown.GetComponent<StoneBox>();
            if (needShowEastCard)
            {
                stonebox = stoneBox_brownEast.GetComponent<StoneBox>();
            }
            stonebox.index = 19;
            stonebox.clickCallBack = clickStoneBox;
            stonebox = stoneBox_gold.GetComponent<StoneBox>();
            if (needShowEastCard)
            {
                stonebox = stoneBox_goldEast.GetComponent<StoneBox>();
            }
            stonebox.index = 20;
            stonebox.clickCallBack = clickStoneBox;
        }

        /// <summary>
        /// Starts a local game. It forces the Normal version and board, seats the players, shuffles
        /// decks and stones from gameRule, then schedules the deal steps by method name with
        /// Invoke.
        /// </summary>
        void StartSingleGame()
        {
            // This runs before the layout calls and before the later stoneVersion check, so that
            // check sees Normal.
            GameRuleSetting.instance().stoneVersion = StoneGameVersion.Normal;
            cardGroup.SetActive(true);
            cardGroup_east.SetActive(false);
            state = GameState.Start;
            // dateStart records the local start time of this match.
            dateStart = System.DateTime.Now;
            // Random.Range with ints leaves out the upper bound, so meSeat falls in 0 to num-1.
            // Example: num 4 gives seat 0, 1, 2 or 3.
            meSeat = UnityEngine.Random.Range(0, GameRuleSetting.instance().gameRule.num);
            if (GameRuleSetting.instance().mode == GameMode.Single)
            {
                for (int i = 0; i < GameRuleSetting.instance().gameRule.num; i++)
                {
                    if (i == meSeat)
                    {
                        // The local user's seat is filled from NetManager's userData, marked
                        // online and ready.
                        PlayerBean player = new PlayerBean
                        {
                            userid = NetManager.Instance().userData.userid,
                            nickname = NetManager.Instance().userData.nickname,
                            isonline = true,
                            isready = true,
                            iconurl = NetManager.Instance().userData.iconurl,
                            seatnum = i,
                            isvip = NetManager.Instance().userData.isvip
                        };
                        RefreshplayerState(player);                            
                    }
                    else
                    {
                        // Every other seat gets a bot with userid 10000+(1+i) and a numbered
                        // nickname. Example: seat 2 gets userid 10003 and number 3.
                        PlayerBean player = new PlayerBean
                        {
                            userid = 10000 + (1 + i),
                            nickname = ("机器人" + (1 + i) + "号"),
                            isonline = true,
                            isready = true,
                            iconurl = string.Empty,
                            seatnum = i
                        };
                        RefreshplayerState(player);
                    }
                }
            }
            // Each level's card data is shuffled separately by RandomCardList, in the order level
            // 3, 2, 1.
            cardBeans3 = DataResources.instance().RandomCardList(DataResources.instance().level3CardDatas);
            cardBeans2 = DataResources.instance().RandomCardList(DataResources.instance().level2CardDatas);
            cardBeans1 = DataResources.instance().RandomCardList(DataResources.instance().level1CardDatas);
            // The bank's stone counts for each colour, gold included, come straight from gameRule.
            stoneBeans = new StonesBean
            {
                white = GameRuleSetting.instance().gameRule.white,
                blue = GameRuleSetting.instance().gameRule.blue,
                green = GameRuleSetting.instance().gameRule.green,
                red = GameRuleSetting.instance().gameRule.red,
                brown = GameRuleSetting.instance().gameRule.brown,
                gold = GameRuleSetting.instance().gameRule.gold
            };
            if (GameRuleSetting.instance().stoneVersion == StoneGameVersion.Normal)
            {
                // The noble list is shuffled and its first gameRule.noble entries kept. GetRange
                // throws if gameRule.noble is larger than the list.
                nobleBeans = DataResources.instance().RandomNobleList(DataResources.instance().nobleDatas).GetRange(0, GameRuleSetting.instance().gameRule.noble);
                base.Invoke("initShowNobles", 2.2f);
            }
            else
            {                       
                cityBeans = DataResources.instance().RandomCityList(DataResources.instance().cityDatas).GetRange(0, 3);
                base.Invoke("initShowCitys", 2.2f);
            }
            // animated is set before any scheduled step runs, so it covers the whole deal
            // sequence.
            animated = true;
            audioPlayer.playSound(audioPlayer.sounds[0]);
            // The Invoke calls name their methods as strings, so renaming any of those methods
            // stops its step without a compile error. By delay the steps run as initStones at
            // 1.5s, the noble display at 2.2s, initShowCards at 2.5s and startTurn at 3.5s.
            // initStoneCards runs at AnimationTime, wherever that falls.
            base.Invoke("initStoneCards", AnimationTime);
            base.Invoke("initStones", 1.5f);
            base.Invoke("initShowCards", 2.5f);
            // startTurn has the latest fixed delay, so the turn starts after the board setup calls
            // with fixed delays.
            base.Invoke("startTurn", 3.5f);
        }
    }
}
