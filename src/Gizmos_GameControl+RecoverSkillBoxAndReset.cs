/*
 * Covers rebuilding the table after a reconnect, drawing and toggling the local player's skill
 * box, deciding whether a card can be bought without the pay dialog, the search-card flow, full
 * game reset, and creating card and ball objects. RecoverGame parses the server message, lays out
 * the three deck piles and face-up slots, then restores each player and the turn state. The skill
 * box is redrawn by RefreshPlayerSkillBox from the player's five card lists, with CleanSkillBox
 * clearing it first in the toggle handler. Player actions are sent as code 301 messages whose body
 * is a JSON action bean, and most are applied locally as well.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System;

public partial class Gizmos_GameControl : AlvaraBaseGameControl {

	#region 引导
	/// <summary>
	/// Builds a tutorial game-over result from the first two player controls: seat 0 becomes the
	/// local user with score 27 and seat 1 gets 26, so the local player wins the guide game. Time
	/// and step counts are zero.
	/// </summary>
	void ShowGuideGameOver() {
		List<Gizmos_PlayerBean> list = new List<Gizmos_PlayerBean>();
		for (int i = 0; i < 2; i++) {
			Gizmos_PlayerBean t = playerControls[i].playerBean;
			// Only identity and skin fields are copied into a new bean, so overwriting the score
			// and id leaves the live player bean untouched.
			Gizmos_PlayerBean t2 = new Gizmos_PlayerBean() {
				playerId = t.playerId,
				nickname = t.nickname,
				iconUrl = t.iconUrl,
				isVip = t.isVip,
				skinUrlList = t.skinUrlList
			};
			if (i == 0) {
				t2.playerId = NetManager.Instance().userData.userid;
				t2.score = 27;
			} else {
				t2.score = 26;
			}
			list.Add(t2);
		}
		Gizmos_GameOverBean overBean = new Gizmos_GameOverBean() {
			useTime = 0,
			useStep = 0,
			players = list
		};
		ShowGameOver(overBean);
	}
    #endregion

    /// <summary>
    /// The bound i keeps the starting count while surplus controls are removed from the end.
    /// Example: 4 controls and playerNum 2 means j = 0 and 1 are activated and wired, and j = 2 and
    /// 3 destroy the controls at index 3 and then 2, leaving exactly two.
    /// </summary>
    public override void InitPlayerControls() {
        for (int i = playerControls.Count, j = 0; j < i; j++) {
            Gizmos_PlayerControl playerControl = null;
            if (j < playerNum) {
                playerControl = playerControls[j];
                playerControl.gameObject.SetActive(true);
                playerControl.callback_ShowOrderCards = ShowPlayerCardBoard;
                playerControl.callback_ShowCardBoard = ShowPlayerSkillsBox;
            } else {
                playerControl = playerControls[playerControls.Count - 1];
                playerControls.Remove(playerControl);
                UnityEngine.Object.Destroy(playerControl.gameObject);
            }
        }
    }
	//玩家位置排序
	public override void ChangePlayerControlsSeatIndex() {
	}

	//恢复游戏（重连）
	public override void RecoverGame(string message) {
		// The recovery data arrives as a JSON string inside body, so it is parsed twice.
		AlvaraBaseMessageBean messageBean = JsonMapper.ToObject<AlvaraBaseMessageBean>(message);
		Gizmos_RecoverDataBean recoverDataBean = JsonMapper.ToObject<Gizmos_RecoverDataBean>(messageBean.body);
		//先后手
		startSeat = recoverDataBean.startSeat;
		//球仓
		boxBallsData = recoverDataBean.boxBalls;
		//展出的卡牌
		ShowCards(5, recoverDataBean.cards1, false);
		// Deck piles use cardFrom 5, 6 and 7 and are built unanimated so they appear at once.
		// Face-up slots 1 to 3 are then restored separately.
		ShowCards(6, recoverDataBean.cards2, false);
		ShowCards(7, recoverDataBean.cards3, false);
		RecoverShowCards(1, recoverDataBean.cards1_show);
		RecoverShowCards(2, recoverDataBean.cards2_show);
		RecoverShowCards(3, recoverDataBean.cards3_show);

		boxBallsData = recoverDataBean.boxBalls;
		RecoverShowBalls(recoverDataBean.showBalls);

		//玩家数据
		for (int i = 0; i < recoverDataBean.playersData.Count; i++) {
			Gizmos_PlayerBean playerBean = recoverDataBean.playersData[i];
			Gizmos_PlayerControl playerControl = playerControls[i];
			playerControl.playerBean = playerBean;
			// Any player who has finished the last turn marks the game as over and gets the cover
			// flag shown.
			if (playerBean.hasFinishLastTurn) {
				hasGameOver = true;
				playerControl.flag_cover.SetActive(true);
			}
			// Only the local seat gets its data refreshed, its skill box rebuilt and its reserved
			// cards laid out. Other seats only refresh their summary display.
			if (i == meSeat) {
				RefreshPlayerData(meSeat);
				RefreshPlayerSkillBox(meSeat);
				//购买的卡牌
				Vector3 ori = transform_wantCards.position;
				foreach (Gizmos_CardBean bean in playerBean.wantCards) {
					// Each reserved card starts from the anchor converted into the active-show
					// layer's local space and is shifted 20 units left per card already placed.
					// For example, the third card sits 40 units left of the anchor.
					Vector3 inverseTransformPoint = layer_activeShow.transform.InverseTransformPoint(ori);
					GameObject wantGo = CreateACard(bean);
					Gizmos_CardControl wantCardControl = wantGo.GetComponent<Gizmos_CardControl>();
					// cardFrom 4 marks a card as one of the player's reserved cards.
					wantCardControl.cardFrom = 4;
					wantGo.transform.SetParent(layer_activeShow, false);
					wantGo.transform.localScale = new Vector3(0.325f, 0.325f, 1f);
					inverseTransformPoint.x -= wantedCards.Count * 20;
					wantGo.transform.localPosition = inverseTransformPoint;
					wantedCards.Add(wantGo);
					RefreshSiblingIndexs(wantedCards);
				}
			} else {
				playerControl.RefreshPlayerGameShowInfo();
			}
		}

		//标记游戏状态
		timeLeft = recoverDataBean.leftTime;
		// Turn state is restored after the players so that the highlight and search view use the
		// recovered turn seat.
		turnSeat = recoverDataBean.currentSeatNum;
		HighlightTurnPlayer(true);
		isNeedPullBall = recoverDataBean.isNeedPullBall;
		isFirstAct = recoverDataBean.isFirstAct;
		nowSearchCardFrom = recoverDataBean.nowSearchCardFrom;
		// On the local turn this restores the action state, shows the finish button, reopens the
		// search view if a search was open (nowSearchCardFrom not 0) and prompts to return balls.
		// Otherwise it shows only a waiting prompt with a 1-based seat number, so turnSeat 1 reads
		// as player 2.
		if (turnSeat == meSeat) {
			HighlightFlag(true);
			playerActionState = recoverDataBean.currentActionState;
			Btn_FinishAction.SetActive(true);
			if (nowSearchCardFrom != 0) {
				ShowSearchCards(nowSearchCardFrom);
			}
			if (isNeedPullBall) {
				ShowToast("请退球");
			}
		} else {
			HighlightFlag(false);
			if (isNeedPullBall) {
				ShowToast("等待" + (turnSeat + 1) + "号玩家退球");
			}
		}
		RefreshPlayerActionNum(false);
	}

	//展示玩家技能箱
	void ShowPlayerSkillsBox(int seatNum) {
		showPlayerSillControl.gameObject.SetActive(true);
		showPlayerSillControl.ShowPlayerSkills(this, seatNum);
	}
	//展示自己的技能箱
	public void Btn_ShowSelfSkillsBox() {
		RefreshPlayerSkillBox(meSeat);
	}
	//刷新技能箱
	void RefreshPlayerSkillBox(int seatNum) {
		Gizmos_PlayerBean player = playerControls[seatNum].playerBean;
		if (seatNum == meSeat) {
			//更新技能箱
			for (int index = 0; index < 5; index++) {
				int jCount = transform_skills[index].childCount;

				for (int j = 0; j < jCount; j++) {
					if (j < 6) {
						transform_skills[index].GetChild(j).gameObject.SetActive(true);
					} else {
						transform_skills[index].GetChild(j).gameObject.SetActive(skillBoxOpen);
					}
				}
			}
			for (int index = 0; index < 5; index++) {
				List<int> skillTypes = new List<int>();
				List<Gizmos_CardBean> cardBeans = null;
				// Rows 0 to 4 are the build, exchange, append, choose and order card lists, in
				// that order.
				switch (index) {
					case 0:
						cardBeans = player.buildCards;
						break;
					case 1:
						cardBeans = player.exchangeCards;
						break;
					case 2:
						cardBeans = player.appendCards;
						break;
					case 3:
						cardBeans = player.chooseCards;
						break;
					case 4:
						cardBeans = player.orderCards;
						break;
				}
				foreach (Gizmos_CardBean bean in cardBeans) {
					// A used duplicate leaves the counter unchanged. numSprites is indexed
					// directly by the count.
					if (skillTypes.Contains(bean.skillType)) {
						if (!bean.hasUse) {
							Transform icon = transform_skills[index].GetChild(skillTypes.IndexOf(bean.skillType));
							Gizmos_SkillControl iconControl = icon.GetComponent<Gizmos_SkillControl>();
							iconControl.num++;
							iconControl.numImage.sprite = numSprites[iconControl.num];
						}
					} else {
						// A seventh distinct skill needs the extra slots, so the expand button
						// appears. If the box is collapsed, the break leaves this row's card loop,
						// and later cards in the row are not drawn.
						if (skillTypes.Count == 6) {
							btn_skillBox.gameObject.SetActive(true);
							if (skillBoxOpen) {
								btn_skillBox.transform.GetChild(0).GetComponent<Image>().sprite = btn_rightArrow;
							} else {
								btn_skillBox.transform.GetChild(0).GetComponent<Image>().sprite = btn_leftArrow;
								break;
							}
						}
						Transform icon = transform_skills[index].GetChild(skillTypes.Count);
						icon.GetChild(1).gameObject.SetActive(true);
						icon.GetChild(1).GetComponent<Image>().sprite = cardSkillSprites[bean.skillType];
						Gizmos_SkillControl iconControl = icon.GetComponent<Gizmos_SkillControl>();
						iconControl.gameObject_num.SetActive(true);
						// A skill's first card starts the counter at 0 if already used and at 1
						// otherwise.
						if (bean.hasUse) {
							iconControl.num = 0;
							iconControl.numImage.sprite = numSprites[0];
						} else {
							iconControl.num = 1;
							iconControl.numImage.sprite = numSprites[1];
						}
						skillTypes.Add(bean.skillType);
					}
				}
			}
		}
		// Keeps the shared viewer in sync when it is open on this same seat.
		if (showPlayerSillControl.gameObject.activeInHierarchy && seatNum == showPlayerSillControl.theSeatNum) {
			showPlayerSillControl.ShowPlayerSkills(this, seatNum);
		}
	}
	//技能箱开关按钮响应
	public void Btn_SkillBox_Click() {
		audioPlayer.playSound(sound_openView);
		skillBoxOpen = !skillBoxOpen;
		if (skillBoxOpen) {
			transform_skillBox.GetComponent<RectTransform>().offsetMin -= new Vector2(460, 0);
		} else {
			transform_skillBox.GetComponent<RectTransform>().offsetMin += new Vector2(460, 0);
		}
		CleanSkillBox();
		RefreshPlayerSkillBox(meSeat);
	}
	//清理技能箱
	void CleanSkillBox() {
		for (int index = 0; index < 5; index++) {
			int jCount = transform_skills[index].childCount;

			for (int j = 0; j < jCount; j++) {
				Transform inco = transform_skills[index].GetChild(j);
				if (j > 5) {
					inco.gameObject.SetActive(false);
				}
				inco.GetChild(1).gameObject.SetActive(false);
				Gizmos_SkillControl iconControl = inco.GetComponent<Gizmos_SkillControl>();
				iconControl.gameObject_num.SetActive(false);
			}
		}
		btn_skillBox.gameObject.SetActive(false);
	}

	//玩家直接购买卡牌
	bool JudgePlayerDerectBuildCard(Gizmos_CardBean theCard, Gizmos_PlayerBean thePlayer, int cardFrom, int chooseIndex, bool isSearch) {
		int needColor = theCard.payColor;
		bool result = true;

		//计算可减球
		List<List<Gizmos_CardBean>> exchangeCardBeansList1 = new List<List<Gizmos_CardBean>> { new List<Gizmos_CardBean>(), new List<Gizmos_CardBean>(), new List<Gizmos_CardBean>(), new List<Gizmos_CardBean>() };
		List<List<Gizmos_CardBean>> exchangeCardBeansList2 = new List<List<Gizmos_CardBean>> { new List<Gizmos_CardBean>(), new List<Gizmos_CardBean>(), new List<Gizmos_CardBean>(), new List<Gizmos_CardBean>() };
		foreach (Gizmos_CardBean bean in thePlayer.exchangeCards) {
			Gizmos_ExchangeCardSkillBean skillBean = bean.exchangeCardSkillBean;
			foreach (Gizmos_ExchangeBallBean ballBean in skillBean.exchangeList) {
				if (ballBean.fromColor == 5) {
					exchangeCardBeansList1[0].Insert(0, bean);
					exchangeCardBeansList1[1].Insert(0, bean);
					exchangeCardBeansList1[2].Insert(0, bean);
					exchangeCardBeansList1[3].Insert(0, bean);
				} else {
					int fromIndex = ballBean.fromColor - 1;
					if (ballBean.toColor == 5) {
						// Within a color, cards giving two wild balls go last, and the others are
						// inserted before the nearest card that does not give two. Only the counts
						// are used in this method.
						if (ballBean.toNum == 2 || exchangeCardBeansList1[fromIndex].Count == 0) {
							exchangeCardBeansList1[fromIndex].Add(bean);
						} else {
							for (int k = exchangeCardBeansList1[fromIndex].Count - 1; k > -1; k--) {
								Gizmos_CardBean bean2 = exchangeCardBeansList1[fromIndex][k];
								if (bean2.exchangeCardSkillBean.exchangeList[0].toNum != 2 || k == 0) {
									exchangeCardBeansList1[fromIndex].Insert(k, bean);
									break;
								}
							}
						}
					} else {
						exchangeCardBeansList2[fromIndex].Add(bean);
					}
				}
			}
		}
		//造卡球不可为万能球
		if (needColor == 5) {
			// A wild cost resolves to the color held strictly more than each other color. Any tie,
			// such as black 2, blue 2 and the rest 0, falls through to red (4).
			if (thePlayer.black > thePlayer.blue && thePlayer.black > thePlayer.yellow && thePlayer.black > thePlayer.red) {
				needColor = 1;
			} else if (thePlayer.blue > thePlayer.black && thePlayer.blue > thePlayer.yellow && thePlayer.blue > thePlayer.red) {
				needColor = 2;
			} else if (thePlayer.yellow > thePlayer.black && thePlayer.yellow > thePlayer.blue && thePlayer.yellow > thePlayer.red) {
				needColor = 3;
			} else {
				needColor = 4;
			}
		}
		//如果造卡颜色无需求，则可减少至无需付球
		if (exchangeCardBeansList2[needColor - 1].Count > 0) {
			result = false;
		} else {
			List<int> otherColors = new List<int> { 1, 2, 3, 4 };
			otherColors.Remove(needColor);
			foreach (int color in otherColors) {
				switch (color) {
					case 1:
						//如果需要黑球且黑球有余额
						if (thePlayer.black > 0) {
							if (exchangeCardBeansList1[0].Count > 0) {
								result = false;
							}
						}
						break;
					case 2:
						//如果需要蓝球且蓝球有余额
						if (thePlayer.blue > 0) {
							if (exchangeCardBeansList1[1].Count > 0) {
								result = false;
							}
						}
						break;
					case 3:
						//如果需要黄球且黄球有余额
						if (thePlayer.yellow > 0) {
							if (exchangeCardBeansList1[2].Count > 0) {
								result = false;
							}
						}
						break;
					case 4:
						//如果需要红球且红球有余额
						if (thePlayer.red > 0) {
							if (exchangeCardBeansList1[3].Count > 0) {
								result = false;
							}
						}
						break;
				}
				if (!result) {
					break;
				}
			}
		}

		// Each discount works like max(0, need − discount). Example: payNum 3 on a level-2 card
		// found by search, with both discounts at 1, leaves 1 ball. A free level-1 build sets the
		// need to 0.
		if (result) {
			int needBallCount = theCard.payNum;
			if (theCard.level == 1 && thePlayer.enableFreeBuildCard1Num > 0) {
				needBallCount = 0;
			}
			if (needBallCount > 0 && isSearch) {
				if (thePlayer.enableBuildSearchCardMinus1BallNum > needBallCount) {
					needBallCount = 0;
				} else {
					needBallCount -= thePlayer.enableBuildSearchCardMinus1BallNum;
				}
			}
			if (needBallCount > 0 && thePlayer.wantCards.Contains(theCard)) {
				if (thePlayer.enableBuildOrderCardMinus1BallNum > needBallCount) {
					needBallCount = 0;
				} else {
					needBallCount -= thePlayer.enableBuildOrderCardMinus1BallNum;
				}
			}
			if (needBallCount > 0 && theCard.level == 2) {
				if (thePlayer.enableBuildCard2Minus1BallNum > needBallCount) {
					needBallCount = 0;
				} else {
					needBallCount -= thePlayer.enableBuildCard2Minus1BallNum;
				}
			}
			List<int> balls = new List<int>();
			for (int k = 0; k < needBallCount; k++) {
				balls.Add(needColor);
			}
			Gizmos_PayBallActionBean payBean = new Gizmos_PayBallActionBean() { payBalls = balls, useCardActions = new List<Gizmos_PayBallCardActionBean>() };
			// actionType 2 is a build. The same bean is sent and then applied locally through
			// ShowPlayerBuidACard.
			Gizmos_PlayerActionBean actionBean = new Gizmos_PlayerActionBean() { playerId = NetManager.Instance().userData.userid, playerSeat = meSeat, actionType = 2, cardFrom = cardFrom, cardIndex = chooseIndex, payBalls = payBean };

			string sendString = JsonMapper.ToJson(new AlvaraBaseMessageBean() { code = 301, body = JsonMapper.ToJson(actionBean) });
			SendMsg(sendString);
			ShowPlayerBuidACard(actionBean, thePlayer);
		}
		return result;
	}

	//展示搜索控制器
	void ShowSearchCards(int cardFrom) {
		searchCardsControl.gameObject.SetActive(true);
		Gizmos_PlayerBean player = playerControls[meSeat].playerBean;
		List<GameObject> showGos = new List<GameObject>();

		List<GameObject> theCardGos = null;
		switch (cardFrom) {
			case 5:
				theCardGos = cards1;
				break;
			case 6:
				theCardGos = cards2;
				break;
			case 7:
				theCardGos = cards3;
				break;
		}

		// Piles 5, 6 and 7 map to cards1 to cards3. Any other cardFrom leaves theCardGos null.
		for (int i = 0; i < playerControls[meSeat].playerBean.searchMaxNum; i++) {
			if ((theCardGos.Count - 1 - i) >= 0) {
				showGos.Add(theCardGos[theCardGos.Count - 1 - i]);
			}
		}
		searchCardsControl.ShowCard(this, showGos,
		(int chooseIndex) => {
			//不购买，则取消暂扣
			ChangeEnableActionNum(player, 6);

			//搜索行动渠道
			string sendString = JsonMapper.ToJson(new AlvaraBaseMessageBean() { code = 301, body = JsonMapper.ToJson(new Gizmos_PlayerActionBean() { playerId = NetManager.Instance().userData.userid, playerSeat = meSeat, actionType = 3, cardFrom = cardFrom, cardIndex = chooseIndex }) });
			SendMsg(sendString);
			PlayerOrderCard(meSeat, cardFrom, chooseIndex);
		},
		(int chooseIndex) => {
			//直接购买
			Gizmos_CardBean theCard = GetTheCardBean(player, cardFrom, chooseIndex);
			// Passing isSearch true applies the search discount. On success, the action count is
			// changed with code 7 for the bought card.
			if (JudgePlayerDerectBuildCard(theCard, player, cardFrom, chooseIndex, true)) {
				ChangeEnableActionNum(player, 7, theCard);
			} else {
				payBallsControl.gameObject.SetActive(true);
				// The pay dialog handles payment choices. Confirming changes the action count with
				// code 7 and sends the chosen balls as actionType 2. Cancelling puts the searched
				// cards back and sends actionType 8.
				payBallsControl.ShowPayView(this, GetTheCardBean(player, cardFrom, chooseIndex), true, (Gizmos_PayBallActionBean obj) => {

					//造卡行动成功,暂扣球
					ChangeEnableActionNum(player, 7, GetTheCardBean(player, cardFrom, chooseIndex));

					Gizmos_PlayerActionBean actionBean = new Gizmos_PlayerActionBean() { playerId = NetManager.Instance().userData.userid, playerSeat = meSeat, actionType = 2, cardFrom = cardFrom, cardIndex = chooseIndex, payBalls = obj };

					string sendString = JsonMapper.ToJson(new AlvaraBaseMessageBean() { code = 301, body = JsonMapper.ToJson(actionBean) });
					SendMsg(sendString);
					ShowPlayerBuidACard(actionBean, player);
				}, () => {
					//不想造该卡了
					PutBackSearchingCards(player, true);
					SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean() { code = 301, body = JsonMapper.ToJson(new Gizmos_PlayerActionBean() { playerId = NetManager.Instance().userData.userid, playerSeat = meSeat, actionType = 8 }) }));
					ChangeEnableActionNum(player, 8);
				});
			}
		},
		() => {
			//暂扣结束行动
			PutBackSearchingCards(player, true);
			SendMsg(JsonMapper.ToJson(new AlvaraBaseMessageBean() { code = 301, body = JsonMapper.ToJson(new Gizmos_PlayerActionBean() { playerId = NetManager.Instance().userData.userid, playerSeat = meSeat, actionType = 8 }) }));
			ChangeEnableActionNum(player, 8);
		});
	}
	#region 清理游戏
	/// <summary>
	/// Destroys every desk, face-up, ball and reserved-card object, resets the lists, resets each
	/// player control, hides buff and peak markers, collapses the skill box and clears the message
	/// holder.
	/// </summary>
	public override void ResetTheGame() {
		//关掉提示按钮
		showPlayerSillControl.CloseView();
		showCardsBoardControl.CloseView();
        foreach (var g in cards1) {
            UnityEngine.Object.Destroy(g);
        }
        foreach (var g in cards2) {
            UnityEngine.Object.Destroy(g);
        }
        foreach (var g in cards3) {
            UnityEngine.Object.Destroy(g);
        }
        // Face-up slot lists hold null for empty slots, so only these loops check before
        // destroying.
        foreach (var g in cards1_show) {
			if (g != null)
				UnityEngine.Object.Destroy(g);
		}
        foreach (var g in cards2_show) {
			if (g != null)
				UnityEngine.Object.Destroy(g);
		}
        foreach (var g in cards3_show) {
			if (g != null)
				UnityEngine.Object.Destroy(g);
		}
        foreach (var g in showBalls) {
            UnityEngine.Object.Destroy(g);
        }
        foreach (var g in wantedCards) {
            UnityEngine.Object.Destroy(g);
        }
        cards1.Clear();
		cards2.Clear();
		cards3.Clear();
		// Face-up rows are recreated with 4, 3 and 2 empty slots rather than cleared, since the
		// slots are addressed by position.
		cards1_show = new List<GameObject> { null, null, null, null };
		cards2_show = new List<GameObject> { null, null, null };
		cards3_show = new List<GameObject> { null, null };
		showBalls.Clear();
		boxBallsData = null;
		wantedCards.Clear();

		foreach (Gizmos_PlayerControl control in playerControls) {
			control.ResetPlayerControl();
		}
		// meSeat of -1 is not a valid index into playerControls, so the refresh is skipped then.
		if (meSeat != -1) {
			RefreshPlayerData(meSeat);
		}


		isNeedPullBall = false;
		hasGameOver = false;
		//关闭Buff与峰值标记
		buff_forbidOrder.SetActive(false);
		buff_forbidSearch.SetActive(false);
		buff_freeBuildCard1Num.SetActive(false);
		buff_buildCard2Minus1Ball.SetActive(false);
		buff_buildOrderCardMinus1Ball.SetActive(false);
		buff_buildSearchCardMinus1Ball.SetActive(false);
		flag_orderNum.SetActive(false);
		flag_chooseNum.SetActive(false);
		flag_searchNum.SetActive(false);

		//技能箱设置归回
		if (skillBoxOpen) {
			skillBoxOpen = false;
			transform_skillBox.GetComponent<RectTransform>().offsetMin += new Vector2(460f, 0);
		}
		CleanSkillBox();
		ResetMessagesHolder();
	}
    #endregion
    #region 自己玩家行动渠道方法
	//重置当前玩家行动数据，退回付球与构成的卡牌
	void ResetNowPlayerAction() {
		// Needs a turn seat. It drops pending ball returns, restores the turn player's cards and
		// action counts, and redraws that seat's skill box, which only draws icons for the local
		// seat.
		if (turnSeat != -1) {
			isNeedPullBall = false;
			pullBalls.Clear();
			playerControls[turnSeat].playerBean.ResetCards();
			playerControls[turnSeat].playerBean.ResetActionNum();
			RefreshPlayerSkillBox(turnSeat);
		}
	}
	#endregion

	#region 展示主界面相关方法
	/// <summary>
	/// The back sprite is indexed by cardFrom − 5, so 5, 6 and 7 map to 0, 1 and 2. Example with 7
	/// cards: x offsets are 0, 3, 6, 9, 12, 12, 12 and the last card is raised 6. Animated cards
	/// start hidden for InvokeShowDeskCards.
	/// </summary>
	void ShowCards(int cardFrom, List<Gizmos_CardBean> cardBeans, bool animated) {
		Sequence seq = DOTween.Sequence();
		for (int i = 0; i < cardBeans.Count; i++) {
			GameObject go = GameObject.Instantiate(Prefab_DeskCard);
			Gizmos_CardControl control = go.GetComponent<Gizmos_CardControl>();
			control.callback_click = ClickTheCard;
			control.cardImage.sprite = cardBackSprites[cardFrom - 4 - 1];
			control.cardFrom = cardFrom;
			control.cardBean = cardBeans[i];

			Vector3 targetPosition = Vector3.zero;
			switch (cardFrom) {
				case 5:
					targetPosition = transform_deskCard1.position;
					cards1.Add(go);
					break;
				case 6:
					targetPosition = transform_deskCard2.position;
					cards2.Add(go);
					break;
				case 7:
					targetPosition = transform_deskCard3.position;
					cards3.Add(go);
					break;
			}
			go.transform.SetParent(layer_activeShow, false);
			// The card is placed at the anchor's world position first, so its local position can
			// be read back and offset in the layer's space.
			go.transform.position = targetPosition;
			targetPosition = go.transform.localPosition;
			if (i < 5) {
				targetPosition.x += 3 * i;
			} else {
				targetPosition.x += 12;
			}
			if (i == cardBeans.Count - 1) {
				targetPosition.y += 6;
			}
			go.transform.localPosition = targetPosition;
			if (animated) {
				go.SetActive(false);
			} else {
				go.SetActive(true);
			}
		}
	}
	#region 动画
	/// <summary>
	/// Reveals one card from each pile per call and reschedules itself every 0.01 s until cards1 is
	/// done, then resets the counter. cards2 and cards3 share the index, so they need at least as
	/// many cards as cards1.
	/// </summary>
	void InvokeShowDeskCards() {
		audioPlayer.playSound(sound_initCards);
		cards1[invokeShowNum].SetActive(true);
		cards2[invokeShowNum].SetActive(true);
		cards3[invokeShowNum].SetActive(true);
		invokeShowNum++;
		if (invokeShowNum < cards1.Count) {
			Invoke("InvokeShowDeskCards", 0.01f);
		} else {
			invokeShowNum = 0;
		}
	}
	#endregion
	#endregion

	#region 卡牌点击交互方法
	/// <summary>
	/// Colors 1 to 4 pick a sprite by level − 1, color 5 uses the wild sprite and lights star 8,
	/// and type icons are indexed by color − 1. A color of 0 or less uses the start-card sprite
	/// with no type icon. Stars 0 to score − 1 are lit, and the pay number shows only when payNum
	/// &gt; 0.
	/// </summary>
	public GameObject CreateACard(Gizmos_CardBean cardBean) {
		GameObject card = GameObject.Instantiate(Prefab_Card);
		Gizmos_CardControl control = card.GetComponent<Gizmos_CardControl>();
		control.callback_click = ClickTheCard;
		control.cardBean = cardBean;

		if (cardBean.color > 0) {
			//卡牌颜色
			switch (cardBean.color) {
				case 1:
					control.cardImage.sprite = blackCardSprites[cardBean.level - 1];
					break;
				case 2:
					control.cardImage.sprite = blueCardSprites[cardBean.level - 1];
					break;
				case 3:
					control.cardImage.sprite = yellowCardSprites[cardBean.level - 1];
					break;
				case 4:
					control.cardImage.sprite = redCardSprites[cardBean.level - 1];
					break;
				case 5:
					control.cardImage.sprite = fullColorCardSprite;
					control.stars[8].SetActive(true);
					break;
			}

			//卡牌类型
			switch (cardBean.type) {
				case 1:
					control.typeImage.sprite = cardTypeSprites_append[cardBean.color - 1];
					break;
				case 2:
					control.typeImage.sprite = cardTypeSprites_exchange[cardBean.color - 1];
					break;
				case 3:
					control.typeImage.sprite = cardTypeSprites_order[cardBean.color - 1];
					break;
				case 4:
					control.typeImage.sprite = cardTypeSprites_choose[cardBean.color - 1];
					break;
				case 5:
					control.typeImage.sprite = cardTypeSprites_build[cardBean.color - 1];
					break;
			}
		} else {
			control.cardImage.sprite = startCardSprite;
		}
		//卡牌技能
		control.skillImage.sprite = cardSkillSprites[cardBean.skillType];
		//卡牌分数
		for (int j = 0; j < cardBean.score; j++) {
			control.stars[j].SetActive(true);
		}
		//卡牌支付球数
		if (cardBean.payNum > 0) {
			control.numImage.gameObject.SetActive(true);
			control.numImage.sprite = numSprites[cardBean.payNum];
		}

		return card;
	}

	/// <summary>
	/// Ball values are 1-based, so sprite index is ball − 1. Only clickable balls get the click
	/// callback.
	/// </summary>
	GameObject CreateABall(int ball, bool clickAble = false) {
		GameObject card = GameObject.Instantiate(Prefab_Ball);
		Gizmos_BallControl control = card.GetComponent<Gizmos_BallControl>();
		control.ball = ball;
		if (clickAble) {
			control.callback_click = ClickTheBall;
		}
		control.ballImage.sprite = ballSprites[ball - 1];
		return card;
	}

	void ClickTheBall(Gizmos_BallControl ball) {
		// Clicks are ignored while booming or outside action state 1. In the tutorial, only guide
		// 0 step 3 passes, and it hides that step.
		if (isBooming || playerActionState != 1) {
			return;
		}
		if (mode == RunMode.Tutorial) {
			if (guideIndex == 0 && guideStep == 3) {
				HideGuideStep();
			} else {
				return;
			}
		}
		Gizmos_PlayerBean player = playerControls[meSeat].playerBean;
		// Needs a remaining ball choice. The action count is changed with code 1 before the choice
		// is sent.
		if (playerActionState == 1 && player.enableChooseBallNum > 0) {
			switch (ball.ball) {
				case 1:
					audioPlayer.playSound(sound_blackBall);
					break;
				case 2:
					audioPlayer.playSound(sound_blueBall);
					break;
				case 3:
					audioPlayer.playSound(sound_yellowBall);
					break;
				case 4:
					audioPlayer.playSound(sound_redBall);
					break;
			}
			ChangeEnableActionNum(player, 1);
			// The message is built before PlayerChooseBall runs, so the index sent is the ball's
			// position in showBalls before the local update.
			string sendString = JsonMapper.ToJson(new AlvaraBaseMessageBean() { code = 301, body = JsonMapper.ToJson(new Gizmos_PlayerActionBean() { playerId = NetManager.Instance().userData.userid, playerSeat = meSeat, actionType = 1, chooseBallIndex = showBalls.IndexOf(ball.gameObject) }) });
			PlayerChooseBall(meSeat, showBalls.IndexOf(ball.gameObject));
			SendMsg(sendString);
		}
	}
	#endregion
}
