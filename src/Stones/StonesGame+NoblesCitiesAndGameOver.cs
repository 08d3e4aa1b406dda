/*
 * Handles what happens when a player is awarded a noble or a city card, how the local player's
 * reserved nobles are shown, and how a finished game is displayed, restarted or left.
 * ReceiveNoble, ReceiveOrderNoble and ReceiveCity update the player's bean right away, then build
 * a DOTween sequence whose onComplete refreshes the view and, for ReceiveNoble and ReceiveCity,
 * decides whether to end the game or move to the next turn. GameOver can run directly or through
 * InvokeGameOver on a 0.4 s delay. It fills the result panel differently for Single,
 * Online/History and Guide modes. The methods share the partial class's fields, chiefly state,
 * oneReach, index_turn, myOrderNoble and the choose lists, so they rely on those being set up
 * before they run.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.SceneManagement;
using System;

namespace Stones
{
    public partial class StonesGame : AlvaraGameControl
    {
        #region receive贵族
        /// <summary>
        /// Records the reservation in the data first: the noble bean is added to the player's
        /// orderNoble list and stamped with the player's userid before any animation. The returned
        /// sequence moves the card to this component's position, enlarges it to 2x in 0.5 s, holds
        /// 0.5 s, flies to the player and shrinks to zero, so it lasts 3 * AnimationTime + 1 s
        /// (e.g. 0.5 s per step gives 2.5 s). The slot and panel updates in onComplete apply only
        /// when the reserving player is the local user.
        /// </summary>
        private Sequence ReceiveOrderNoble(GameObject thePlayer, GameObject theNoble)
        {
            theNoble.transform.SetAsLastSibling();
            //贵族动画
            Noble nobleScript = theNoble.GetComponent<Noble>();
            Player playerScript = thePlayer.GetComponent<Player>();
            playerScript.bean.orderNoble.Add(nobleScript.bean);
            //将玩家id传入预定的贵族牌中，在点击预定的贵族时需要
            nobleScript.bean.userid = playerScript.bean.userid;
            // worldPositionStays is true, so the card keeps its on-screen position under
            // playersLayer and the first move starts from where it was.
            theNoble.transform.SetParent(playersLayer.transform, true);
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(theNoble.transform.DOMove(this.transform.position, AnimationTime));
            mySequence.Append(theNoble.transform.DOScale(2.0f, 0.5f));
            mySequence.AppendInterval(0.5f);
            mySequence.Append(theNoble.transform.DOMove(thePlayer.transform.position, AnimationTime));
            mySequence.Append(theNoble.transform.DOScale(0, AnimationTime));
            mySequence.onComplete = () =>
            {
                //玩家预定的贵族牌
                if (playerScript.bean.userid == NetManager.Instance().userData.userid)
                {
                    // Child 41 of cardGroup_east is the reservation slot, and its child 0 shows
                    // the count sprite. Both are switched on for every reservation, because
                    // ReceiveNoble hides them when the count falls to zero.
                    cardGroup_east.transform.GetChild(41).gameObject.SetActive(true);
                    GameObject orderBack3 = cardGroup_east.transform.GetChild(41).GetChild(0).gameObject;
                    orderBack3.SetActive(true);
                    myOrderNoble.Add(theNoble);
                    //更改玩家预定贵族的数量
                    switch (myOrderNoble.Count)
                    {
                        case 1:
                            orderBack3.GetComponent<Image>().sprite = num1_stone;
                            break;
                        case 2:
                            orderBack3.GetComponent<Image>().sprite = num2_stone;
                            break;
                        case 3:
                            orderBack3.GetComponent<Image>().sprite = num3_stone;
                            break;
                        case 4:
                            orderBack3.GetComponent<Image>().sprite = num4_stone;
                            break;
                        case 5:
                            orderBack3.GetComponent<Image>().sprite = num5_stone;
                            break;
                        default:
                            break;
                    }

                    // Re-lays every reserved noble into the check panel. The noble at list
                    // position i goes to child i + 1 of view_checkOrderNoble (the third one, i =
                    // 2, goes to child 3), and Noble.index is rewritten to match its list
                    // position. The world position is set before SetParent, so the card stays
                    // exactly on its slot once reparented.
                    for (int index = 0; index < myOrderNoble.Count; index++)
                    {
                        GameObject oNoble = myOrderNoble[index];
                        oNoble.GetComponent<Noble>().index = index;
                        oNoble.transform.position = view_checkOrderNoble.transform.GetChild(index + 1).position;
                        oNoble.transform.SetParent(view_checkOrderNoble.transform.GetChild(index + 1));
                        oNoble.transform.localScale = new Vector3(1.2f, 1.2f, 1);
                    }
                }
                // Runs for every player, local or not, after the card has reached them.
                RefreshPlayerView(thePlayer);

            };
            return mySequence;

        }

        /// <summary>
        /// Shows the panel that holds the local player's reserved nobles, laid out by
        /// ReceiveOrderNoble and FinishChooseNoble.
        /// </summary>
        public void clickCheckOrderButton()
        {

            view_checkOrderNoble.SetActive(true);

        }
        /// <summary>
        /// Hides the reserved-noble panel again, leaving its contents untouched.
        /// </summary>
        public void btn_hideCheckOrderView_click()
        {

            view_checkOrderNoble.SetActive(false);

        }
        #endregion

        #region   选择城市

        /// <summary>
        /// Ignored during History replays, and acts only while state is ChooseNoble, since city
        /// choice reuses the noble-choice state and view. The picked city is removed from
        /// citys_choose before FinishChooseCity runs. Without that, FinishChooseCity would also
        /// move the picked city back onto the board.
        /// </summary>
        void ClickCity(CityCard cityScript)
        {
            if (GameRuleSetting.instance().mode == GameMode.History) return;

            if (state == GameState.ChooseNoble)
            {
                citys_choose.Remove(cityScript.gameObject);
                // The local player (me) takes the city, and needNext is true, so in Single mode
                // the turn advances when the animation ends.
                ReceiveCity(me, cityScript.gameObject, true);
                FinishChooseCity();

                // Builds a message with code 9 and action 5, carrying the city's index as cardid.
                // It is serialised in every mode, but sent to the room only in Online mode.
                Dictionary<string, object> toSend = new Dictionary<string, object>();
                toSend.Add("code", 9);
                toSend.Add("fromserver", false);
                ChooseResult result = new ChooseResult();
                result.action = 5;//前端传来的
                result.userid = NetManager.Instance().userData.userid;
                result.cardid = cityScript.index;
                toSend.Add("body", JsonMapper.ToJson(result));
                if (GameRuleSetting.instance().mode == GameMode.Online)
                    NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(toSend));
            }
        }

        /// <summary>
        /// Closes the choose view, sets state to Wait and returns every city still in citys_choose
        /// to its board slot. Each city goes to cardGroup child 21 + its index (index 2 goes to
        /// child 23), becomes unclickable and is reset to scale 1. citys_choose is null afterwards,
        /// so it must be filled again before the next call.
        /// </summary>
        void FinishChooseCity()
        {
            view_chooseNoble.SetActive(false);
            state = GameState.Wait;
            for (int index = 0; index < citys_choose.Count; index++)
            {
                GameObject nobleObj = citys_choose[index];
                CityCard nobleScript = nobleObj.GetComponent<CityCard>();
                nobleScript.clickable = false;
                // Only the slot's localPosition is copied, while the card is parented to
                // stonesLayer. The card therefore lands on the slot only if stonesLayer and
                // cardGroup share the same local frame.
                Transform p = cardGroup.transform.GetChild(21 + nobleScript.index);
                nobleObj.transform.localScale = new Vector3(1, 1, 1);
                nobleObj.transform.SetParent(stonesLayer.transform, true);
                nobleObj.transform.localPosition = p.localPosition;
            }
            citys_choose = null;
        }
        #endregion

        #region receive 贵族
        /// <summary>
        /// Mirrors FinishChooseCity for nobles. State goes to Wait, and every noble in
        /// nobles_choose becomes unclickable and is put back where it belongs. nobles_choose is set
        /// to null at the end, so it must be refilled before this runs again.
        /// </summary>
        void FinishChooseNoble()
        {
            view_chooseNoble.SetActive(false);
            state = GameState.Wait;
            for (int index = 0; index < nobles_choose.Count; index++)
            {
                GameObject nobleObj = nobles_choose[index];
                Noble nobleScript = nobleObj.GetComponent<Noble>();
                nobleScript.clickable = false;
                Transform p = null;
                // With the east layout, a noble whose bean.userid is the local user's counts as
                // one of the local player's reservations. In that case the whole myOrderNoble list
                // is re-laid into the check panel, and p stays null. Other nobles go to
                // cardGroup_east child 27 + index.
                if (needShowEastCard)
                {

                    if (nobleScript.bean.userid == NetManager.Instance().userData.userid)
                    {

                        //只能预定小于五个
                        //如果点击的是自己的预定栏
                        for (int i = 0; i < myOrderNoble.Count; i++)
                        {
                            GameObject oNoble = myOrderNoble[i];
                            oNoble.transform.position = view_checkOrderNoble.transform.GetChild(i + 1).position;
                            oNoble.transform.SetParent(view_checkOrderNoble.transform.GetChild(i + 1));
                            oNoble.transform.localScale = new Vector3(1.2f, 1.2f, 1);

                        }
                    }
                    else
                    {
                        //如果点击的是从牌组中拿出的，要把贵族牌放到玩家拿得地方
                        p = cardGroup_east.transform.GetChild(27 + nobleScript.index);
                        nobleObj.transform.localScale = new Vector3(1, 1, 1);
                        nobleObj.transform.SetParent(stonesLayer.transform, true);
                        nobleObj.transform.localPosition = p.localPosition;
                    }

                }
                else
                {
                    // Without the east layout, nobles use the same cardGroup slots as cities:
                    // child 21 + index.
                    p = cardGroup.transform.GetChild(21 + nobleScript.index);
                    nobleObj.transform.localScale = new Vector3(1, 1, 1);
                    nobleObj.transform.SetParent(stonesLayer.transform, true);
                    nobleObj.transform.localPosition = p.localPosition;
                }
            }
            nobles_choose = null;
        }

        
        #endregion


        #region Stone
        /// <summary>
        /// Adds the noble bean to the player's nobles and its score to the player's score at once,
        /// so code reading the bean sees the new total before the animation ends. The sequence has
        /// the same shape and length as ReceiveOrderNoble's. onComplete removes any reservation,
        /// destroys the card and re-checks skill 4. It then decides whether the game continues.
        /// When needNext is false, the caller keeps control of when nextTurn happens.
        /// </summary>
        Sequence ReceiveNoble(GameObject thePlayer, GameObject theNoble, bool needNext)
        {
            theNoble.transform.SetAsLastSibling();//向X的兄弟组件插入子组件
            Noble nobleScript = theNoble.GetComponent<Noble>();
            Player playerScript = thePlayer.GetComponent<Player>();
            playerScript.bean.nobles.Add(nobleScript.bean);
            playerScript.bean.score += nobleScript.bean.score;
            theNoble.transform.SetParent(playersLayer.transform, true);//设置父物体,被移动的位置必须是UI坐标系
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(theNoble.transform.DOMove(this.transform.position, AnimationTime));
            mySequence.Append(theNoble.transform.DOScale(2.0f, 0.5f));
            mySequence.AppendInterval(0.5f);
            mySequence.Append(theNoble.transform.DOMove(thePlayer.transform.position, AnimationTime));
            mySequence.Append(theNoble.transform.DOScale(0, AnimationTime));

            mySequence.onComplete = () =>
            {
                //已经得到的贵族牌

                //如果得到的贵族牌是自己预订的，将其从自己的预订牌牌组移除
                playerScript.bean.orderNoble.Remove(nobleScript.bean);
                if (playerScript.bean.userid == NetManager.Instance().userData.userid)
                {
                    //order_noblecard数组中的index和我的索引一致
                    myOrderNoble.Remove(theNoble);
                    // Same count sprite as in ReceiveOrderNoble, now showing how many reservations
                    // remain. A count of zero matches no case, and the slot is hidden just below
                    // instead.
                    GameObject orderBack3 = cardGroup_east.transform.GetChild(41).GetChild(0).gameObject;
                    //更改剩余的玩家预定贵族的数量
                    switch (myOrderNoble.Count)
                    {
                        case 1:
                            orderBack3.GetComponent<Image>().sprite = num1_stone;
                            break;
                        case 2:
                            orderBack3.GetComponent<Image>().sprite = num2_stone;
                            break;
                        case 3:
                            orderBack3.GetComponent<Image>().sprite = num3_stone;
                            break;
                        case 4:
                            orderBack3.GetComponent<Image>().sprite = num4_stone;
                            break;
                        case 5:
                            orderBack3.GetComponent<Image>().sprite = num5_stone;
                            break;
                        default:
                            break;
                    }
                    //更改预定位
                    if (myOrderNoble.Count == 0)
                    {
                        cardGroup_east.transform.GetChild(41).gameObject.SetActive(false);
                        orderBack3.SetActive(false);
                    }


                }
                // Only the card object is destroyed; its bean stays in playerScript.bean.nobles
                // for scoring and display.
                Destroy(theNoble);

                // Checks the shown skill cards after every noble award. Only a card whose bean.id
                // is 4 can be lit here. It lights when the player's development-card count in each
                // of the five colours meets that card's requirement, for example 3 white, 3 blue
                // and zero of the rest against a requirement of 3 white and 3 blue. Lighting calls
                // lightenplayerSkillMark and appends 4 to playerSkillList.
                if (showSkills != null)
                {
                    foreach (GameObject skill in showSkills)
                    {
                        if (skill != null)
                        {
                            SkillCard skillCardScript = skill.GetComponent<SkillCard>();
                            int whiteCount = playerScript.bean.whiteCards.Count;
                            int blueCount = playerScript.bean.blueCards.Count;
                            int greenCount = playerScript.bean.greenCards.Count;
                            int redCount = playerScript.bean.redCards.Count;
                            int brownCount = playerScript.bean.brownCards.Count;
                            //这里需要判断牌的数量是否足够
                            bool whiteEnough = (whiteCount >= skillCardScript.bean.white);
                            bool blueEnough = (blueCount >= skillCardScript.bean.blue);
                            bool greenEnough = (greenCount >= skillCardScript.bean.green);
                            bool redEnough = (redCount >= skillCardScript.bean.red);
                            bool brownEnough = (brownCount >= skillCardScript.bean.brown);
                            //判断牌的数量以及技能的点亮情况
                            if (skill.GetComponent<SkillCard>().bean.id == 4 && whiteEnough && blueEnough && greenEnough && redEnough && brownEnough)
                            {
                                List<int> skillList = new List<int>();
                                skillList.Add(4);
                                //点亮技能
                                lightenplayerSkillMark(thePlayer, skillList);
                                //点亮技能
                                playerScript.bean.playerSkillList.Add(4);
                            }
                        }

                    }
                }

                RefreshPlayerView(thePlayer);
                int thePoint = playerScript.bean.score;
                // 15 points is the threshold. oneReach is never reset here, so once any player
                // reaches it, every later award takes the end-of-game path until ResetGame clears
                // it.
                if (thePoint >= 15)
                {
                    oneReach = true;
                }
                if (oneReach)
                {
                    // Dims the players up to and including the one who just scored, marking who
                    // has played in the final round.
                    coverPlayer(true, thePlayer);
                    if (GameRuleSetting.instance().mode == GameMode.Single)
                    {
                        // In Single mode the game ends only after the last seat of the round
                        // (index_turn == num - 1) has played. With 4 players, a player at
                        // index_turn 1 reaching 15 lets seats 2 and 3 still play, and the game
                        // ends after seat 3 (index 3) finishes.
                        if (index_turn == GameRuleSetting.instance().gameRule.num - 1)
                        {
                            state = GameState.End;
                            //显示结果
                            Invoke("InvokeGameOver", 0.4f);
                        }
                        else
                        {
                            state = GameState.Wait;
                            if (needNext) nextTurn();
                        }
                    }
                    else if (GameRuleSetting.instance().mode == GameMode.Guide)
                    {
                        // The Guide mode ends as soon as the threshold is reached, without
                        // finishing the round.
                        state = GameState.End;
                        //显示结果
                        Invoke("InvokeGameOver", 0.4f);
                    }
                }

                else
                {
                    // Below the threshold, only Single mode advances the turn here; other modes
                    // leave state unchanged.
                    if (GameRuleSetting.instance().mode == GameMode.Single)//单机模式
                    {
                        state = GameState.Wait;
                        if (needNext) nextTurn();
                    }
                }
            };
            return mySequence;
        }

        /// <summary>
        /// Replaces the player's citys list with a new one holding only this city, so a player
        /// never holds more than one. The sequence has the same shape as the noble animation. In
        /// onComplete, when the turn is not the last seat's, oneReach is set in every mode and the
        /// turn advances when needNext is true. On the last seat, the game ends only in Single mode
        /// with the CityExpand version; otherwise nothing further happens there.
        /// </summary>
        Sequence ReceiveCity(GameObject thePlayer, GameObject theCity, bool needNext)
        {
            theCity.transform.SetAsLastSibling();//向X的兄弟组件插入子组件
            //城市
            CityCard cityScript = theCity.GetComponent<CityCard>();
            Player playerScript = thePlayer.GetComponent<Player>();
            playerScript.bean.citys = new List<CityCardBean>();
            playerScript.bean.citys.Add(cityScript.bean);
            theCity.transform.SetParent(playersLayer.transform, true);//设置父物体
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(theCity.transform.DOMove(this.transform.position, AnimationTime));
            mySequence.Append(theCity.transform.DOScale(2.0f, 0.5f));
            mySequence.AppendInterval(0.5f);
            mySequence.Append(theCity.transform.DOMove(thePlayer.transform.position, AnimationTime));
            mySequence.Append(theCity.transform.DOScale(0, AnimationTime));
            mySequence.onComplete = () =>
            {
                //已经得到的城市
                RefreshPlayerView(thePlayer);
                // RefreshPlayerView has already run by this point, so it still sees isGetCityCard
                // as it was before this award.
                playerScript.bean.isGetCityCard = true;
                Destroy(theCity);
                //单机相互感应
                coverPlayer(true, thePlayer);
                if (index_turn == GameRuleSetting.instance().gameRule.num - 1)
                {
                    if (GameRuleSetting.instance().mode == GameMode.Single &&
            GameRuleSetting.instance().stoneVersion == StoneGameVersion.CityExpand)
                    {
                        state = GameState.End;
                        //显示结果
                        Invoke("InvokeGameOver", 0.4f);
                    }
                }
                else
                {
                    //拿到城市牌后直接结束
                    oneReach = true;
                    state = GameState.Wait;
                    if (needNext) nextTurn();
                }
            };
            return mySequence;
        }

        /// <summary>
        /// Invoke can only call a method without parameters, so this passes null to GameOver.
        /// GameOver reads result only in its Online/History branch, so this path fits Single and
        /// Guide.
        /// </summary>
        void InvokeGameOver()
        {
            GameOver(null);
        }
        #endregion

        #region cover

        /// <summary>
        /// Switches each player's child 3 overlay on to dim players who have finished the current
        /// round, or, with isCover false, switches every overlay off (thePlayer is then ignored).
        /// In Single mode it walks players in array order and stops after thePlayer. With [A, B, C,
        /// D] and thePlayer C, it dims A, B and C; if thePlayer is not in the array, all are
        /// dimmed.
        /// </summary>
        void coverPlayer(bool isCover, GameObject thePlayer)
        {
            if (isCover)
            {

                if (GameRuleSetting.instance().mode == GameMode.Single)
                {
                    foreach (GameObject player in players)
                    {
                        player.transform.GetChild(3).gameObject.SetActive(true);
                        //可以覆盖，如果到该玩家完它就会停止覆盖
                        if (player == thePlayer)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    //如果该玩家的座位号大于玩家1的座位号，没拿到5分时，覆盖它和玩家1之间的玩家
                    //遮挡开始
                    if (thePlayer.GetComponent<Player>().bean.seatnum > firstSeat)
                    {
                        //从玩家1开始遍历，遍历的玩家的座位号大于玩家1的座位号且小于等于没拿到5分玩家的座位号那么久遮挡
                        foreach (GameObject otherPlayer in players)
                        {
                            if (otherPlayer.GetComponent<Player>().bean.seatnum >= firstSeat &&
                                otherPlayer.GetComponent<Player>().bean.seatnum <= thePlayer.GetComponent<Player>().bean.seatnum)
                            {
                                otherPlayer.transform.GetChild(3).gameObject.SetActive(true);
                            }

                        }

                    }

                    else
                    {
                        //如果该玩家的座位号等于玩家1的座位号
                        if (thePlayer.GetComponent<Player>().bean.seatnum == firstSeat)
                        {
                            thePlayer.transform.GetChild(3).gameObject.SetActive(true);
                            return;
                        }
                        //小于玩家1的座位号小于等于没拿到5分玩家的座位号那么久遮挡(依次遍历顺时针的玩家
                        else
                        {
                            //否则顺时针顺序进行遮挡
                            foreach (GameObject otherPlayer in players)
                            {
                                if (otherPlayer.GetComponent<Player>().bean.seatnum >= firstSeat ||
                             otherPlayer.GetComponent<Player>().bean.seatnum <= thePlayer.GetComponent<Player>().bean.seatnum)
                                {
                                    otherPlayer.transform.GetChild(3).gameObject.SetActive(true);
                                }

                            }
                        }


                    }
                }
            }

            else
            {
                // With isCover false, every overlay is cleared regardless of thePlayer. GameOver
                // relies on this when it passes null.
                foreach (GameObject player in players)
                {
                    player.transform.GetChild(3).gameObject.SetActive(false);
                }
            }
        }
        #endregion
        #region skillcard
        /// <summary>
        /// Ignored in History replays. Skill ids 1 to 5 each show panel child id - 1 (id 3 shows
        /// child 2). Other panels are hidden first, and a hide is scheduled 5 s later; any other id
        /// does nothing.
        /// </summary>
        void longTapSkillCard(SkillCard theCard)
        {
            if (GameRuleSetting.instance().mode == GameMode.History) return;

            switch (theCard.bean.id)
            {
                //切换提示玩家
                case 1:
                    hideSkillCardIntro();
                    Panel_checkSkillCardIntro.SetActive(true);
                    Panel_checkSkillCardIntro.transform.GetChild(0).gameObject.SetActive(true);
                    Invoke("hideSkillCardIntro", 5f);
                    break;
                case 2:
                    hideSkillCardIntro();
                    Panel_checkSkillCardIntro.SetActive(true);
                    Panel_checkSkillCardIntro.transform.GetChild(1).gameObject.SetActive(true);
                    Invoke("hideSkillCardIntro", 5f);
                    break;
                case 3:
                    hideSkillCardIntro();
                    Panel_checkSkillCardIntro.SetActive(true);
                    Panel_checkSkillCardIntro.transform.GetChild(2).gameObject.SetActive(true);
                    Invoke("hideSkillCardIntro", 5f);
                    break;
                case 4:
                    hideSkillCardIntro();
                    Panel_checkSkillCardIntro.SetActive(true);
                    Panel_checkSkillCardIntro.transform.GetChild(3).gameObject.SetActive(true);
                    Invoke("hideSkillCardIntro", 5f);
                    break;
                case 5:
                    hideSkillCardIntro();
                    Panel_checkSkillCardIntro.SetActive(true);
                    Panel_checkSkillCardIntro.transform.GetChild(4).gameObject.SetActive(true);
                    Invoke("hideSkillCardIntro", 5f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Also switches off every child, so the next long tap shows only the one intro it selects.
        /// </summary>
        void hideSkillCardIntro()
        {
            Panel_checkSkillCardIntro.SetActive(false);
            for (int i = 0; i < Panel_checkSkillCardIntro.transform.childCount; i++)
            {
                Panel_checkSkillCardIntro.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        #endregion


        #region OpenGameReuslt

        /// <summary>
        /// Opens the result view, sets state to End, clears all overlays and the turn highlight,
        /// then fills the view for the current mode. time starts as null and only gains text for
        /// non-zero parts. Concatenating null gives an empty string, so a zero duration leaves the
        /// time blank in the summary. Online and History need a non-null result.
        /// </summary>
        void GameOver(GameOverData result)
        {
            view_gameOver.SetActive(true);
            state = GameState.End;
            coverPlayer(false, null);//覆盖
            HighlightTurePlayer(null);//遮罩

            string time = null;
            if (GameRuleSetting.instance().mode == GameMode.Single)
            {
                view_gameOver.GetComponent<GameResult>().startSeat = 0;
                view_gameOver.GetComponent<GameResult>().playerNum = players.Length;
                // Single mode measures wall-clock time since dateStart. For example, 1 h 0 min 5 s
                // yields "1小时5秒", because the zero minutes are skipped.
                TimeSpan ts = DateTime.Now - dateStart;
                if (ts.Hours > 0) time += ts.Hours + ("小时");
                if (ts.Minutes > 0) time += ts.Minutes + ("分钟");
                if (ts.Seconds > 0) time += ts.Seconds + ("秒");
                List<PlayerBean> playerbeans = new List<PlayerBean>();
                foreach (GameObject player in players)
                {
                    playerbeans.Add(player.GetComponent<Player>().bean);
                }
                // Single mode gives no rewards, so experience, diamonds and ranking all show "+0".
                Text exp = view_gameOver.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>();
                exp.text = "+0";
                Text diamond = view_gameOver.transform.GetChild(0).GetChild(3).GetChild(1).GetComponent<Text>();
                diamond.text = "+0";
                Text ranking = view_gameOver.transform.GetChild(0).GetChild(3).GetChild(2).GetComponent<Text>();
                ranking.text = "+0";

                // The result view receives a copy of the players array, leaving the game's own
                // array intact.
                GameObject[] players1 = new GameObject[players.Length];
                players.CopyTo(players1, 0);
                view_gameOver.GetComponent<GameResult>().showGameResult(players1);
            }

            else if (GameRuleSetting.instance().mode == GameMode.Online ||
                GameRuleSetting.instance().mode == GameMode.History)
            {
                //判断是否是认输
                if (result.surrenderPlayerId != 0)
                {
                    // meSeat -1 means a replay, with no seat for the viewer. The toast then names
                    // the surrendering player by 1-based position in players; index stays 0 if no
                    // userid matches.
                    if (meSeat == -1) //回放
                    {
                        int index = 0;
                        for (int i = 0; i < players.Length; i++)
                        {
                            Player player = players[i].GetComponent<Player>();
                            if (player.bean.userid == result.surrenderPlayerId)
                            {
                                index = i;
                                break;
                            }
                        }
                        ShowToast((index + 1) + "号玩家认输了");
                    }
                    else
                    {

                        if (result.surrenderPlayerId == NetManager.Instance().userData.userid)
                            ShowToast("你认输了");
                        else
                            ShowToast("对方认输了");
                    }
                }

                view_gameOver.GetComponent<GameResult>().startSeat = firstSeat;
                view_gameOver.GetComponent<GameResult>().isOnlineGame = true;
                view_gameOver.GetComponent<GameResult>().isOnline = GameRuleSetting.instance().mode == GameMode.Online;
                view_gameOver.GetComponent<GameResult>().playerNum = players.Length;
                // gamecosttime is in seconds and is split into hours, minutes and seconds,
                // skipping zero parts. 3725 gives 1小时, leaving 125, then 2分钟, leaving 5, then 5秒.
                // 3630 gives "1小时30秒", since the zero minutes leave t2 at 30.
                int t2 = result.gamecosttime;
                int m = t2 / 3600;
                if (m > 0)
                {
                    time += m + ("小时");
                    t2 = t2 % 3600;
                }
                m = t2 / 60;
                if (m > 0)
                {
                    time += m + ("分钟");
                    t2 = t2 % 60;
                }

                m = t2;
                if (m > 0)
                {
                    time += m + ("秒");
                }

                //对局局数
                stepCount = result.countor;
                Text exp = view_gameOver.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>();
                Text diamond = view_gameOver.transform.GetChild(0).GetChild(3).GetChild(1).GetComponent<Text>();
                Text ranking = view_gameOver.transform.GetChild(0).GetChild(3).GetChild(2).GetComponent<Text>();
                // In a replay there is no local player, so the rewards start at "+0". The loop
                // below still overwrites them if a player in the list has the local user's id.
                if (me == null) //回放情况下
                {
                    exp.text = "+0";
                    diamond.text = "+0";
                    ranking.text = "+0";
                }

                // Finds the local user's entry, shows its experience, gold and ranking change,
                // then stops. In Online mode it also offers one ad button. A negative standings
                // value offers btn_zlbh and any other value offers btn_zsjl, in each case only if
                // CommonFunc.CouldPlayAdInGame allows it.
                foreach (PlayerBean temp in result.playerlist)
                {
                    if (temp.userid == NetManager.Instance().userData.userid)
                    {
                        if (GameRuleSetting.instance().mode == GameMode.Online)
                        {
                            //超过5分钟无操作强退
                            if (temp.standings < 0)
                            {
                                if (CommonFunc.CouldPlayAdInGame(false))
                                {
                                    btn_zlbh.SetActive(true);
                                }
                            }
                            else
                            {
                                if (CommonFunc.CouldPlayAdInGame(true))
                                {
                                    btn_zsjl.SetActive(true);
                                }
                            }
                        }
                        exp.text = temp.exp.ToString();
                        diamond.text = temp.gold.ToString();
                        // Positive changes get an explicit "+", so 3 shows "+3", while 0 shows "0"
                        // and -2 shows "-2".
                        if (temp.standings > 0)
                        {
                            ranking.text = "+" + temp.standings.ToString();
                        }
                        else
                        {
                            ranking.text = temp.standings.ToString();
                        }
                        break;
                    }
                }

                GameObject[] players1 = new GameObject[players.Length];
                players.CopyTo(players1, 0);
                view_gameOver.GetComponent<GameResult>().ShowGameOver(result.playerlist, players1);
            }
            else if (GameRuleSetting.instance().mode == GameMode.Guide)
            {
                // Guide mode sets no start seat and computes no duration, so time stays null here
                // and the summary shows only the round count.
                view_gameOver.GetComponent<GameResult>().playerNum = players.Length;
                Text exp = view_gameOver.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>();
                exp.text = "+0";
                Text diamond = view_gameOver.transform.GetChild(0).GetChild(3).GetChild(1).GetComponent<Text>();
                diamond.text = "+0";
                Text ranking = view_gameOver.transform.GetChild(0).GetChild(3).GetChild(2).GetComponent<Text>();
                ranking.text = "+0";

                GameObject[] players1 = new GameObject[players.Length];
                players.CopyTo(players1, 0);
                view_gameOver.GetComponent<GameResult>().showGameResult(players1);
            }

            // Writes the summary line from time and stepCount. The panel then slides on local z
            // from 200 to 0 over AnimationTime.
            Text sy = view_gameOver.transform.GetChild(0).GetChild(1).GetComponent<Text>();
            sy.text = "本局游戏历时" + time + "   " + stepCount + "轮次";
            view_gameOver.transform.GetChild(0).localPosition = new Vector3(0, 0, 200);
            view_gameOver.transform.GetChild(0).DOLocalMove(new Vector3(0, 0, 0), AnimationTime);
        }


        /// <summary>
        /// Passes true and btn_zsjl, the same flag used when GameOver decided to show this button.
        /// </summary>
        public void Btn_ZSJL_Click()
        {
            CommonFunc.PlayAdsInGame(true, btn_zsjl);
        }

        /// <summary>
        /// Passes false and btn_zlbh, matching the negative-standings branch in GameOver.
        /// </summary>
        public void Btn_ZLBH_Click()
        {
            CommonFunc.PlayAdsInGame(false, btn_zlbh);
        }



        /// <summary>
        /// Returns the board to its starting state before StartSingleGame (see ContinueGame). It
        /// destroys every card, noble, stone and city object held in the collections that are not
        /// null and clears turn and score tracking. Apart from cards_order and each player's
        /// stones_pull, the collections keep their now-destroyed entries; nothing here removes
        /// them.
        /// </summary>
        void ResetGame()
        {
            //阶段
            state = GameState.Idle;
            index_turn = 0;
            stepCount = 0;
            oneReach = false;
            view_gameOver.SetActive(false);
            //发展卡
            if (level3Cards != null)
            {
                foreach (GameObject theCard in level3Cards)
                {
                    Destroy(theCard);
                }
            }
            if (level2Cards != null)
            {
                foreach (GameObject theCard in level2Cards)
                {
                    Destroy(theCard);
                }
            }

            if (level1Cards != null)
            {
                foreach (GameObject theCard in level1Cards)
                {
                    Destroy(theCard);
                }
            }
            //贵族
            if (showNobles != null)
            {
                foreach (GameObject theNoble in showNobles)
                {
                    Destroy(theNoble);
                }
            }
            if (showCards != null)
            {
                foreach (GameObject theCard in showCards)
                {
                    Destroy(theCard);
                }
            }
            //石子
            if (whiteStones != null)
            {
                foreach (GameObject theStone in whiteStones)
                {
                    Destroy(theStone);
                }
            }
            if (blueStones != null)
            {
                foreach (GameObject theStone in blueStones)
                {
                    Destroy(theStone);
                }
            }
            if (greenStones != null)
            {
                foreach (GameObject theStone in greenStones)
                {
                    Destroy(theStone);
                }
            }
            if (redStones != null)
            {
                foreach (GameObject theStone in redStones)
                {
                    Destroy(theStone);
                }
            }
            if (brownStones != null)
            {
                foreach (GameObject theStone in brownStones)
                {
                    Destroy(theStone);
                }
            }
            if (goldStones != null)
            {
                foreach (GameObject theStone in goldStones)
                {
                    Destroy(theStone);
                }
            }

            if (cards_order != null)
            {
                foreach (GameObject card in cards_order)
                {
                    {
                        Destroy(card);
                    }
                }
                // Emptied after destroying, so cards_order does not keep references to destroyed
                // objects.
                cards_order.RemoveRange(0, cards_order.Count);
            }

            if (showCitys != null)
            {
                foreach (GameObject theCity in showCitys)
                {
                    Destroy(theCity);
                }
            }
            //相应颜色石子的数量隐藏
            gameObject_whiteNum.SetActive(false);
            gameObject_blueNum.SetActive(false);
            gameObject_greenNum.SetActive(false);
            gameObject_redNum.SetActive(false);
            gameObject_brownNum.SetActive(false);
            gameObject_goldNum.SetActive(false);
            Text stonesNum = label_stonesNum.GetComponent<Text>();
            // The stone counter label goes back to zero out of 10.
            stonesNum.text = "0/10";

            //玩家
            if (players != null)
            {
                foreach (GameObject player in players)
                {
                    player.transform.GetChild(3).gameObject.SetActive(false);
                    Player playerScript = player.GetComponent<Player>();

                    //玩家操作
                    UserActionBean thisAction = playerScript.actionBean;
                    // stones_pull holds the stone objects a player had picked during an unfinished
                    // action; they are destroyed and the list emptied.
                    if (thisAction.stones_pull.Count > 0)
                    {
                        foreach (GameObject stoneSelected in thisAction.stones_pull)
                        {
                            Destroy(stoneSelected);
                        }
                        thisAction.stones_pull.RemoveRange(0, thisAction.stones_pull.Count);
                    }

                    //玩家数据
                    PlayerBean newBean = new PlayerBean();
                    newBean.stones = new StonesBean();
                    newBean.whiteCards = new List<CardBean>();
                    newBean.blueCards = new List<CardBean>();
                    newBean.greenCards = new List<CardBean>();
                    newBean.redCards = new List<CardBean>();
                    newBean.brownCards = new List<CardBean>();
                    newBean.wanteds = new List<CardBean>();
                    newBean.nobles = new List<NobleCardBean>();
                    newBean.citys = new List<CityCardBean>();
                    newBean.goldCards = new List<CardBean>();
                    newBean.orderNoble = new List<NobleCardBean>();
                    newBean.userid = playerScript.bean.userid;
                    newBean.seatnum = playerScript.bean.seatnum;
                    playerScript.bean = newBean;
                    RefreshPlayerView(player);
                }
            }
            //箭头出现
            if (needShowEastCard)
            {
                showBackStoneArrowEast();
            }
            else
            {
                showBackStoneArrow();

            }
        }
        //继续游戏
        public void ContinueGame()
        {
            // Only Single mode restarts in place, by resetting and then starting again. Every
            // other mode leaves the same way as confirming exit.
            audioPlayer.playSound(audioPlayer.sounds[5]);
            if (GameRuleSetting.instance().mode == GameMode.Single)
            {

                ResetGame();
                StartSingleGame();
            }
            else if (GameRuleSetting.instance().mode == GameMode.Online)
            {
                Btn_SureExit_Click();
            }
            else if (GameRuleSetting.instance().mode == GameMode.History)
            {
                Btn_SureExit_Click();
            }
            else if (GameRuleSetting.instance().mode == GameMode.Guide)
            {
                Btn_SureExit_Click();
            }
        }

        /// <summary>
        /// 分享截图
        /// </summary>
        public void shareRecord()
        {
            // The Guide mode cannot share. Otherwise the share is handed to the GlobalListener
            // component found by object name, which must exist in the scene.
            audioPlayer.playSound(audioPlayer.sounds[4]);
            if (GameRuleSetting.instance().mode == GameMode.Guide)
            {
                ShowToast("此模式不支持分享");
            }
            else
            {
                GlobalListener gl = GameObject.Find("GlobalListener").GetComponent<GlobalListener>();
                gl.ShareSDK_ShareScore();
            }

        }

        /// <summary>
        /// 点击退出
        /// </summary>
        public void exitGame()
        {
            // Only opens the confirmation view; leaving happens in Btn_SureExit_Click.
            view_SureExit.SetActive(true);
        }

        /// <summary>
        /// 否，取消退出
        /// </summary>
        public void Btn_CancelExit_Click()
        {
            view_SureExit.SetActive(false);
        }

        /// <summary>
        /// 是，确定退出
        /// </summary>
        public void Btn_SureExit_Click()
        {
            // Clears the timers and gives screen sleep back to the system setting before leaving.
            // In Online mode, when there is no local player object (me is null), it also asks
            // NetManager to leave the room before finishing the game. History goes back through
            // the replay return path, and every other mode loads the "Hall" scene. Portrait
            // orientation is forced in every case.
            view_SureExit.SetActive(false);
            timeNow = 0;
            timeAll = 0;
            audioPlayer.playSound(audioPlayer.sounds[4]);
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            if (GameRuleSetting.instance().mode == GameMode.Online)
            {
                if (me == null)
                {
                    NetManager.Instance().RequestLeaveRoom();
                }
                CommonFunc.FinishGame();
            }
            else if (GameRuleSetting.instance().mode == GameMode.History)
            {
                CommonFunc.ReturnSceneFromReplay();
            }
            else
            {
                SceneManager.LoadScene("Hall");
            }
            SysInfo.SetScreenOrientation(UnityEngine.ScreenOrientation.Portrait);
        }
        #endregion
        #region actionBox

        /// <summary>
        /// Slides the player's child 1 box to local x = 180, keeping its y and z. boxOpened makes
        /// the call idempotent. When the box is already open it returns null, so callers must check
        /// for null before adding the tween to a sequence.
        /// </summary>
        Tweener OpenChooseBox(GameObject thePlayer)
        {
            Player playerScript = thePlayer.GetComponent<Player>();
            UserActionBean thisAction = playerScript.actionBean;
            Transform AvatarBox = thePlayer.transform.GetChild(1);
            Vector3 endPosition = AvatarBox.localPosition;
            if (!thisAction.boxOpened)
            {
                //当前玩家分数展示框点击则向右滑动
                thisAction.boxOpened = true;
                endPosition.x = 180;

                return AvatarBox.DOLocalMove(endPosition, AnimationTime_openChooseBox);
            }
            return null;
        }

        /// <summary>
        /// Mirrors OpenChooseBox, sliding the box back to x = 0 only when it is open and returning
        /// null otherwise.
        /// </summary>
        Tweener CloseChooseBox(GameObject thePlayer)
        {
            Player playerScript = thePlayer.GetComponent<Player>();
            UserActionBean thisAction = playerScript.actionBean;
            Transform AvatarBox = thePlayer.transform.GetChild(1);
            Vector3 endPosition = AvatarBox.localPosition;
            if (thisAction.boxOpened)
            {
                thisAction.boxOpened = false;
                endPosition.x = 0;
                return AvatarBox.DOLocalMove(endPosition, AnimationTime_openChooseBox);
            }
            return null;
        }
        #endregion
    }
}
