/*
 * Runs the local player's turn on the gem-and-card table. A click on a face-up or reserved card, a
 * reservation from a deck, or a click on a gem pile moves that piece into the player's choose box,
 * which is child 1 of his seat, and records it in his Player actionBean. The submit button then
 * hands these picks to playerChoosed. Each pick is stored in card_click, index_click, stones_click
 * and stone_gold, so CancelChoose and the send-back methods can return every piece to the slot,
 * reserved place, deck or pile it came from. judgeCard and JudgeStone check the buying and taking
 * limits before a pick moves, clickStoneBox takes back gems one click at a time while a player
 * holds more than ten, and the fortress methods keep each card's list of owner user ids and redraw
 * its markers.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Stones
{
    /// <summary>
    /// 游戏主控制类
    /// </summary>
    public partial class StonesGame : AlvaraGameControl
    {
        #region 场景资源

        // Card faces by colour and level, the east table's level-2 faces and the badges.
        public Sprite bg_white1, bg_white2, bg_white3, bg_blue1, bg_blue2, bg_blue3, bg_green1, bg_green2, bg_green3;
        public Sprite bg_red1, bg_red2, bg_red3, bg_brown1, bg_brown2, bg_brown3;
        public Sprite bg_whiteEast2, bg_blueEast2, bg_greenEast2, bg_redEast2, bg_brownEast2;
        public Sprite bg_anyColor1, bg_anyColor2, bg_goldCard, bg_anyCardNum, bg_enableCard, bg_enableCard2;
        public Sprite bg_whiteCardNum, bg_blueCardNum, bg_greenCardNum, bg_redCardNum, bg_brownCardNum;
        public Sprite bg_whiteStoneNum, bg_blueStoneNum, bg_greenStoneNum, bg_redStoneNum, bg_brownStoneNum;
        public Sprite bg_noble1, bg_noble2, bg_noble3, bg_noble4, bg_noble5, bg_noble6, bg_noble7, bg_noble8, bg_noble9, bg_noble10;
        public Sprite bg_skill1, bg_skill2, bg_skill3, bg_skill4, bg_skill5;
        public Sprite bg_playerSkill1, bg_playerSkill2, bg_playerSkill3, bg_playerSkill4, bg_playerSkill5;
        public Sprite num1_stone, num2_stone, num3_stone, num4_stone, num5_stone, num6_stone, num7_stone;
        public Sprite ownSeat1, ownSeat2, ownSeat3, ownSeat4, seat1, seat2, seat3, seat4, robort;
        public Sprite whiteStone, blueStone, greenStone, redStone, brownStone, yellowStone;
        public Sprite cards1, cards2, cards3, eastCards1, eastCards2, eastCards3;
        public Sprite fort_yellow, fort_green, fort_blue, fort_red, icon_card1, icon_card2, icon_card3;
        public Sprite sprite_micOn, sprite_micOff, sprite_voiceOn, sprite_voiceOff;

        public GameObject Prefab_card, Prefab_cards, Prefab_city, Prefab_noble, Prefab_skillcard, Prefab_stone;
        public GameObject cardGroup, playersLayer, showCardsLayer, stonesLayer, BackArrowLayer, EastBackArrowLayer, Panel_checkSkillCardIntro;
        public GameObject view_SureExit, view_checkOrderNoble, view_chooseFortress, view_chooseNoble, view_choosePasteCard, view_gameOver;
        public GameObject btn_listen, btn_speak, btn_submit, btn_zlbh, btn_zsjl;
        public GameObject gameObject_whiteNum, gameObject_blueNum, gameObject_greenNum, gameObject_redNum, gameObject_brownNum, gameObject_goldNum;
        public GameObject label_stonesNum, watchPosition;
        public GameObject stoneBox_white, stoneBox_blue, stoneBox_green, stoneBox_red, stoneBox_brown, stoneBox_gold;
        public GameObject stoneBox_whiteEast, stoneBox_blueEast, stoneBox_greenEast, stoneBox_redEast, stoneBox_brownEast, stoneBox_goldEast;

        // [0] deal, [1] your turn, [4] click, [5] put back.
        public AlvaraAudioPlayer audioPlayer;

        /// <summary>
        /// Duration of every pick and send-back move tween in these methods.
        /// </summary>
        public float AnimationTime = 0.3f;
        public float AnimationTime_Init = 0.02f;
        public float AnimationTime_openChooseBox = 0.2f;

        #endregion

        #region 牌局数据

        /// <summary>
        /// The local player's seat; every click and submit handler returns while it is null.
        /// </summary>
        private GameObject me;
        /// <summary>
        /// showCards is indexed by table slot; sendBackCard puts a card back into the entry given
        /// by index_click.
        /// </summary>
        private GameObject[] players, showCards, showNobles, showCitys, showSkills;
        private List<GameObject> level1Cards = new List<GameObject>(), level2Cards = new List<GameObject>(), level3Cards = new List<GameObject>();
        private List<GameObject> level1Cards_east = new List<GameObject>(), level2Cards_east = new List<GameObject>(), level3Cards_east = new List<GameObject>();
        private List<GameObject> whiteStones = new List<GameObject>(), blueStones = new List<GameObject>(), greenStones = new List<GameObject>();
        private List<GameObject> redStones = new List<GameObject>(), brownStones = new List<GameObject>(), goldStones = new List<GameObject>();
        private List<GameObject> nobles_choose, citys_choose;
        private List<GameObject> cards_order = new List<GameObject>();
        private List<GameObject> myOrderNoble = new List<GameObject>();
        /// <summary>
        /// Slot indices of face-up cards that clickCard ignores; reserved cards are not affected.
        /// </summary>
        private List<int> unableCardIndex = new List<int>();

        private List<CardBean> cardBeans1, cardBeans2, cardBeans3, cardBeans1_east, cardBeans2_east, cardBeans3_east;
        private List<NobleCardBean> nobleBeans;
        private List<CityCardBean> cityBeans;
        private List<SkillCardBean> skillBeans;
        private StonesBean stoneBeans;

        private GameState state = GameState.Idle;
        private long timeStamp;
        /// <summary>
        /// timeNow counts down in Update and timeAll is the full turn length; their ratio fills
        /// img_turn.
        /// </summary>
        private float timeNow, timeAll;
        private Image img_turn;
        private DateTime dateStart;
        /// <summary>
        /// forbidClick stays set while the choose box opens, so a second click can't start a second
        /// pick. needShowEastCard switches slots, piles and gem indices to the east table.
        /// </summary>
        private bool isReady, animated, needShowEastCard, oneReach, isAwardRound, isFreePickCard, isOrderNoble, forbidClick;
        private bool nextRoundIsLastRound, canShowRankingAnimation;
        /// <summary>
        /// canClickCardLevel is the only card level clickCard accepts while isFreePickCard is set.
        /// </summary>
        private int index_turn, meSeat = -1, firstSeat = -1, stepCount, newCardIndex, rejectStoneIndex, canClickCardLevel;
        private int guidePageIndex, guidePageStep;

        #endregion

        void Start()
        {
            // Keeps the screen awake for the whole game.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // The scene starts with its panels, the submit button and the return arrows hidden.
            foreach (GameObject hidden in new[] { view_SureExit, view_checkOrderNoble, view_chooseFortress, view_chooseNoble, view_choosePasteCard, view_gameOver, btn_submit, btn_zlbh, btn_zsjl, Panel_checkSkillCardIntro })
            {
                hidden.SetActive(false);
            }
            // Each arrow layer's first six return arrows start hidden.
            for (int i = 0; i < 6; i++)
            {
                BackArrowLayer.transform.GetChild(i).gameObject.SetActive(false);
                EastBackArrowLayer.transform.GetChild(i).gameObject.SetActive(false);
            }
            initGame();
            if (GameRuleSetting.instance().mode == GameMode.Single)
            {
                StartSingleGame();
            }
            else
            {
                // The room's members take their seats; the deal and the turns come from the server.
                foreach (RoomMemberData member in NetManager.Instance().userData.roomMemberDataList)
                {
                    // Members whose seat number is beyond the players array get no seat; every
                    // member seated here is marked ready.
                    if (member.seatNum < players.Length)
                    {
                        RefreshplayerState(new PlayerBean { userid = member.userid, nickname = member.nickName, iconurl = member.iconUrl, seatnum = member.seatNum, isvip = member.isvip, isonline = !member.offLine, isready = true });
                    }
                }
            }
        }

        void Update()
        {
            // The timer stops at zero, and a zero timeAll gives an empty ring instead of a
            // division. Example: timeAll 30 and timeNow 15 give a fill of 0.5.
            if (timeNow > 0 && img_turn != null)
            {
                timeNow = Math.Max(0, timeNow - Time.deltaTime);
                img_turn.fillAmount = timeAll > 0 ? timeNow / timeAll : 0;
            }
            RefreshSpeakerStatus();
        }

        #region 点击卡片

        /// <summary>
        /// A click on a face-up or reserved card picks it to buy: the player must afford it with his cards, gems and gold.
        /// Any earlier pick goes back first. A paste card (special 1 or 3) asks for its colour before the submit button shows.
        /// </summary>
        private void clickCard(Card cardScript)
        {
            if (GameRuleSetting.instance().mode == GameMode.History || me == null)
            {
                return;
            }
            // The tutorial advances on any click here, even one that the checks below reject.
            if (GameRuleSetting.instance().mode == GameMode.Guide)
            {
                StartNextGuideStep();
            }
            if (state != GameState.PlayerTurn || cardScript.state == CardState.InDeck)
            {
                return;
            }
            if (cardScript.state == CardState.IsShowing && unableCardIndex.Contains(cardScript.index))
            {
                return;
            }
            // A free pick limits the card level and also skips the affordability check below.
            if (isFreePickCard && cardScript.bean.level != canClickCardLevel)
            {
                return;
            }
            // A face-up card with fortresses on it can be picked only by a user whose id is in its
            // list.
            if (cardScript.state == CardState.IsShowing && cardScript.bean.fortresses.Count > 0 && !cardScript.bean.fortresses.Contains(NetManager.Instance().userData.userid))
            {
                ShowToast("此卡不能操作");
                return;
            }
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            // Clicking the card already picked does nothing.
            if (actionBean.card_click == cardScript.gameObject)
            {
                return;
            }
            if (!isFreePickCard && !judgeCard(me, cardScript.bean))
            {
                ShowToast("宝石不足");
                return;
            }
            // Checked after the toasts, so a rejected card still gets its message while a tween is
            // running.
            if (forbidClick)
            {
                return;
            }
            audioPlayer.playSound(audioPlayer.sounds[4]);
            // Earlier picks, gems included, go back before the new card moves in.
            CancelChoose();
            forbidClick = true;
            TweenCallback choose = () =>
            {
                forbidClick = false;
                // Reserved cards move by object; face-up cards move by their slot index.
                Tweener tw = cardScript.state == CardState.IsOrder ? ChooseOrderCard(me, cardScript.gameObject) : playerChooseCard(me, cardScript.index);
                tw.onComplete = () =>
                {
                    // Special 1 or 3 opens the paste-colour view; the submit button waits until a
                    // colour is chosen.
                    if (cardScript.bean.special == 1 || cardScript.bean.special == 3)
                    {
                        view_choosePasteCard.SetActive(true);
                    }
                    else
                    {
                        ShowSubmitBtn();
                    }
                };
            };
            // OpenChooseBox may return no tween; the pick then runs at once.
            Tweener t = OpenChooseBox(me);
            if (t != null)
            {
                t.onComplete = choose;
            }
            else
            {
                choose();
            }
        }

        /// <summary>
        /// Moves one of the player's reserved cards into his choose box.
        /// </summary>
        private Tweener ChooseOrderCard(GameObject thePlayer, GameObject theCard)
        {
            UserActionBean theActionBean = thePlayer.GetComponent<Player>().actionBean;
            theActionBean.card_click = theCard;
            theActionBean.index_click = theCard.GetComponent<Card>().index;
            theActionBean.position_click = theCard.transform.position;
            // Child 1 of the seat is the choose box, and the card lands on its child 0.
            // Reparenting with worldPositionStays keeps the card where it is until the tween
            // starts.
            Transform containCards = thePlayer.transform.GetChild(1);
            theCard.transform.SetParent(containCards, true);
            theCard.transform.SetAsLastSibling();
            return theCard.transform.DOMove(containCards.GetChild(0).position, AnimationTime);
        }

        /// <summary>
        /// Reserves the top card of a deck (level 1-3): it goes to the choose box as index 100.
        /// </summary>
        private Sequence PlayerOrderInCards(GameObject thePlayer, int level)
        {
            return OrderDeckCard(thePlayer, level == 3 ? level3Cards : level == 2 ? level2Cards : level1Cards);
        }

        private Sequence PlayerOrderInEastCards(GameObject thePlayer, int level)
        {
            return OrderDeckCard(thePlayer, level == 3 ? level3Cards_east : level == 2 ? level2Cards_east : level1Cards_east);
        }

        private Sequence OrderDeckCard(GameObject thePlayer, List<GameObject> deck)
        {
            Sequence q = DOTween.Sequence();
            // An empty deck gives an empty sequence, so callers can still chain on it.
            if (deck.Count == 0)
            {
                return q;
            }
            // The top of a deck is its last element.
            GameObject card = deck[deck.Count - 1];
            deck.RemoveAt(deck.Count - 1);
            UserActionBean theActionBean = thePlayer.GetComponent<Player>().actionBean;
            theActionBean.card_click = card;
            // Index 100 marks a card taken from a deck rather than from a table slot.
            theActionBean.index_click = 100;
            theActionBean.isWanted = true;
            theActionBean.position_click = card.transform.position;
            Transform containCards = thePlayer.transform.GetChild(1);
            card.transform.SetParent(containCards, true);
            card.transform.SetAsLastSibling();
            q.Append(card.transform.DOMove(containCards.GetChild(0).position, AnimationTime));
            return q;
        }

        /// <summary>
        /// Puts the picked face-up card back on its slot.
        /// </summary>
        private Tweener sendBackCard()
        {
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            GameObject card = actionBean.card_click;
            if (card == null)
            {
                return null;
            }
            int index = actionBean.index_click;
            // Restores the card to the slot array before it moves back.
            showCards[index] = card;
            card.transform.SetParent(showCardsLayer.transform, true);
            card.transform.localScale = Vector3.one;
            // The slot comes from the east group or the normal group, depending on which table is
            // shown.
            Transform slot = (needShowEastCard ? cardGroup_east : cardGroup).transform.GetChild(index);
            return SendBackEnd(actionBean, card.transform.DOMove(slot.position, AnimationTime));
        }

        /// <summary>
        /// Puts the picked reserved card back on its reserved slot.
        /// </summary>
        private Tweener SendBackOrderCard()
        {
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            GameObject card = actionBean.card_click;
            if (card == null)
            {
                return null;
            }
            card.transform.SetParent(playersLayer.transform, true);
            Transform slot = (needShowEastCard ? cardGroup_east : cardGroup).transform.GetChild(card.GetComponent<Card>().index);
            return SendBackEnd(actionBean, card.transform.DOMove(slot.position, AnimationTime));
        }

        /// <summary>
        /// Puts the card reserved from a deck back on top of its deck.
        /// </summary>
        private Tweener SendBackOrderInCards()
        {
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            GameObject card = actionBean.card_click;
            if (card == null)
            {
                return null;
            }
            CardBean bean = card.GetComponent<Card>().bean;
            // A card counts as an east card if any of special, rcolor or fnum is positive. That
            // choice and its level pick the deck the card returns to.
            bool east = bean.special > 0 || bean.rcolor > 0 || bean.fnum > 0;
            List<GameObject> deck = bean.level == 3 ? (east ? level3Cards_east : level3Cards) : bean.level == 2 ? (east ? level2Cards_east : level2Cards) : (east ? level1Cards_east : level1Cards);
            // The card flies to the current top card's place, or back to where it was clicked when
            // the deck is empty. It is then added last, so it becomes the top again.
            Vector3 position = deck.Count > 0 ? deck[deck.Count - 1].transform.position : actionBean.position_click;
            deck.Add(card);
            card.transform.SetParent(showCardsLayer.transform, true);
            return SendBackEnd(actionBean, card.transform.DOMove(position, AnimationTime));
        }

        private Tweener SendBackEnd(UserActionBean actionBean, Tweener tween)
        {
            // Clears the card pick. The choose box closes only if no gems are still picked,
            // because gems share it.
            actionBean.card_click = null;
            actionBean.index_click = -1;
            actionBean.isWanted = false;
            btn_submit.SetActive(false);
            if (actionBean.stones_click.Count == 0)
            {
                CloseChooseBox(me);
            }
            return tween;
        }

        /// <summary>
        /// Undoes every pick of the local player: his gems, card and gold go back.
        /// </summary>
        private void CancelChoose()
        {
            if (me == null)
            {
                return;
            }
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            // Gems go back first. The loop ends only when stones_click is empty, so SendBackEnd
            // can then close the choose box.
            while (actionBean.stones_click.Count > 0)
            {
                sendBackStone(actionBean.stones_click[0]);
            }
            if (actionBean.card_click != null)
            {
                Card cs = actionBean.card_click.GetComponent<Card>();
                // The card's state picks its way back: a face-up card goes to its slot, a reserved
                // card to its reserved place, and any other card to the top of its deck.
                if (cs.state == CardState.IsShowing)
                {
                    sendBackCard();
                }
                else if (cs.state == CardState.IsOrder)
                {
                    SendBackOrderCard();
                }
                else
                {
                    SendBackOrderInCards();
                }
            }
            // Gold is returned last, after the card.
            if (actionBean.stone_gold != null)
            {
                sendBackStone(actionBean.stone_gold);
            }
            view_choosePasteCard.SetActive(false);
            btn_submit.SetActive(false);
        }

        #endregion

        #region 宝石

        /// <summary>
        /// Indices 15 to 19 are the five colours; any other index, 20 for gold included, gives the
        /// gold pile.
        /// </summary>
        private List<GameObject> StonesOf(int theIndex)
        {
            switch (theIndex)
            {
                case 15: return whiteStones;
                case 16: return blueStones;
                case 17: return greenStones;
                case 18: return redStones;
                case 19: return brownStones;
                default: return goldStones;
            }
        }

        /// <summary>
        /// Moves the top gem of the pile (15-20) into the player's choose box: gems to slots 1-3, gold beside the card.
        /// </summary>
        private Tweener playerChooseStone(GameObject thePlayer, int theIndex)
        {
            List<GameObject> pile = StonesOf(theIndex);
            Transform containStones = thePlayer.transform.GetChild(1);
            // An empty pile gives a zero-length scale tween, so callers always get a Tweener to
            // hang onComplete on.
            if (pile.Count == 0)
            {
                return containStones.DOScale(containStones.localScale.x, 0);
            }
            GameObject stone = pile[pile.Count - 1];
            pile.RemoveAt(pile.Count - 1);
            UserActionBean theActionBean = thePlayer.GetComponent<Player>().actionBean;
            Stone stoneScript = stone.GetComponent<Stone>();
            stoneScript.choosed = true;
            Transform target;
            // Gold is kept apart in stone_gold and goes to child 1. The n-th gem picked goes to
            // child n, so the first three gems fill children 1 to 3.
            if (theIndex == 20)
            {
                theActionBean.stone_gold = stone;
                target = containStones.GetChild(1);
            }
            else
            {
                theActionBean.stones_click.Add(stone);
                stoneScript.index_choose = theActionBean.stones_click.Count;
                target = containStones.GetChild(stoneScript.index_choose);
                // The gem's child 0 shows only for the local player.
                stone.transform.GetChild(0).gameObject.SetActive(thePlayer == me);
            }
            stone.transform.SetParent(containStones, true);
            stone.transform.SetAsLastSibling();
            // East piles are counted six higher: a white pick, 15, refreshes 21.
            showStonesNum(needShowEastCard ? theIndex + 6 : theIndex);
            if (thePlayer == me)
            {
                ShowSelfStonesNum(true);
            }
            return stone.transform.DOMove(target.position, AnimationTime);
        }

        /// <summary>
        /// May the player take a gem of this colour (15-19) beside those he has taken: up to three of different colours,
        /// or two of one colour from a pile that held four or more; one gem when a skill grants an extra gem.
        /// </summary>
        private bool JudgeStone(GameObject thePlayer, int theIndex)
        {
            // Only the five colours can be taken, and only from a pile that is not empty.
            if (theIndex < 15 || theIndex > 19 || StonesOf(theIndex).Count == 0)
            {
                return false;
            }
            List<GameObject> taken = thePlayer.GetComponent<Player>().actionBean.stones_click;
            // In the extra-gem state the local player may take exactly one gem, of any colour.
            if (state == GameState.ChooseExtStone && thePlayer == me)
            {
                return taken.Count == 0;
            }
            int same = 0;
            foreach (GameObject stone in taken)
            {
                if (stone.GetComponent<Stone>().index == theIndex)
                {
                    same++;
                }
            }
            switch (taken.Count)
            {
                case 0:
                    return true;
                case 1:
                    // A second gem of the same colour needs three still in the pile after the
                    // first was taken. Example: red held 4, one was taken, 3 remain, so a second
                    // red is allowed.
                    return same == 0 || StonesOf(theIndex).Count >= 3;
                case 2:
                    // A third gem needs two different colours already taken and a new colour.
                    return same == 0 && taken[0].GetComponent<Stone>().index != taken[1].GetComponent<Stone>().index;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Can the local player still take any gem.
        /// </summary>
        private bool JudgeHaveStones()
        {
            for (int i = 15; i < 20; i++)
            {
                if (JudgeStone(me, i))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Can the player buy the card: each colour's cost less his cards of that colour is paid with gems, and what
        /// is short with gold (on the east table also with gold cards, two each; DiscountPlus halves each colour's shortfall).
        /// </summary>
        private bool judgeCard(GameObject thePlayer, CardBean bean)
        {
            // A null card is never affordable.
            if (bean == null)
            {
                return false;
            }
            PlayerBean player = thePlayer.GetComponent<Player>().bean;
            int[] cost = { bean.white, bean.blue, bean.green, bean.red, bean.brown };
            int[] cards = { player.whiteCards.Count, player.blueCards.Count, player.greenCards.Count, player.redCards.Count, player.brownCards.Count };
            int[] stones = { player.stones.white, player.stones.blue, player.stones.green, player.stones.red, player.stones.brown };
            int shortfall = 0;
            for (int i = 0; i < cost.Length; i++)
            {
                // Example: a red cost of 5 with 1 red card and 2 red gems leaves 2 short. With
                // DiscountPlus that becomes 1, and halving rounds down, so 3 short also becomes 1.
                int lack = cost[i] - cards[i] - stones[i];
                if (lack > 0)
                {
                    shortfall += player.playerSkillList.Contains((int)PlayerSkill.DiscountPlus) ? lack / 2 : lack;
                }
            }
            int gold = player.stones.gold;
            if (needShowEastCard)
            {
                // On the east table each gold card counts as two gold.
                gold += player.goldCards.Count * 2;
            }
            return shortfall <= gold;
        }

        /// <summary>
        /// Returning gems above ten: a click on a pile gives one gem of that colour back. At ten, online sends the
        /// returned gems (action 6); a single game carries on with the turn.
        /// </summary>
        private void clickStoneBox(StoneBox stoneBox)
        {
            if (state != GameState.PullStones || me == null)
            {
                return;
            }
            Player meScript = me.GetComponent<Player>();
            StonesBean stones = meScript.bean.stones;
            int[] held = { stones.white, stones.blue, stones.green, stones.red, stones.brown, stones.gold };
            // held is indexed by pile index minus 15, so gold, 20, reads held[5]. Clicks count
            // only while the player holds more than ten gems and has one of that colour.
            if (stoneBox.index < 15 || stoneBox.index > 20 || held[stoneBox.index - 15] <= 0 || stones.allStoneNum() <= 10)
            {
                return;
            }
            audioPlayer.playSound(audioPlayer.sounds[5]);
            // PayStone's returned gem is collected in stones_pull until the count is down to ten.
            meScript.actionBean.stones_pull.Add(PayStone(me, stoneBox.index));
            if (needShowEastCard)
            {
                showBackStoneArrowEast();
            }
            else
            {
                showBackStoneArrow();
            }
            // Above ten the player keeps returning; the state stays PullStones.
            if (stones.allStoneNum() > 10)
            {
                return;
            }
            // Wait blocks further returns while the result goes out or the turn moves on.
            state = GameState.Wait;
            if (GameRuleSetting.instance().mode == GameMode.Online)
            {
                // The returned gems are counted by colour into one packet. Example: two reds and a
                // gold send red 2 and gold 1.
                ChooseResult result = new ChooseResult { action = (int)StoneChooseAction.PullStone, userid = meScript.bean.userid };
                foreach (GameObject stone in meScript.actionBean.stones_pull)
                {
                    switch (stone.GetComponent<Stone>().index)
                    {
                        case 15: result.white++; break;
                        case 16: result.blue++; break;
                        case 17: result.green++; break;
                        case 18: result.red++; break;
                        case 19: result.brown++; break;
                        case 20: result.gold++; break;
                    }
                }
                // Cleared once counted, so the next pull starts empty.
                meScript.actionBean.stones_pull.Clear();
                var request = new Dictionary<string, object>();
                request.Add("code", (int)GamePackageCode.Stone);
                request.Add("fromserver", false);
                request.Add("body", JsonMapper.ToJson(result));
                NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(request));
                meScript.actionBean.hasPost = true;
            }
            else
            {
                // A single game checks for a result, using the CityExpand rules when that version
                // is set, before it moves on.
                Sequence seq_check = GameRuleSetting.instance().stoneVersion == StoneGameVersion.CityExpand ? judgeCityExpandGameResult(me) : judgeGameResult(me);
                TweenCallback next = () =>
                {
                    // The turn passes only if the check did not end the game or open the noble
                    // choice.
                    if (state != GameState.End && state != GameState.ChooseNoble)
                    {
                        nextTurn();
                    }
                };
                if (seq_check != null)
                {
                    // Adds to the sequence's completion handler instead of replacing it.
                    seq_check.onComplete += next;
                }
                else
                {
                    next();
                }
            }
        }

        #endregion

        #region 提交

        private void ShowSubmitBtn()
        {
            btn_submit.SetActive(true);
        }

        /// <summary>
        /// The submit button: the local player's picks are played.
        /// </summary>
        public void Btn_Submit_Click()
        {
            // Submit also works in the extra-gem state.
            if (me == null || (state != GameState.PlayerTurn && state != GameState.ChooseExtStone))
            {
                return;
            }
            UserActionBean actionBean = me.GetComponent<Player>().actionBean;
            // With no card and no gem picked there is nothing to play.
            if (actionBean.card_click == null && actionBean.stones_click.Count == 0)
            {
                return;
            }
            btn_submit.SetActive(false);
            view_choosePasteCard.SetActive(false);
            audioPlayer.playSound(audioPlayer.sounds[4]);
            playerChoosed(me);
        }

        /// <summary>
        /// Sends the gem the local player took when a skill granted him one.
        /// </summary>
        private void PostPlayerExtChooseStone(GameObject thePlayer)
        {
            Player playerScript = thePlayer.GetComponent<Player>();
            ChooseResult result = new ChooseResult { action = (int)StoneChooseAction.PickStone, userid = playerScript.bean.userid };
            // Only the five colours are counted; gold is not part of this packet.
            foreach (GameObject stone in playerScript.actionBean.stones_click)
            {
                switch (stone.GetComponent<Stone>().index)
                {
                    case 15: result.white++; break;
                    case 16: result.blue++; break;
                    case 17: result.green++; break;
                    case 18: result.red++; break;
                    case 19: result.brown++; break;
                }
            }
            // The player waits until the room answers.
            state = GameState.Wait;
            var request = new Dictionary<string, object>();
            request.Add("code", (int)GamePackageCode.Stone);
            request.Add("fromserver", false);
            request.Add("body", JsonMapper.ToJson(result));
            NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(request));
            playerScript.actionBean.hasPost = true;
        }

        #endregion

        #region 要塞

        /// <summary>
        /// Shows the player's fortresses in hand on his seat (child 7).
        /// </summary>
        private void ShowPlayerFortressNum(GameObject thePlayer)
        {
            // The fortress count sits on the seat's child 7.
            Text fortressNum = thePlayer.transform.GetChild(7).GetComponent<Text>();
            fortressNum.text = thePlayer.GetComponent<Player>().bean.fortressNum.ToString();
        }

        /// <summary>
        /// Takes a fortress off the card in the slot: the player's own if he has one there, else the first.
        /// </summary>
        private void PlayerRemoveFortress(GameObject thePlayer, int cardIndex)
        {
            if (showCards[cardIndex] == null)
            {
                return;
            }
            List<int> fortresses = showCards[cardIndex].GetComponent<Card>().bean.fortresses;
            int userid = thePlayer.GetComponent<Player>().bean.userid;
            // The player's own fortress comes off first, otherwise the first in the list. Example:
            // list [7, 9], player 9 leaves [7], while player 5 removes 7 and leaves [9]. An empty
            // list stays empty but is still redrawn.
            if (fortresses.Contains(userid))
            {
                fortresses.Remove(userid);
            }
            else if (fortresses.Count > 0)
            {
                fortresses.RemoveAt(0);
            }
            ShowCardFortresses(showCards[cardIndex]);
        }

        /// <summary>
        /// Puts one of the player's fortresses on the card in the slot.
        /// </summary>
        private void playerPutFortress(GameObject thePlayer, int cardIndex)
        {
            if (showCards[cardIndex] == null)
            {
                return;
            }
            showCards[cardIndex].GetComponent<Card>().bean.fortresses.Add(thePlayer.GetComponent<Player>().bean.userid);
            ShowCardFortresses(showCards[cardIndex]);
        }

        /// <summary>
        /// A card's fortress markers (child 6), in the colour of each owner's seat.
        /// </summary>
        private void ShowCardFortresses(GameObject card)
        {
            List<int> fortresses = card.GetComponent<Card>().bean.fortresses;
            Sprite[] forts = { fort_yellow, fort_green, fort_blue, fort_red };
            // At most three markers show; entries after the third are not drawn. Each marker takes
            // its sprite from the owner's seat number, 0 to 3; a higher seat leaves the marker's
            // current sprite.
            for (int i = 0; i < 3; i++)
            {
                Transform marker = card.transform.GetChild(6).GetChild(i);
                marker.gameObject.SetActive(i < fortresses.Count);
                if (i < fortresses.Count)
                {
                    foreach (GameObject player in players)
                    {
                        PlayerBean bean = player.GetComponent<Player>().bean;
                        if (bean.userid == fortresses[i] && bean.seatnum < forts.Length)
                        {
                            marker.GetComponent<Image>().sprite = forts[bean.seatnum];
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The tutorial moves on one step.
        /// </summary>
        private void StartNextGuideStep()
        {
            // Only the step counter moves here.
            guidePageStep++;
        }
    }
}
