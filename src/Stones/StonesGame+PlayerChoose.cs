/*
 * Runs the rest of a turn once a player has taken a card or gems. playerChooseCard pulls a shown
 * card into the player's choose box and returns its move tween. playerChoosed then waits, applies
 * the pick to the player's bean (reserve, buy or gems), closes the box and, after that tween,
 * places or hides the picked objects before calling AfterPlayerChoosed. AfterPlayerChoosed posts
 * online choices, checks the game result and clears the choice; in the modes that advance the turn
 * here, a player with more than ten gems gives some back (by hand for me, through
 * PlayerAutoPullStones for others) before nextTurn. The action bean on the Player component
 * carries the pick between these steps.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Stones
{
    partial class StonesGame:AlvaraGameControl
    {
        /// <summary>
        /// Takes the card in slot theIndex out of showCards and records its slot, card object and
        /// world position in the player's action bean, so later steps still know where it came
        /// from. The card is scaled, plays its first sound and moves under the player's second
        /// child while keeping its place on screen. The returned tween flies it to that container's
        /// first child over AnimationTime, and the caller decides what runs after it.
        /// showCards[theIndex] must hold a card.
        /// </summary>
        private Tweener playerChooseCard(GameObject thePlayer,int theIndex)
        {
            UserActionBean theActionBean = thePlayer.GetComponent<Player>().actionBean;
            theActionBean.index_click = theIndex;
            theActionBean.card_click = showCards [theIndex];
            // Emptying the slot here means later scans of showCards, such as the one in
            // PlayerAutoPullStones, no longer see this card.
            showCards [theIndex] = null;
            theActionBean.position_click = theActionBean.card_click.transform.position;
            theActionBean.card_click.transform.localScale = new Vector3(0.8857143f,0.8888889f,1);
            AlvaraAudioPlayer _audioPlayer = theActionBean.card_click.GetComponent<AlvaraAudioPlayer> ();
            _audioPlayer.playSound (_audioPlayer.sounds [0]);
            Transform containCards = thePlayer.transform.GetChild(1);
            Transform theCatPos = containCards.GetChild (0);
            theActionBean.card_click.transform.SetParent (containCards,true);
            theActionBean.card_click.transform.localPosition = containCards.InverseTransformPoint (theActionBean.card_click.transform.position);
            // As the last sibling, the card draws above the container's other children while it
            // flies in.
            theActionBean.card_click.transform.SetAsLastSibling ();

            return theActionBean.card_click.transform.DOMove (theCatPos.position, AnimationTime);
        }

        /// <summary>
        /// Applies the chosen action to the player's state inside the callback of a short delay
        /// sequence, then chains the close-box tween and the final placement. The action bean must
        /// already hold card_click, isWanted, stones_click and the other pick fields set by the
        /// caller.
        /// </summary>
        private void playerChoosed(GameObject thePlayer)
        {
            UserActionBean theActionBean = thePlayer.GetComponent<Player>().actionBean;
            Sequence _seq = DOTween.Sequence ();
            // Other players, and every player during History replay, get a pause before the pick
            // applies: 0.3 seconds when gems were taken and 1 second otherwise. The local player
            // in live play gets no interval.
            if (thePlayer!=me || GameRuleSetting.instance().mode == GameMode.History) {
                if (theActionBean.stones_click.Count > 0) {
                    _seq.AppendInterval(0.3f);
                }else{
                    _seq.AppendInterval(1f);
                }
            }
            // Everything below runs only when the delay sequence completes, so these bean changes
            // happen after the call to RefreshPlayerView at the end of this method.
            _seq.onComplete = delegate() {
                Player playerScript = thePlayer.GetComponent<Player>();
                // Reserving: the card becomes an ordered card in the next wanteds slot. A gold
                // stone, if one was taken with it, adds one to the gold count.
                if (theActionBean.isWanted)
                {
                Card _card_script = theActionBean.card_click.GetComponent<Card>();
                _card_script.longTapCallBack = null;
                _card_script.state = CardState.IsOrder;
                if(needShowEastCard) {
                    // The index is the next slot after the ones already held. With one card in
                    // wanteds, the index becomes 33 in the east layout or 27 otherwise; the Add
                    // just below makes Count 2, so the later GetChild(32 + 2 - 1) lands on the
                    // same slot 33.
                    _card_script.index = 32 + playerScript.bean.wanteds.Count;
                }
                else
                {
                    _card_script.index = 26 + playerScript.bean.wanteds.Count;
                }
                
                playerScript.bean.wanteds.Add(_card_script.bean);
                if(theActionBean.stone_gold != null){
                    playerScript.bean.stones.gold++;
                }
                
                if (me == thePlayer)
                {
                    // Only the local player turns a reserved card's fortresses into fortressNum
                    // here; their icons under the card's seventh child are blanked and hidden and
                    // the list is cleared, so they are not counted again.
                    if(_card_script.bean.fortresses.Count > 0)
                    {
                        playerScript.bean.fortressNum += _card_script.bean.fortresses.Count;
                        ShowPlayerFortressNum(me);
                        for(int i=0;i<_card_script.bean.fortresses.Count;++i)
                        {
                            theActionBean.card_click.transform.GetChild(6).GetChild(i).GetComponent<Image>().sprite = null;
                            theActionBean.card_click.transform.GetChild(6).GetChild(i).gameObject.SetActive(false);
                        }
                        _card_script.bean.fortresses.Clear();
                    }
                }
            }else if(theActionBean.card_click != null){
                // Buying: the stones are paid back unless the pick is free, then the card is filed
                // by fcolor, with 1 to 5 mapping to white, blue, green, red and brown; an fcolor
                // outside that range joins no list.
                Card _card_script = theActionBean.card_click.GetComponent<Card>();
				if (!isFreePickCard) {
					PlayerPayBackStones (thePlayer, theActionBean.card_click);
				}

                switch (_card_script.bean.fcolor)
                {
                    case 1:
                        playerScript.bean.whiteCards.Add(_card_script.bean);
                        break;
                    case 2:
                        playerScript.bean.blueCards.Add(_card_script.bean);
                        break;
                    case 3:
                        playerScript.bean.greenCards.Add(_card_script.bean);
                        break;
                    case 4:
                        playerScript.bean.redCards.Add(_card_script.bean);
                        break;
                    case 5:
                        playerScript.bean.brownCards.Add(_card_script.bean);
                        break;
                    default:
                        break;
                }
                // The card's score is added once, even when the card is filed twice.
                playerScript.bean.score += _card_script.bean.score;
                if (_card_script.bean.special == 2)
                {
                    playerScript.bean.goldCards.Add(_card_script.bean);
                }
                // A card with fnum 2 is added a second time to the same colour list, so it counts
                // twice in any count of that list; removeEastCards looks for such entries first.
                if(_card_script.bean.fnum == 2)
                {
                    switch (_card_script.bean.fcolor)
                    {
                        case 1:
                            playerScript.bean.whiteCards.Add(_card_script.bean);
                            break;
                        case 2:
                            playerScript.bean.blueCards.Add(_card_script.bean);
                            break;
                        case 3:
                            playerScript.bean.greenCards.Add(_card_script.bean);
                            break;
                        case 4:
                            playerScript.bean.redCards.Add(_card_script.bean);
                            break;
                        case 5:
                            playerScript.bean.brownCards.Add(_card_script.bean);
                            break;
                        default:
                            break;
                    }
                }
                // Special values 1 and 3 hand the card to pasteCard with the colour held in
                // pasteColor.
                if(_card_script.bean.special == 1 || _card_script.bean.special == 3){
                    pasteCard(thePlayer,theActionBean.pasteColor,theActionBean.card_click);
                }
                // A card with rcolor set makes the buyer lose two cards of that colour through
                // removeEastCards; an rcolor above 5 matches no case and removes nothing.
                if(_card_script.bean.rcolor>0){
                    switch(_card_script.bean.rcolor){
                        case 1:
                            removeEastCards(playerScript.bean.whiteCards,thePlayer);
                            break;
                        case 2:  
                            removeEastCards(playerScript.bean.blueCards,thePlayer);
                            break;
                        case 3:
                            removeEastCards(playerScript.bean.greenCards,thePlayer);
                            break;
                        case 4:
                            removeEastCards(playerScript.bean.redCards,thePlayer);
                            break;
                        case 5:
                            removeEastCards(playerScript.bean.brownCards,thePlayer);
                            break;
                    }
                }
                // A bought card whose index is above 18 in the east layout, or above 12 otherwise,
                // sat in the player's wanteds slots. It therefore leaves wanteds and, for the
                // local player, cards_order; the slots are repacked later in the close-box
                // callback.
                if(needShowEastCard) {
                    if(_card_script.index>18){
                        playerScript.bean.wanteds.Remove(_card_script.bean);
                        if(me == thePlayer){
                            cards_order.Remove(theActionBean.card_click);
                        }
                    }
                }
                else
                {
                    if(_card_script.index>12){
                        playerScript.bean.wanteds.Remove(_card_script.bean);
                        if(me == thePlayer){
                            cards_order.Remove(theActionBean.card_click);
                        }
                    }
                }
                

                // For the local player, fortresses on a bought card add to fortressNum; unlike the
                // reserve branch, the card's fortress list and icons are kept.
                if (me == thePlayer)
                {
                    if(_card_script.bean.fortresses.Count > 0)
                    {
                        playerScript.bean.fortressNum += _card_script.bean.fortresses.Count;
                        ShowPlayerFortressNum(thePlayer);
                    }
                }
				
            }else{

                // Gems taken: each stone object's index from 15 to 19 adds one to white, blue,
                // green, red or brown; any other index adds nothing.
                foreach(GameObject _stoneObj in theActionBean.stones_click){
                    Stone _stone_script = _stoneObj.GetComponent<Stone>();
                    switch(_stone_script.index){
                    case 15:
                        playerScript.bean.stones.white ++;
                        break;
                    case 16:
                        playerScript.bean.stones.blue ++;
                        break;
                    case 17:
                        playerScript.bean.stones.green ++;
                        break;
                    case 18:
                        playerScript.bean.stones.red ++;
                        break;
                    case 19:
                        playerScript.bean.stones.brown ++;
                        break;
                    default:
                        break;
                }
                }
            
			}
				// The box may be closed already: an empty move still carries on.
				Tweener _seq_close_box = CloseChooseBox (thePlayer) ?? thePlayer.transform.GetChild(1).DOLocalMove(thePlayer.transform.GetChild(1).localPosition, 0);
				// Runs after the box has closed. Each branch ends in exactly one call to
				// AfterPlayerChoosed, so the turn moves on once per pick.
				_seq_close_box.onComplete = delegate() {

					if(theActionBean.card_click != null){
						if (theActionBean.isWanted) {
							if (thePlayer == me) {
								// A reserved card from a slot below 12 is reparented to
								// playersLayer at the smaller scale and flown to the wanteds slot
								// that matches its index.
								if(theActionBean.index_click<12){
									theActionBean.card_click.transform.localScale = new Vector3(0.55714285f,0.5555556f,1);
									theActionBean.card_click.transform.SetParent (playersLayer.transform, true);
									theActionBean.card_click.transform.localPosition = playersLayer.transform.InverseTransformPoint (theActionBean.card_click.transform.position);
									Transform containCards = null;
									if(needShowEastCard) {
										containCards = cardGroup_east.transform.GetChild(32 + playerScript.bean.wanteds.Count-1);
									}
									else
									{
										containCards = cardGroup.transform.GetChild(26 + playerScript.bean.wanteds.Count-1);
									}
									theActionBean.card_click.transform.DOMove(containCards.position, AnimationTime);
								}else{
									// For other slots, a fresh card is built from Prefab_card with
									// the same bean, index, state and click callback and placed
									// where the old one was, then the old one is destroyed. Its
									// face is then drawn from the bean below.
									GameObject newCard = GameObject.Instantiate(Prefab_card);
									Card newCardScript = newCard.GetComponent<Card>();
									Card actionCardScript = theActionBean.card_click.GetComponent<Card>();
									newCardScript.bean = actionCardScript.bean;
									newCardScript.index = actionCardScript.index;
									newCardScript.state = actionCardScript.state;
									newCardScript.clickCallBack = actionCardScript.clickCallBack;
									newCard.transform.SetParent(playersLayer.transform,false);
									newCard.transform.localPosition = playersLayer.transform.InverseTransformPoint(theActionBean.card_click.transform.position);
									GameObject.Destroy(theActionBean.card_click);
									theActionBean.card_click = newCard;
									CardBean card_bean = newCardScript.bean;
									Image _cardBG = newCard.GetComponent<Image>();
									// The background comes from fcolor and level 1 to 3. The later
									// special and fnum checks can overwrite it, so their order
									// decides the final sprite.
									switch(card_bean.fcolor){
									case 1:
										switch(card_bean.level){
										case 1:
											_cardBG.sprite = bg_white1;
											break;
										case 2:
											_cardBG.sprite = bg_white2;
											break;
										case 3:
											_cardBG.sprite = bg_white3;
											break;
										default:
											break;
										}
										break;
									case 2:
										switch(card_bean.level){
										case 1:
											_cardBG.sprite = bg_blue1;
											break;
										case 2:
											_cardBG.sprite = bg_blue2;
											break;
										case 3:
											_cardBG.sprite = bg_blue3;
											break;
										default:
											break;
										}
										break;
									case 3:
										switch(card_bean.level){
										case 1:
											_cardBG.sprite = bg_green1;
											break;
										case 2:
											_cardBG.sprite = bg_green2;
											break;
										case 3:
											_cardBG.sprite = bg_green3;
											break;
										default:
											break;
										}
										break;
									case 4:
										switch(card_bean.level){
										case 1:
											_cardBG.sprite = bg_red1;
											break;
										case 2:
											_cardBG.sprite = bg_red2;
											break;
										case 3:
											_cardBG.sprite = bg_red3;
											break;
										default:
											break;
										}	
										break;
									case 5:
										switch(card_bean.level){
										case 1:
											_cardBG.sprite = bg_brown1;
											break;
										case 2:
											_cardBG.sprite = bg_brown2;
											break;
										case 3:
											_cardBG.sprite = bg_brown3;
											break;
										default:
											break;
										}
										break;              
									}
									//score
									if (card_bean.score > 0) {
										// Scores 1 to 7 pick a number sprite on the first child; a
										// higher score leaves the badge shown with its prefab
										// sprite.
										Transform score_bg = newCard.transform.GetChild(0);
										score_bg.gameObject.SetActive(true);
										Image score_img = score_bg.GetComponent<Image>();
										switch (card_bean.score) {
										case 1:
											score_img.sprite = num1_stone;
											break;
										case 2:
											score_img.sprite = num2_stone;
											break;
										case 3:
											score_img.sprite = num3_stone;
											break;
										case 4:
											score_img.sprite = num4_stone;
											break;
										case 5:
											score_img.sprite = num5_stone;
											break;
										case 6:
											score_img.sprite = num6_stone;
											break;
										case 7:
											score_img.sprite = num7_stone;
											break;
										}
										
									}
									//special
									if (card_bean.special > 0) {
										// Specials 1 and 2 replace the background, while 3, 4 and
										// 5 turn on the first, third and second child of the
										// card's eighth child respectively.
										Transform special_bg = newCard.transform.GetChild(7);
										switch(card_bean.special)
										{
										case 1:
											_cardBG.sprite = bg_anyColor1;
											break;
										case 2:
											_cardBG.sprite = bg_goldCard;
											break;
										case 3:
											special_bg.GetChild(0).gameObject.SetActive(true);
											break;
										case 4:
											special_bg.GetChild(2).gameObject.SetActive(true);
											break;
										case 5:
											special_bg.GetChild(1).gameObject.SetActive(true);
											break;
										default:
											break;
										}
										
										// A level 2 card with any special other than 4 switches to
										// the East2 background of its colour, and fcolor 6 uses
										// bg_anyColor2; this overrides the special 1 and 2
										// backgrounds set just above.
										if (card_bean.level == 2 && card_bean.special != 4) {
											switch (card_bean.fcolor) {
											case 1:
												_cardBG.sprite = bg_whiteEast2;
												break;
											case 2:
												_cardBG.sprite = bg_blueEast2;
												break;
											case 3:
												_cardBG.sprite = bg_greenEast2;
												break;
											case 4:
												_cardBG.sprite = bg_redEast2;
												break;	
											case 5:
												_cardBG.sprite = bg_brownEast2;
												break;
											case 6:
												_cardBG.sprite = bg_anyColor2;
												break;
											default:
												break;
											}
										}
										
									}
									// fnum 2 also forces the East2 background, whatever was set
									// before.
									if (card_bean.fnum == 2) {
										switch(card_bean.fcolor)
										{
										case 1:
											_cardBG.sprite = bg_whiteEast2;
											break;
										case 2:
											_cardBG.sprite = bg_blueEast2;
											break;
										case 3:
											_cardBG.sprite = bg_greenEast2;
											break;
										case 4:
											_cardBG.sprite = bg_redEast2;
											break;
										case 5:
											_cardBG.sprite = bg_brownEast2;
											break;
										case 6:
											_cardBG.sprite = bg_anyColor2;
											break;
										default:
											break;
										}
									}
									//derivative
									if(card_bean.rcolor > 0){
										// Every child under the fourth child of the eighth child
										// gets the sprite for rcolor, so all of its icons show the
										// colour to be removed.
										Transform derivative_bg = newCard.transform.GetChild(7).GetChild(3);
										derivative_bg.gameObject.SetActive(true);
										Image derivative_img = null;
										for(int i=0;i<derivative_bg.childCount;++i){
											derivative_img = derivative_bg.GetChild(i).GetChild(0).GetComponent<Image>();
											switch (card_bean.rcolor) {
											case 1:
												derivative_img.sprite = bg_whiteCardNum;
												break;
											case 2:
												derivative_img.sprite = bg_blueCardNum;
												break;
											case 3:
												derivative_img.sprite = bg_greenCardNum;
												break;
											case 4:
												derivative_img.sprite = bg_redCardNum;
												break;
											case 5:
												derivative_img.sprite = bg_brownCardNum;
												break;
											default:
												break;
											}
										}
									}
									//stone need
									Transform stoneNeed_bg = null;
									Transform stoneNeed_img = null;
									Transform stoneNeed_num = null;
									// Costs are listed in the fixed order white, blue, green, red,
									// brown, and the case iii switch below relies on that order.
									int[] cost = { card_bean.white, card_bean.blue, card_bean.green, card_bean.red, card_bean.brown };
									// ii is the next cost badge, starting from the card's second
									// child, and it moves only when a colour has a cost, so the
									// badges are packed. A card costing blue 3 and red 2 shows
									// blue 3 on child 1 and red 2 on child 2, and children 3 to 5
									// stay as the prefab left them.
									int ii = 1;
									for (int iii = 0; iii < cost.Length; iii++) {
										int fc = cost[iii];
										if (fc > 0) {
											stoneNeed_bg = newCard.transform.GetChild(ii);
											stoneNeed_bg.gameObject.SetActive(true);
											stoneNeed_img = stoneNeed_bg.GetChild(0);
											stoneNeed_num = stoneNeed_bg.GetChild(1);
											Text text = stoneNeed_num.GetComponent<Text>();
											text.text = fc.ToString ();
											Image img = stoneNeed_img.GetComponent<Image>();
											switch (iii) {
											case 0:
												img.sprite = bg_whiteStoneNum;
												text.color = CommonFunc.HexToColor ("717171FF");
												break;
											case 1:
												img.sprite = bg_blueStoneNum;
												text.color = CommonFunc.HexToColor ("AEFCFFFF");
												break;
											case 2:
												img.sprite = bg_greenStoneNum;
												text.color = CommonFunc.HexToColor ("E3FFBCFF");
												break;
											case 3:
												img.sprite = bg_redStoneNum;
												text.color = CommonFunc.HexToColor ("FFD7B6FF");
												break;
											case 4:
												img.sprite = bg_brownStoneNum;
												text.color = CommonFunc.HexToColor ("FFB866FF");
												break;	
											}
											ii++;
										}
									}
									theActionBean.card_click.transform.localScale = new Vector3 (0.55714285f, 0.5555556f, 1);
									
									Transform containCards = null;
									if(needShowEastCard) {
										containCards = cardGroup_east.transform.GetChild(32 + playerScript.bean.wanteds.Count-1);
									}
									else
									{
										containCards = cardGroup.transform.GetChild(26 + playerScript.bean.wanteds.Count-1);
									}
									theActionBean.card_click.transform.DOMove (containCards.position, AnimationTime);
								}
								// Both paths add whatever is in card_click now, which is the new
								// copy when one was built in place of the destroyed card.
								if (thePlayer == me) {
									cards_order.Add (theActionBean.card_click);
								}
							} else {
								// Another player's reserved card is hidden rather than moved.
								theActionBean.card_click.SetActive (false);
							}
							if (theActionBean.stone_gold!=null) {
								theActionBean.stone_gold.SetActive (false);
							}

							AfterPlayerChoosed (thePlayer);
						} else {
							// A bought card is hidden once the box closes.
							theActionBean.card_click.SetActive (false);
							if(needShowEastCard) {
								// When the local player bought from wanteds (index_click above 18
								// here, above 12 below), the remaining cards_order entries are
								// repacked: entry i gets index 32 + i and flies to that slot. With
								// three entries and the middle one gone, the card that held 34
								// becomes 33.
								if(theActionBean.index_click > 18 && thePlayer == me){
									for(int i=0;i<cards_order.Count;++i){
										GameObject thecard = cards_order[i];
										if(thecard!=null){
											Card card_script = thecard.GetComponent<Card>();
											if(card_script.index != 32+i){
												card_script.index = 32+i;
												Transform theCatPos = cardGroup_east.transform.GetChild(32+i);
												thecard.transform.DOMove(theCatPos.position,AnimationTime);
											}
										}
									}
								}
							}
							else
							{
								if(theActionBean.index_click > 12 && thePlayer == me){
									for(int i=0;i<cards_order.Count;++i){
										GameObject thecard = cards_order[i];
										if(thecard!=null){
											Card card_script = thecard.GetComponent<Card>();
											if(card_script.index != 26+i){
												card_script.index = 26+i;
												Transform theCatPos = cardGroup.transform.GetChild(26+i);
												thecard.transform.DOMove(theCatPos.position,AnimationTime);
											}
										}
									}
								}
							}
							
							AfterPlayerChoosed (thePlayer);
						}
					}else{
						// The taken gem objects are hidden; their counts were already raised in
						// the first callback.
						foreach (GameObject _stoneObj in theActionBean.stones_click) {
							_stoneObj.SetActive (false);
						}

						AfterPlayerChoosed (thePlayer);
					}
				};
            };
			// Runs straight away, before the delayed callbacks change the bean; AfterPlayerChoosed
			// refreshes again once they have run.
			RefreshPlayerView(thePlayer);
		}

        /// <summary>
        /// Takes two cards out of a colour list in a set order: fnum 2 entries first, then specials
        /// 1 and 3, then the lowest scoring cards, stopping once two are gone. Only cards from the
        /// last step lower the player's score, and the score is clamped at zero. For example, when
        /// an fnum 2 card sits twice in the list, the first loop removes both entries and num
        /// reaches 2, so nothing else goes and the score stays.
        /// </summary>
        private void removeEastCards(List<CardBean> Cards,GameObject thePlayer){
            //先移除2倍里的牌
            int num = 0;
            Player p = thePlayer.GetComponent<Player>();
            if(num<2){
                for(int i=0;i<Cards.Count;++i){
                    if(num<2){
                        CardBean card = Cards[i];
                        if(card.fnum == 2){
                            Cards.Remove(card);
                            num++;
                            // Stepping i back keeps the entry that slid into position i after
                            // Remove from being skipped.
                            i--;
                        }
                    }
                }
            }
            //再移除各种色分1，3里的牌
            if(num<2){
                for(int i=0;i<Cards.Count;++i){
                    if(num<2){
                        CardBean card = Cards[i];
                        if(card.special == 1 || card.special == 3){
                            Cards.Remove(card);
                            num++;
                            i--;
                        }
                    }
                }
            }
            //把剩余牌按分数由大到小排序
            CardBean temp = null;
            // Swaps pairs so scores run from high to low, leaving the lowest at the end; scores 3,
            // 0, 1 become 3, 1, 0.
            for (int i = 0; i < Cards.Count - 1; i++) {
                for (int j = i + 1; j < Cards.Count; j++) {
                    CardBean card1 = Cards [i];
                    CardBean card2 = Cards [j];
                    if (card1.score < card2.score) {
                        temp = Cards [i];
                        Cards [i] = Cards [j];
                        Cards [j] = temp;
                    }
                }
            }
            //最后依次删除还需删除的牌
            for(int i=0;i<(2-num);++i){
                if(Cards[Cards.Count-1].score > 0){
                    p.bean.score -= Cards[Cards.Count-1].score;
                }
                Cards.Remove(Cards[Cards.Count-1]);
            }
            if(p.bean.score<0){
                p.bean.score = 0;
            }
        }

		/// <summary>
		/// Ends the pick: the local player's highlight is turned off and the view refreshed, then
		/// the mode and version decide what follows. Online and History only check the result and
		/// clear the choice, and nextTurn is not called for them here. The other branches check the
		/// result and clear the choice, and they call nextTurn only in Single mode, once any player
		/// with more than ten gems has given some back.
		/// </summary>
		private void AfterPlayerChoosed(GameObject thePlayer){
			if (me== thePlayer) {
				HandleCardHighlight (false);
			}
			RefreshPlayerView(thePlayer);
			Player thePlayerScript = thePlayer.GetComponent<Player>();
			if (GameRuleSetting.instance ().mode == GameMode.Online) {
				// Outside CityExpand, the local player posts a normal pick in PlayerTurn or an
				// extra stone pick in ChooseExtStone; in CityExpand only the PlayerTurn post is
				// made.
				if(GameRuleSetting.instance().stoneVersion != StoneGameVersion.CityExpand) {
					if (me == thePlayer) {
						if (state == GameState.PlayerTurn) {
							PostSelfChoose (thePlayer);
						}
						if(state == GameState.ChooseExtStone)
						{
							PostPlayerExtChooseStone(thePlayer);
						}
					}
					// When judgeGameResult returns a sequence, ClearChoose waits for it, so the
					// result animation plays before the choice is cleared.
					Sequence seq_check = judgeGameResult (thePlayer);
					if (seq_check != null) {
						seq_check.onComplete += delegate {
							ClearChoose(thePlayer);
						};;
					}else{
						ClearChoose(thePlayer);
					}   
				}
				else {
					if (me == thePlayer) {
						if (state == GameState.PlayerTurn) {
							PostSelfChoose (thePlayer);
						}
					}
					Sequence seq_check = judgeCityExpandGameResult (thePlayer);
					if (seq_check != null) {
						seq_check.onComplete += delegate {
							ClearChoose(thePlayer);
						};
					}else{
						ClearChoose(thePlayer);
					}
				}
			}else if (GameRuleSetting.instance ().mode == GameMode.History) {
				// History replay only checks the result and clears the choice; nothing is posted
				// here.
				Sequence seq_check = null;
				if(GameRuleSetting.instance().stoneVersion != StoneGameVersion.CityExpand) {
					seq_check = judgeGameResult (thePlayer);
					if (seq_check != null) {
						seq_check.onComplete += delegate {
							ClearChoose(thePlayer);
						};
					}else{
						ClearChoose(thePlayer);
					}   
				}
				else{
					seq_check = judgeCityExpandGameResult (thePlayer);
					if (seq_check != null) {
						seq_check.onComplete += delegate {
							ClearChoose(thePlayer);
						};
					}else{
						ClearChoose(thePlayer);
					}  
				}
			}else if(GameRuleSetting.instance().mode == GameMode.Single && GameRuleSetting.instance().stoneVersion == StoneGameVersion.CityExpand)
			{
				// Single play with CityExpand uses the same ten gem rule as the final branch, but
				// checks the result with judgeCityExpandGameResult.
				if (thePlayerScript.bean.stones.allStoneNum () > 10) {
					// The local player gives gems back by hand: in Single mode the state becomes
					// PullStones and the arrow for the current layout shows, and the turn does not
					// advance here.
					if (me == thePlayer) {
						ClearChoose(thePlayer);
						ShowToast("请退还多余的宝石");
						if(GameRuleSetting.instance().mode == GameMode.Single)
						{
							state = GameState.PullStones;
							if(needShowEastCard) {
								showBackStoneArrowEast ();
							}
							else{
								showBackStoneArrow ();
							}
						}
					}else{
						// Other players give gems back automatically after the choice is cleared,
						// then nextTurn runs unless the game has ended or a noble is being chosen.
						Sequence seq_check = judgeCityExpandGameResult (thePlayer);
						if (seq_check != null) {
							seq_check.onComplete += delegate {
								Sequence seq_close_choosebox = ClearChoose(thePlayer);
								if(seq_close_choosebox != null) {
									seq_close_choosebox.onComplete += delegate {
										PlayerAutoPullStones(thePlayer);
										if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
											nextTurn ();
										}
									};
								}else{
									PlayerAutoPullStones(thePlayer);
									if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
										nextTurn ();
									}
								}
							};
						}else{
							Sequence _seq = ClearChoose(thePlayer);
							if(_seq != null) {
								_seq.onComplete += delegate {
									PlayerAutoPullStones(thePlayer);
									if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
										nextTurn ();
									}
								};
							}else{
								PlayerAutoPullStones(thePlayer);
								if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
									nextTurn ();
								}
							}
						}
					}
				} else {
					Sequence seq_check = judgeCityExpandGameResult (thePlayer);
					if (seq_check != null) {
						seq_check.onComplete += delegate {
							Sequence seq_close_choosebox = ClearChoose(thePlayer);
							if(seq_close_choosebox != null) {
									seq_close_choosebox.onComplete += delegate {
										if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
											nextTurn ();
										}
									};
							}else{
									if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
										nextTurn ();
									}
							}
						};
					}else{
						Sequence _seq = ClearChoose(thePlayer);

						if(_seq != null) {
								_seq.onComplete += delegate {
									if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
										nextTurn ();
									}
								};
						}else{
								if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
									nextTurn ();
								}
						}
					}
				}
			} else {
				// Every remaining mode, including Single without CityExpand, follows the same
				// steps using judgeGameResult; each nextTurn call and the switch to PullStones are
				// guarded by a Single mode check, so other modes that reach this branch do
				// neither.
				if (thePlayerScript.bean.stones.allStoneNum () > 10) {
					if (me == thePlayer) {
						ClearChoose(thePlayer);
						ShowToast("请退还多余的宝石");
						if(GameRuleSetting.instance().mode == GameMode.Single)
						{
							state = GameState.PullStones;
							if(needShowEastCard) {
								showBackStoneArrowEast ();
							}
							else{
								showBackStoneArrow ();
							}
						}
					}else{
						Sequence seq_check = judgeGameResult (thePlayer);
						if (seq_check != null) {
							seq_check.onComplete += delegate {
								Sequence seq_close_choosebox = ClearChoose(thePlayer);

								if(seq_close_choosebox != null) {
									seq_close_choosebox.onComplete += delegate {
										PlayerAutoPullStones(thePlayer);
										if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
											nextTurn ();
										}
									};
								}else{
									PlayerAutoPullStones(thePlayer);
									if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
										nextTurn ();
									}
								}
							};
						}else{
							Sequence _seq =ClearChoose(thePlayer);

							if(_seq != null) {
								_seq.onComplete += delegate {
									PlayerAutoPullStones(thePlayer);
									if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
										nextTurn ();
									}
								};
							}else{
								PlayerAutoPullStones(thePlayer);
								if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
									nextTurn ();
								}
							}
						}
					}
				} else {
					Sequence seq_check = judgeGameResult (thePlayer);
					if (seq_check != null) {
						seq_check.onComplete += delegate {
							Sequence seq_close_choosebox = ClearChoose(thePlayer);

							if(seq_close_choosebox != null) {
									seq_close_choosebox.onComplete += delegate {
										if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
											nextTurn ();
										}
									};
							}else{
									if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
										nextTurn ();
									}
							}
						};
					}else{
						Sequence _seq =ClearChoose(thePlayer);

						if(_seq != null) {
								_seq.onComplete += delegate {
									if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
										nextTurn ();
									}
								};
						}else{
								if (state != GameState.End && state != GameState.ChooseNoble && GameRuleSetting.instance().mode == GameMode.Single) {
									nextTurn ();
								}
						}
					}
				}
			}
			// Runs before any of the callbacks queued above.
			RefreshPlayerView (thePlayer);
		}
		
		/// <summary>
		/// Makes a player hand back gems until ten or fewer remain, keeping where possible the gems
		/// needed for the shown card with the smallest stonesNeed.
		/// </summary>
		void PlayerAutoPullStones(GameObject thePlayer){

			Player thePlayerScript = thePlayer.GetComponent<Player>();
			// Picks the shown card that needs the fewest gems as the target to keep gems for,
			// starting from the first slot that holds a card.
			GameObject theCard = System.Array.Find(showCards, c => c != null);
			foreach (GameObject card in showCards) {
				if (card != null) {
					// theCard is never null here, because Find returned the first slot that holds
					// a card; a tie on stonesNeed keeps the earlier card.
					Card cardScript = theCard.GetComponent<Card> ();
					Card card_card = card.GetComponent<Card> ();
					if(cardScript.bean.stonesNeed()>card_card.bean.stonesNeed()){
						theCard = card;
					}
				}
			}
				
			// With no card shown, the costs are read from a new CardBean.
			CardBean theBean = theCard != null ? theCard.GetComponent<Card> ().bean : new CardBean ();
			int index = 15;
			// Discards one gem per pass, cycling 15 to 19, first only from colours held above the
			// target card's cost. A pass that pays nothing lifts that limit for the passes after it.
			bool anyColour = false;
			// passStart holds the gem total at the start of each pass over the five colours, so
			// that pass can be compared with it when index wraps at 20.
			int passStart = thePlayerScript.bean.stones.allStoneNum ();
			// The loop exits only once allStoneNum is 10 or less. For example, a player holds 12
			// gems (white 4, blue 3, green 2, red 2, brown 1) and the target card costs white 3
			// and blue 3; if each PayStone takes one gem, the first pass pays white, skips blue,
			// pays green and stops at 10.
			while (thePlayerScript.bean.stones.allStoneNum () > 10) {
				switch (index) {
				case 15:
					if((anyColour || thePlayerScript.bean.stones.white>theBean.white) && thePlayerScript.bean.stones.white>0){
						PayStone (thePlayer, (int) StoneType.White);
					}
					break;
				case 16:
					if((anyColour || thePlayerScript.bean.stones.blue > theBean.blue) && thePlayerScript.bean.stones.blue>0){
						PayStone (thePlayer, (int) StoneType.Blue);
					}
					break;
				case 17:
					if((anyColour || thePlayerScript.bean.stones.green>theBean.green) && thePlayerScript.bean.stones.green>0){
						PayStone (thePlayer, (int) StoneType.Green);
					}
					break;
				case 18:
					if((anyColour || thePlayerScript.bean.stones.red>theBean.red) && thePlayerScript.bean.stones.red>0){
						PayStone (thePlayer, (int) StoneType.Red);
					}
					break;
				case 19:
					if((anyColour || thePlayerScript.bean.stones.brown>theBean.brown) && thePlayerScript.bean.stones.brown>0){
						PayStone (thePlayer, (int) StoneType.Brown);
					}
					break;
				}
				index++;
				if (index == 20) {
					index = 15;
					// Once a full pass pays nothing, anyColour stays true, and every colour may
					// pay from then on.
					anyColour = anyColour || thePlayerScript.bean.stones.allStoneNum () == passStart;
					passStart = thePlayerScript.bean.stones.allStoneNum ();
				}
			}
		}
    }
}
