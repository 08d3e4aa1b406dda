/*
 * Drives one player's panel in the spice game from that player's Spice_PlayerData: seat, name,
 * avatar, VIP badge, score, spice slots, hand trader cards, used-card heap, turn border and
 * countdown. Init stores the data and rebuilds everything through UpdatePlayerInfo; the game then
 * calls the UpdatePanelTo* methods as turns and spice-return phases start and end. Most methods
 * branch on whether this panel belongs to the master user (compared with
 * Spice_Game.Instance().GetMasterUserid()). For the master the hand cards are highlighted and
 * clickable; for opponents only the panel border is shown and the score stays hidden until late in
 * the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Spice_PanelPlayer : MonoBehaviour {
	[SerializeField] Text textPlayerName;
	[SerializeField] Text textSeatNum;
	[SerializeField] Text textScoreCardNum;
	[SerializeField] Text textScoreNum;
	[SerializeField] public Image imageSkin;
	
	[SerializeField] Transform transSpiceHeap;
	[SerializeField] GameObject objectCountDown;
	[SerializeField] GameObject bgActionFlag;
	[SerializeField] Image imageSpeakStatus;
	[SerializeField] GameObject offLine;

	[SerializeField] GameObject objectVip;
	[SerializeField] GameObject objectGameFinish;
	
	/// <summary>
	/// Found once in Init under objectCountDown; UpdateDownTimeImage writes to it on every tick, so
	/// Init must run before any countdown starts.
	/// </summary>
	Text textCountDown;
	Spice_PlayerData playerData = null;
	/// <summary>
	/// Components of the trader cards currently shown, rebuilt by UpdateHandTraderCards and
	/// extended by AddHandTraderCard. On the master panel each entry is a child of a handCardPos
	/// wrapper; on opponent panels it is the card object itself.
	/// </summary>
	List<Spice_HandTraderCard> handTraderCardList;
	/// <summary>
	/// Seconds left on the countdown; the value shown on each tick and then decremented.
	/// </summary>
	int actionTimeTotal;
	/// <summary>
	/// Mirrors the last value passed to UpdateHandTraderCardState on the master panel;
	/// OnClickedRecycle only sends its action while this is true.
	/// </summary>
	bool enableUsedTraderCardClick = false;  // 使用的商人牌的点击状态

	public void Init(Spice_PlayerData playerData) {
		this.playerData = playerData;
		if (objectCountDown != null) {
			textCountDown = objectCountDown.transform.Find("Text").GetComponent<Text>();
		}

		// Created before UpdatePlayerInfo, because UpdateHandTraderCards, called from it, iterates
		// and clears this list.
		handTraderCardList = new List<Spice_HandTraderCard>();
		UpdatePlayerInfo();

		UpdatePanelBorder(false);
		UpdateHandTraderCardState(false);
	}

	// 初始化开局前的玩家信息
	public void InitPreforeGame(RoomMemberData memberData) {
		// Works only from room member data and never reads playerData, so it can run before Init.
		if (memberData == null) {
			return;
		}

		if (textSeatNum != null) {
			// Seat shows a placeholder "0" until UpdatePlayerInfo writes the 1-based seat from
			// actionNo.
			textSeatNum.text = "0";
		}

		if (textPlayerName != null) {
			textPlayerName.text = memberData.nickName;
		}

		if (memberData.skinUrlList != null && memberData.skinUrlList.Count > 0) {
			GetComponent<AsyncImageDownload>().SetAsyncImage(memberData.skinUrlList[0], imageSkin);
		}

		if (objectVip != null) {
			objectVip.SetActive(memberData.isvip);
		}
	}

	/// <summary>
	/// Handles the start of any player's turn on every panel. Only the panel whose userid matches
	/// gets highlighted and a countdown; every other panel stops its countdown.
	/// </summary>
	public void UpdatePanelToStartAction(int userid, int timeout) {
		// Opponent panels show the border while it is their turn; the master panel enables its
		// hand cards instead (next check).
		bool isShowBorder = userid != Spice_Game.Instance().GetMasterUserid() && userid == playerData.userid;
		UpdatePanelBorder(isShowBorder);
		
		bool isShowHandTraderBorder = userid == Spice_Game.Instance().GetMasterUserid() && userid == playerData.userid;
		UpdateHandTraderCardState(isShowHandTraderBorder);

		if (userid == playerData.userid) {
			StartCountDown(timeout);
		} else {
			StopCountDown();
		}
	}
	/// <summary>
	/// Ends a turn: clears highlights, refreshes the finished badge and score reveal, and stops the
	/// countdown.
	/// </summary>
	public void UpdatePanelToCompleteAction(int userid) {
		UpdatePanelBorder(false);
		
		UpdateHandTraderCardState(false);
		UpdateFinishedState();
		StopCountDown();
  	}

  	// 卖宝石
	public void UpdatePanelToStartSendbackSpice(int userid, int timeout) {
		bool isShowBorder = userid != Spice_Game.Instance().GetMasterUserid() && userid == playerData.userid;
		UpdatePanelBorder(isShowBorder);

		UpdateHandTraderCardState(false);

		if (userid == playerData.userid) {
			StartCountDown(timeout);
		} else {
			StopCountDown();
		}
	}
	
	public void UpdatePanelToCompleteSendbackSpice(int userid) {
		UpdatePanelBorder(false);
		
		UpdateHandTraderCardState(false);
		StopCountDown();
  	}

	public void UpdatePanelBorder(bool isShow) {
		// The master's panel has no border toggling; its turn is shown through
		// UpdateHandTraderCardState.
		if (playerData.userid != Spice_Game.Instance().GetMasterUserid()) {
			Transform transborder = transform.Find("Content/Border");
			transborder.gameObject.SetActive(isShow);
		}
	}

	public void UpdateHandTraderCardState(bool enable) {
		// No effect on opponent panels, so calling it with true for them changes nothing.
		if (playerData.userid == Spice_Game.Instance().GetMasterUserid()) {
			foreach(var card in handTraderCardList) {
				card.UpdateState(enable);
			}

			enableUsedTraderCardClick = enable;
			// The used-card heap border can only light up when at least one used trader card
			// exists; otherwise it is forced off.
			if (playerData.usedTraderCards != null && playerData.usedTraderCards.Count > 0) {
				transform.Find("Content/Right/UsedCardHeap/Border").gameObject.SetActive(enable);
			} else {
				transform.Find("Content/Right/UsedCardHeap/Border").gameObject.SetActive(false);
			}
		}
	}

	public void UpdateScoreInfo() {
		UpdateScoreCardNum();
		UpdateScoreNum();
	}
	
	public void UpdateScoreCardNum() {
		if (textScoreCardNum != null) {
			int playerCount = Spice_Game.Instance().GetPlayerDataList().Count;
			// Maximum score cards depend on player count: 2 or 3 players give 6, any other count
			// gives 5. With 3 players and 4 score cards the label reads "4/6".
			int maxCardNum = playerCount == 2 || playerCount == 3 ? 6 : 5;
			textScoreCardNum.text = playerData.scoreCards.Count + "/" + maxCardNum;
		}
	}

	public void UpdateScoreNum() {
		if (textScoreNum != null) {
			// The master always sees their own score with the points suffix.
			if (playerData.userid == Spice_Game.Instance().GetMasterUserid()) {
				textScoreNum.text = Convert.ToString(playerData.score) + "分";
			} else {
				// Opponents' scores stay "?" until the game is over, or until the last round has
				// reached that player (actionNo not after the current action number).
				if ((Spice_Game.Instance().IsLastRound() && playerData.actionNo <= Spice_Game.Instance().GetCurrentActionNo())
					|| Spice_Game.Instance().IsGameOver()) {
					textScoreNum.text = Convert.ToString(playerData.score);
				} else {
					textScoreNum.text = "?";
				}
			}
		}
	}

	/// <summary>
	/// Fills the 15 slots under transSpiceHeap in colour order yellow, red, green, brown, with temp
	/// as the running slot index. Sprite indices 0 to 3 are the four colours; when isShow is false
	/// every filled slot gets sprite 4, the same one used for unfilled slots. Counts past slot 14
	/// are skipped. Example: 2 yellow and 1 red fill slots 0 to 2, slots 3 to 9 get sprite 4, slots
	/// 10 to 14 are disabled.
	/// </summary>
	public void UpdateSpices(bool isShow) {
		int temp = -1;
		// 是否增加50分CD 只给对手设置CD
		bool isAdd50Cd = (playerData.userid != Spice_Game.Instance().GetMasterUserid());

		for(int i = 0; i < playerData.spiceGroup.yellow_num; ++i) {
	  		++temp;
			if (temp >= 0 && temp < 15) {
				transSpiceHeap.GetChild(temp).GetComponent<Image>().sprite = isShow == true ? 
					Spice_SpriteManager.Instance().GetSpiceSprite(isAdd50Cd, 0) : Spice_SpriteManager.Instance().GetSpiceSprite(isAdd50Cd, 4);
				
				// Slots 0 to 9 are always visible; slots 10 to 14 are only enabled when a spice
				// occupies them.
				if (temp >= 10) {
					transSpiceHeap.GetChild(temp).GetComponent<Image>().enabled = true;
				}
			}
		}

	  	for(int i = 0; i < playerData.spiceGroup.red_num; ++i) {
	  		++temp;
	  		if (temp >= 0 && temp < 15) {
				transSpiceHeap.GetChild(temp).GetComponent<Image>().sprite = isShow == true ? 
					Spice_SpriteManager.Instance().GetSpiceSprite(isAdd50Cd, 1) : Spice_SpriteManager.Instance().GetSpiceSprite(isAdd50Cd, 4);
				
				if (temp >= 10) {
					transSpiceHeap.GetChild(temp).GetComponent<Image>().enabled = true;
				}
	  		}
		}

		for(int i = 0; i < playerData.spiceGroup.green_num; ++i) {
	  		++temp;
	  		if (temp >= 0 && temp < 15) {
				transSpiceHeap.GetChild(temp).GetComponent<Image>().sprite = isShow == true ? 
					Spice_SpriteManager.Instance().GetSpiceSprite(isAdd50Cd, 2) : Spice_SpriteManager.Instance().GetSpiceSprite(isAdd50Cd, 4);
				
				if (temp >= 10) {
					transSpiceHeap.GetChild(temp).GetComponent<Image>().enabled = true;
				}
	  		}
		}

		for(int i = 0; i < playerData.spiceGroup.brown_num; ++i) {
	  		++temp;
	  		if (temp >= 0 && temp < 15) {
				transSpiceHeap.GetChild(temp).GetComponent<Image>().sprite = isShow == true ? 
					Spice_SpriteManager.Instance().GetSpiceSprite(isAdd50Cd, 3) : Spice_SpriteManager.Instance().GetSpiceSprite(isAdd50Cd, 4);
				
				if (temp >= 10) {
					transSpiceHeap.GetChild(temp).GetComponent<Image>().enabled = true;
				}
	  		}
		}
		// Clears the remaining slots: the first ten get sprite 4, the extra five are hidden.
		for(int i = temp + 1; i < 15; ++i) {
	  		++temp;
	  		if (temp >= 0 && temp < 10) {
	      		transSpiceHeap.GetChild(temp).GetComponent<Image>().sprite = Spice_SpriteManager.Instance().GetSpiceSprite(isAdd50Cd, 4);
	  		}
	  		if (temp >= 10) {
	      		transSpiceHeap.GetChild(temp).GetComponent<Image>().enabled = false;
	  		}
		}
	}
	
	// 更新高级宝石卡
	public void UpdateHandTraderCards() {
		// New cards are scaled by the canvas scale so they match the scale of the existing UI.
		Transform canvas = GameObject.Find("Canvas").transform;
		
		if (playerData.userid == Spice_Game.Instance().GetMasterUserid()) {
			Transform transCards = transform.Find("Content/Center/Cards");
			// DetachChildren unparents every child at once, because Destroy only takes effect at
			// the end of the frame; this way the container holds only the cards created below.
			transCards.DetachChildren();

			for (int i = 0; i < handTraderCardList.Count; ++i) {
				// On the master panel each card sits inside a handCardPos wrapper, so the wrapper
				// (the parent) is destroyed.
				GameObject.Destroy(handTraderCardList[i].transform.parent.gameObject);
			}
			handTraderCardList.Clear();

			for (int i = 0; i < playerData.traderCards.Count; ++i) {
				// One wrapper per trader card id in playerData.traderCards, in list order; the
				// card component is found in the wrapper's "HandTraderCard" child.
				GameObject handCardPos = GameObject.Instantiate(Spice_PrefabsManager.Instance().handCardPos);
				handCardPos.transform.SetParent(transCards);
				handCardPos.transform.localScale = Vector3.Scale(handCardPos.transform.localScale, canvas.localScale);
				Spice_HandTraderCard handTraderCard = handCardPos.transform.Find("HandTraderCard").GetComponent<Spice_HandTraderCard>();
				handTraderCard.Init(playerData.traderCards[i]);
				handTraderCardList.Add(handTraderCard);
			}
		} else {
			Transform transTraderCards = transform.Find("Content/Center/TraderCardHeap");
			transTraderCards.DetachChildren();

			for (int i = 0; i < handTraderCardList.Count; ++i) {
				// On opponent panels the card object has no wrapper, so it is destroyed directly.
				GameObject.Destroy(handTraderCardList[i].gameObject);
			}
			handTraderCardList.Clear();

			for (int i = 0; i < playerData.traderCards.Count; ++i) {
				GameObject card = GameObject.Instantiate(Spice_PrefabsManager.Instance().playerHandTraderCard);
				card.transform.SetParent(transTraderCards);
				card.transform.localScale = Vector3.Scale(card.transform.localScale, canvas.localScale);
				Spice_HandTraderCard handTraderCard = card.transform.GetComponent<Spice_HandTraderCard>();
				handTraderCard.Init(playerData.traderCards[i]);
				handTraderCardList.Add(handTraderCard);
			}
		}
	}
	
	public void UpdateUsedTraderCards() {

		Transform transUsedTraderCards = null;
		// The used-card heap sits on the right of the master panel and in the center of opponent
		// panels.
		if (playerData.userid == Spice_Game.Instance().GetMasterUserid()) {
			transUsedTraderCards = transform.Find("Content/Right/UsedCardHeap");
		} else {
			transUsedTraderCards = transform.Find("Content/Center/UsedCardHeap");
		}

		if (transUsedTraderCards != null) {
			// The heap is hidden while there are no used cards; its label shows the count.
			transUsedTraderCards.gameObject.SetActive(playerData.usedTraderCards.Count > 0);
			transUsedTraderCards.Find("Text").GetComponent<Text>().text = playerData.usedTraderCards.Count.ToString();
		}
	}

	public void UpdatePlayerInfo() {
		if (textSeatNum != null) {
			// actionNo is zero-based; the seat label is one-based, so actionNo 0 shows "1".
			textSeatNum.text = (playerData.actionNo + 1).ToString();
		}

		if (textPlayerName != null) {
			textPlayerName.text = playerData.nickName;
		}

		if (playerData.skinUrlList != null && playerData.skinUrlList.Count > 0) {
			GetComponent<AsyncImageDownload>().SetAsyncImage(playerData.skinUrlList[0], imageSkin);
		 } 

		if (objectVip != null) {
			objectVip.SetActive(playerData.isvip);
		}

		// Full refresh used by Init. UpdateFinishedState also refreshes the score, so the score
		// text is written twice.
		UpdateFinishedState();
		UpdateScoreInfo();
		UpdateSpices(true);
		UpdateHandTraderCards();
		UpdateUsedTraderCards();
	}

	/// <summary>
	/// Always builds the master-style wrapped card under Content/Center/Cards and appends it to
	/// handTraderCardList, without changing playerData.traderCards.
	/// </summary>
	public Spice_HandTraderCard AddHandTraderCard(int traderCardid) {
		Transform canvas = GameObject.Find("Canvas").transform;
		Transform transCards = transform.Find("Content/Center/Cards");

		GameObject handCardPos = GameObject.Instantiate(Spice_PrefabsManager.Instance().handCardPos);
		handCardPos.transform.SetParent(transCards);
		handCardPos.transform.localScale = Vector3.Scale(handCardPos.transform.localScale, canvas.localScale);
		Spice_HandTraderCard handTraderCard = handCardPos.transform.Find("HandTraderCard").GetComponent<Spice_HandTraderCard>();
		handTraderCard.Init(traderCardid);
		handTraderCardList.Add(handTraderCard);
		return handTraderCard;
	}

	public List<Spice_HandTraderCard> GetHandTraderCardList() {
		return handTraderCardList;
	}

	/// <summary>
	/// Linear search by card ID; returns the first match, or null if none is shown.
	/// </summary>
	public Spice_HandTraderCard GetHandTraderCard(int cardid) {
		Spice_HandTraderCard card = null;
		foreach(var c in handTraderCardList) {
			if (c.GetCardData().ID == cardid) {
				card = c;
				break;
			}
		}
		return card;
	}

	public void Show() {
		gameObject.SetActive(true);
  	}

  	public void Dismiss() {
  		gameObject.SetActive(false);
  	}

	public List<int> GetSelectedCardid() {
		List<int> cardids = new List<int>();
		// Returns an empty list when the panel has no Content/Cards child.
		Transform transCards = transform.Find("Content/Cards");
		if (transCards != null) {
			cardids.AddRange(transCards.GetComponent<Cita_UpdateSelfHandCard>().GetSelectedIds());
		}
		return cardids;
	}

	public Spice_PlayerData GetPlayerData() {
  		return this.playerData;
  	}

  	// 点击出牌面板
	public void OnClickedPanelPlayer() {

	}

  	// 点击宝石回收堆
  	public void OnClickedRecycle() {
  		// Ignored in watch and replay modes. In tutorial mode the click only advances the guide.
  		if (!Spice_Game.Instance().IsRunMode(RunMode.Watch, RunMode.Replay)) {
  			if (Spice_Game.Instance().IsRunMode(RunMode.Tutorial)) {
  				Spice_GameGuide.Instance().OnStepFinish(Spice_GameGuide.GuideStep.STEP_8);
  			} else {
  				// Sends action id 2 only when used cards exist and UpdateHandTraderCardState last
  				// enabled clicks on this panel.
  				if (playerData.usedTraderCards != null && playerData.usedTraderCards.Count > 0 && enableUsedTraderCardClick) {
			  		Spice_ActionData actionData = new Spice_ActionData();
			  		actionData.actionid = 2;
			  		Spice_Game_SendMessage.Instance().SendPlayerActionComplete(actionData);
				}  				
  			}
  		}
	}

	// 计算分数小动画
	public void PlayAnimAddScoreFromSpice() {
		StartCoroutine(AnimAddScoreFromSpiceStart());
	}
	
	/// <summary>
	/// Grows the score group for one second, then spawns a floating "+N" label at
	/// PosAnimAddSpiceScore, adds N to the score, shrinks the group back, and destroys the label
	/// after the 1.5 s rise.
	/// </summary>
	public IEnumerator AnimAddScoreFromSpiceStart()
	{
		Transform cvs = GameObject.Find("Canvas").transform;
		Transform transScoreSet = textScoreNum.transform.parent;
		Transform transStart = this.transform.Find("PosAnimAddSpiceScore");
		transScoreSet.DOScale(1.2f, 1);
		yield return new WaitForSeconds(1);
		GameObject objectAddSpiceScore = GameObject.Instantiate(Spice_PrefabsManager.Instance().animAddSpiceScore);
		objectAddSpiceScore.transform.SetParent(cvs);
		objectAddSpiceScore.transform.position = transStart.position;
		objectAddSpiceScore.transform.localScale = Vector3.Scale(objectAddSpiceScore.transform.localScale, cvs.localScale);
		// Yellow spices do not count toward the points: if GetTotalNum() returns 7 and yellow_num
		// is 3, the score increases by 4.
		int spiceNum = playerData.spiceGroup.GetTotalNum() - playerData.spiceGroup.yellow_num;
		objectAddSpiceScore.GetComponent<Text>().text = "礼物+" + spiceNum + "分"; 
		objectAddSpiceScore.transform.DOMoveY(transStart.position.y + Spice_Tools.TransformToDeviceY(80), 1.5f);

		// Changes playerData.score locally, then redraws; UpdateScoreNum still applies the
		// hide-from-opponents rules.
		playerData.score += spiceNum;
		UpdateScoreNum();

		transScoreSet.DOScale(1f, 1);
		yield return new WaitForSeconds(1.5f);
		GameObject.Destroy(objectAddSpiceScore);
 	}

	public void ShowActionFlag() {
		if (bgActionFlag != null) {
			bgActionFlag.SetActive(Spice_Game.Instance().GetCurrentUserid() == playerData.userid);
		}
	}

	public void DismissSelectedFlag() {
		SetPanelClickEnabale(false, Cita_ClickPanelType.None);
	}

	public void SetHandCardSelectedType(Cita_HandCardSelectedType selectedType) {
		Transform transCards = transform.Find("Content/Cards");
		if (transCards != null) {
			transCards.GetComponent<Cita_UpdateSelfHandCard>().SetSelectedStatus(selectedType);
		}
	}

	public void SetPanelClickEnabale(bool isEanble, Cita_ClickPanelType clickPanelType) {

	}

	public void UpdateSpeakStatus(bool status) {
		if (imageSpeakStatus != null) {
			imageSpeakStatus.gameObject.SetActive(status);
		}
	}

	public bool IsSpeaking() {
		return imageSpeakStatus != null ? imageSpeakStatus.gameObject.activeSelf : false;
	}

	public void UpdatePlayerOfflineStatus(bool isOffline) {
		if (offLine != null) {
			offLine.SetActive(isOffline);
		}
	}

	public void UpdateFinishedState() {
		// Marks the player as finished in the last round once the current action number has
		// reached their actionNo.
		bool isShow = Spice_Game.Instance().IsLastRound() && !(playerData.actionNo > Spice_Game.Instance().GetCurrentActionNo());
		if (objectGameFinish != null) {
			objectGameFinish.SetActive(isShow);
		}

		UpdateScoreNum();
	}

	public void Clicked_Skin() {
		if (!NetManager.Instance().systemConfigData.isOpenGame) {
		}
		// Opens the gift dialog only in online or watch mode, and never for negative user ids.
		if(Spice_Game.Instance().IsRunMode(RunMode.Online, RunMode.Watch)) {  // 回放时不能赠送礼物
			if (playerData.userid < 0) {
				return;
			}
			CommonFunc.ShowGiftDlg("/Canvas", playerData.userid);
		}
	}

	public void StartCountDown(int time) {
		// A non-positive time returns before StopCountDown, so an already running countdown keeps
		// going.
		if(time <= 0) {
			return;
		}
		StopCountDown();

		objectCountDown.SetActive(true);
		actionTimeTotal = time ;

		if (IsInvoking("UpdateDownTimeImage")) {
			CancelInvoke("UpdateDownTimeImage");
		}

		// Ticks every second starting immediately; the method is invoked by its name string, so
		// renaming UpdateDownTimeImage breaks the countdown.
		InvokeRepeating("UpdateDownTimeImage", 0f, 1f);
	}

	public void StopCountDown() {
		actionTimeTotal = 0;
		CancelInvoke("UpdateDownTimeImage");
		if (objectCountDown != null) {
			objectCountDown.SetActive(false);
		}
	}

	/// <summary>
	/// Displays the value first, then decrements. With 12 s the label shows 12, 11, ..., 0 and then
	/// stays at 0 until StopCountDown. Only the master's own panel plays the 10-second and 5-second
	/// warning sounds.
	/// </summary>
	void UpdateDownTimeImage() {
		textCountDown.text =  actionTimeTotal.ToString();
		if (actionTimeTotal > 0) {
			if (Spice_Game.Instance().GetMasterUserid() == playerData.userid) {
				if (actionTimeTotal <= 5) {
					Spice_AudioManager.Instance.PlayGame2AudioSource("music_countdown_5s");
				} else if(actionTimeTotal <= 10) {
					Spice_AudioManager.Instance.PlayGame2AudioSource("music_countdown_10s");
				}
			}
			actionTimeTotal--;
		}
	}
}
