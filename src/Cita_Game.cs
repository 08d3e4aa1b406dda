/*
 * Drives the Citadels table from server messages. ReceiveMessage parses each body once with
 * LitJson and sends it by Cita_MsgCode to methods that update playerDataList and tableData,
 * refresh the seat panels and start the animations. The master is the local user. Only he gets the
 * input panels, and his clicks on role cards, skills and seats become outgoing messages through
 * Cita_Game_SendMessage. A round goes from a new-round message through the role picks to the
 * players' turns. currentUserid names the player whose turn it is and gates the master's skill
 * clicks. Recover rebuilds the same state from one snapshot.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Citadels' hub on "Root": keeps the players, the table and the round, and hands each server
/// message (Cita_MsgCode, its body's fields named by Cita_BodyData) to the panel, animation or data
/// method that answers it. panelPlayerList[0] is the master's seat, the others follow by seat.
/// The role cards of a round lie under Canvas/PanelSelectedHero/Content/Heros: when the server asks
/// the master to pick, a click on a card brings it forward, a second click picks it.
/// </summary>
public class Cita_Game : MonoBehaviour
{
	/// <summary>
	/// Indexed by heroid, so entry 0 is blank for "no role" and roles 1 to 8 map straight to their
	/// names.
	/// </summary>
	public static readonly string[] heroNames = { "", "刺客", "盗贼", "魔术师", "国王", "主教", "商人", "建筑师", "军阀" };

	private const int HERO_NUM = 8;

	private static Cita_Game instance;

	/// <summary>
	/// This field is static, so a mode set through SetRunMode before the scene loads is still in
	/// force when this instance starts.
	/// </summary>
	private static RunMode runMode = RunMode.Online;

	public Cita_ResourceRoot resourceRoot;
	public List<Cita_PanelPlayer> panelPlayerList;
	public Cita_PanelPlayerAction panelPlayerAction;
	public Cita_PanelSelectCoinOrCardAction panelSelectCoinOrCardAction;
	public Cita_PanelSelectCard panelSelectCard;
	public Cita_PanelImplementActionByHero panelImplementActionByHero;
	public Cita_PanelPreviewOrDestroyCard panelPreviewOrDestroyCard;
	public Cita_PanelPlayerAcitonHint panelPlayerAcitonHint;
	public Cita_PanelGameOver panelGameOver;

	public int roundNum;

	private List<Cita_PlayerData> playerDataList = new List<Cita_PlayerData>();
	private Cita_TableData tableData = new Cita_TableData();
	private int currentUserid = -1;
	/// <summary>
	/// objectHeros and heroidsOnCards run in parallel by card index. Awake fills both with HERO_NUM
	/// entries.
	/// </summary>
	private GameObject[] objectHeros = new GameObject[HERO_NUM];
	private List<int> heroidsOnCards = new List<int>();		// the role each card shows while the master picks, 0 for none
	/// <summary>
	/// -1 means no card of the row is in front.
	/// </summary>
	private int selectedHeroIndex = -1;
	/// <summary>
	/// This is read by SetPanelPlayerHight, so OnClickedSkill sets it before lighting the seats.
	/// </summary>
	private Cita_ClickPanelType pickPanelType = Cita_ClickPanelType.None;

	public static Cita_Game Instance()
	{
		return instance;
	}

	public static void SetRunMode(RunMode mode)
	{
		runMode = mode;
	}

	public bool IsRunMode(params RunMode[] modes)
	{
		return System.Array.IndexOf(modes, runMode) >= 0;
	}

	private void Awake()
	{
		// The instance is set before anything else, because the animations and panels reach this
		// object through Instance().
		instance = this;
		Cita_CardHelper.Instance().InitCards();
		Transform heros = GameObject.Find("Canvas/PanelSelectedHero/Content/Heros").transform;
		for (int i = 0; i < HERO_NUM; i++)
		{
			objectHeros[i] = heros.GetChild(i).gameObject;
			objectHeros[i].SetActive(false);
			// A zero for each card keeps heroidsOnCards the same length as objectHeros. The later
			// code only assigns by index.
			heroidsOnCards.Add(0);
		}
		foreach (Cita_PanelPlayer panel in panelPlayerList)
		{
			panel.gameObject.SetActive(false);
		}
		panelPlayerAction.Dismiss();
		panelSelectCoinOrCardAction.Dismiss();
		panelSelectCard.Dismiss();
		panelImplementActionByHero.Dismiss();
		panelPreviewOrDestroyCard.Dismiss();
		panelPlayerAcitonHint.Dismiss();
		panelGameOver.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		// The static reference is cleared only if it still points here, so a newer instance that
		// is already registered is kept.
		if (instance == this)
		{
			instance = null;
		}
	}

	public Cita_TableData GetTableData()
	{
		return tableData;
	}

	public Cita_PlayerData GetPlayerDataByUserid(int userid)
	{
		return playerDataList.Find(p => p.userid == userid);
	}

	public Cita_PanelPlayer GetPanelPlayerByUserid(int userid)
	{
		// Panels with no player data are skipped, so a panel that InitPlayers hid never matches.
		return panelPlayerList.Find(p => p.GetPlayerData() != null && p.GetPlayerData().userid == userid);
	}

	public int GetMasterUserid()
	{
		return NetManager.Instance().userData.userid;
	}

	public int GetCurrentUserid()
	{
		return currentUserid;
	}

	/// <summary>
	/// Lights the other players' seats for the master to pick one (the General's target); off puts
	/// every seat back.
	/// </summary>
	public void SetPanelPlayerHight(bool isHight)
	{
		foreach (Cita_PanelPlayer panel in panelPlayerList)
		{
			Cita_PlayerData playerData = panel.GetPlayerData();
			// A seat is lit only when highlighting is on and the seat holds a player who is not
			// the master. Every other seat gets None, which turns the pick mode off.
			bool enable = isHight && playerData != null && playerData.userid != GetMasterUserid();
			panel.SetPanelClickEnabale(enable, enable ? pickPanelType : Cita_ClickPanelType.None);
		}
	}

	public void ReceiveMessage(MessageBaseBean msg)
	{
		JsonData body = string.IsNullOrEmpty(msg.body) ? new JsonData() : JsonMapper.ToObject(msg.body);
		switch (msg.code)
		{
			case Cita_MsgCode.CODE_INIT_PLAYERS_DATA:
				InitPlayers(To<List<Cita_PlayerData>>(body, Cita_BodyData.playerDatas));
				break;
			case Cita_MsgCode.CODE_INIT_NEW_ROUND:
				InitNewRound(body);
				break;
			case Cita_MsgCode.CODE_SELECT_HERO_ROLE_START:
				SelectHeroRoleStart(body);
				break;
			case Cita_MsgCode.CODE_SELECT_HERO_ROLE_COMPLETE:
				// isLast may be missing from the body, and then it counts as false.
				SelectHeroRoleComplete((int)body[Cita_BodyData.userid], (int)body[Cita_BodyData.heroid], body.Keys.Contains(Cita_BodyData.isLast) && (bool)body[Cita_BodyData.isLast]);
				break;
			case Cita_MsgCode.CODE_PLAYER_ACTION_START:
				PlayerActionStart((int)body[Cita_BodyData.userid], (int)body[Cita_BodyData.heroid]);
				break;
			case Cita_MsgCode.CODE_PLAYER_ACTION_COMPLETE:
				PlayerActionComplete((int)body[Cita_BodyData.userid]);
				break;
			case Cita_MsgCode.CODE_PLAYER_ACTION_PICK_COIN:
				// The coins are added here before OnPickFinish refreshes the panel, so the seat
				// shows the new total.
				GetPlayerDataByUserid((int)body[Cita_BodyData.userid]).coin += (int)body[Cita_BodyData.goldnum];
				OnPickFinish((int)body[Cita_BodyData.userid]);
				break;
			case Cita_MsgCode.CODE_PLAYER_ACTION_PICK_CARD_ASKFOR:
				// The card choice is broadcast, but only the master opens the panel, and only when
				// he is the one picking.
				if ((int)body[Cita_BodyData.userid] == GetMasterUserid())
				{
					panelSelectCard.Show(To<List<int>>(body, Cita_BodyData.cardids));
				}
				break;
			case Cita_MsgCode.CODE_PLAYER_ACTION_PICK_CARD_COMPLETE:
				GetPlayerDataByUserid((int)body[Cita_BodyData.userid]).cards.Add((int)body[Cita_BodyData.cardid]);
				OnPickFinish((int)body[Cita_BodyData.userid]);
				break;
			case Cita_MsgCode.CODE_PLAYER_ACTION_BUILD_CARD:
				BuildCard((int)body[Cita_BodyData.userid], (int)body[Cita_BodyData.cardid]);
				break;
			case Cita_MsgCode.CODE_PLAYER_ACTION_USE_SKILL:
				// When there is no skillresult, an empty result is used, so UseSkill can always
				// read its coins and cards.
				UseSkill((int)body[Cita_BodyData.userid], To<Cita_SkillData>(body, Cita_BodyData.skilldata),
					body.Keys.Contains(Cita_BodyData.skillresult) ? To<Cita_SkillResult>(body, Cita_BodyData.skillresult) : new Cita_SkillResult());
				break;
			case Cita_MsgCode.CODE_GAME_OVER:
				panelPlayerAction.Dismiss();
				panelPlayerAcitonHint.Dismiss();
				panelGameOver.Show(To<List<Cita_GameOverPlayerResult>>(body, Cita_BodyData.gameOver));
				break;
			case Cita_MsgCode.CODE_DATA_SYNC:
				Recover(To<Cita_GameRecoverData>(body, Cita_BodyData.gameRecoverData));
				break;
			case Cita_MsgCode.CODE_PLAYER_DATA_ERROR:
				// On a data error the whole state is asked for again. The reply then goes through
				// Recover.
				NetManager.Instance().RequestDataSyn();
				break;
		}
	}

	private static T To<T>(JsonData body, string key)
	{
		// Serialises the sub-node back to JSON and maps it onto T, so a nested object or list gets
		// a typed copy.
		return JsonMapper.ToObject<T>(body[key].ToJson());
	}

	private void InitPlayers(List<Cita_PlayerData> players)
	{
		playerDataList = players;
		// The master first, then the others in seat order after him.
		int masterIndex = System.Math.Max(0, players.FindIndex(p => p.userid == GetMasterUserid()));
		for (int i = 0; i < panelPlayerList.Count; i++)
		{
			if (i < players.Count)
			{
				panelPlayerList[i].Init(players[(masterIndex + i) % players.Count]);
			}
			else
			{
				// Panels with no player are hidden, so GetPanelPlayerByUserid never finds them.
				panelPlayerList[i].gameObject.SetActive(false);
			}
		}
		Cita_AudioManager.Instance.PlayBackGroundSound();
	}

	private void InitNewRound(JsonData body)
	{
		// Each new round only adds one. Recover sets the count directly.
		roundNum++;
		tableData.InitTableData();
		tableData.heroRoles = To<List<int>>(body, Cita_BodyData.heroRoles);
		tableData.hideHeroRoles = To<List<int>>(body, Cita_BodyData.hideHeroRoles);
		tableData.showHeroRoles = To<List<int>>(body, Cita_BodyData.showHeroRoles);
		foreach (Cita_PlayerData playerData in playerDataList)
		{
			playerData.heroid = Cita_HeroRole.None;
			playerData.isHeroAppear = false;
			// Sprite 0 is shown for every seat until a role is revealed again.
			GetPanelPlayerByUserid(playerData.userid).GetHeroImage().sprite = Cita_SpriteManager.Instance().GetHeroSprite(0);
			GetPanelPlayerByUserid(playerData.userid).UpdatePlayerInfo();
		}
		Transform cvs = GameObject.Find("Canvas").transform;
		cvs.Find("PanelTable").GetComponent<Cita_PanelTable>().ClearAbandonHeros();
		cvs.Find("PanelSelectedHero").gameObject.SetActive(true);
		cvs.Find("PanelSelectedHero/Content/Heros").GetComponent<GridLayoutGroup>().enabled = true;
		// The front card and the role shown on each card are reset, so clicks do nothing until
		// SelectHeroRoleStart fills them.
		selectedHeroIndex = -1;
		for (int i = 0; i < HERO_NUM; i++)
		{
			heroidsOnCards[i] = 0;
			objectHeros[i].transform.localScale = Vector3.one;
			objectHeros[i].transform.Find("Name").GetComponent<Text>().text = "";
		}
		panelPlayerAcitonHint.Show("第" + roundNum + "轮");
		new Cita_AnimPlaceHero(this, objectHeros, null).Play();
	}

	private void SelectHeroRoleStart(JsonData body)
	{
		int userid = (int)body[Cita_BodyData.userid];
		// The list of roles still open is replaced only when the message carries one. Otherwise
		// the list that SelectHeroRoleComplete has been shrinking is kept.
		if (body.Keys.Contains(Cita_BodyData.heroRoles))
		{
			tableData.heroRoles = To<List<int>>(body, Cita_BodyData.heroRoles);
		}
		panelPlayerAcitonHint.ShowSelectHero(GetPlayerDataByUserid(userid).nickName, "正在选择角色");
		// Other players only see the hint. Their cards stay blank and cannot be clicked.
		if (userid != GetMasterUserid())
		{
			return;
		}
		// The cards left in the row show the roles the master may pick.
		int k = 0;
		for (int i = 0; i < HERO_NUM; i++)
		{
			// k walks through the open roles over the active cards in order, and hidden cards get
			// 0. For example, if card 1 is hidden and the roles are [2,4,5], then cards 0, 2 and 3
			// show 2, 4 and 5.
			heroidsOnCards[i] = objectHeros[i].activeSelf && k < tableData.heroRoles.Count ? tableData.heroRoles[k++] : 0;
			if (heroidsOnCards[i] > 0)
			{
				objectHeros[i].transform.Find("Image").GetComponent<Image>().sprite = Cita_SpriteManager.Instance().GetHeroSprite(heroidsOnCards[i]);
				objectHeros[i].transform.Find("Name").GetComponent<Text>().text = heroNames[heroidsOnCards[i]];
			}
		}
	}

	/// <summary>
	/// The master clicks a role card of the row: the first click brings it forward, a click on the
	/// card in front picks it.
	/// </summary>
	public void OnClickedHero(int index)
	{
		// A card showing 0 (hidden, not the master's pick, or already sent) cannot be clicked.
		if (!IsRunMode(RunMode.Online, RunMode.Single) || heroidsOnCards[index] <= 0)
		{
			return;
		}
		if (index == selectedHeroIndex)
		{
			// The second click on the card in front sends the pick. All cards are set to 0 at
			// once, so more clicks are ignored until the server answers.
			Cita_Game_SendMessage.Instance().SendSelectHeroRoleComplete(heroidsOnCards[index]);
			for (int i = 0; i < HERO_NUM; i++)
			{
				heroidsOnCards[i] = 0;
			}
			return;
		}
		// The animation gets the previous front card (-1 on the first click) and the new one.
		new Cita_AnimTableHeros(this, objectHeros, selectedHeroIndex, index, null).Play();
		selectedHeroIndex = index;
	}

	private void SelectHeroRoleComplete(int userid, int heroid, bool isLast)
	{
		// The role leaves the open list and joins the picked list, so the next SelectHeroRoleStart
		// offers only the roles that are left.
		tableData.heroRoles.Remove(heroid);
		tableData.selectedHeroRoles.Add(heroid);
		GetPlayerDataByUserid(userid).heroid = heroid;
		// The picked card leaves the row: the master's own (the one in front once he has sent it), or the last one for another's pick.
		int index = heroidsOnCards.IndexOf(heroid);
		if (index < 0 && userid == GetMasterUserid())
		{
			index = selectedHeroIndex;
		}
		if (index < 0 || !objectHeros[index].activeSelf)
		{
			index = System.Array.FindLastIndex(objectHeros, o => o.activeSelf);
		}
		// If no card is active, the flight starts from Vector3.zero.
		Vector3 startPosition = index >= 0 ? objectHeros[index].transform.position : Vector3.zero;
		for (int i = 0; i < HERO_NUM; i++)
		{
			// Every card is scaled back and set to 0, so the row goes back to idle until the next
			// pick.
			objectHeros[i].transform.localScale = Vector3.one;
			heroidsOnCards[i] = 0;
		}
		selectedHeroIndex = -1;
		if (index >= 0)
		{
			objectHeros[index].SetActive(false);
		}
		Cita_PanelPlayer panel = GetPanelPlayerByUserid(userid);
		// Flies the card to the picker's seat. OnSelectedHeroAnimFinish runs when it lands.
		new Cita_AnimSelectedHero(this, userid, heroid, isLast, startPosition, panel.GetHeroImage().transform.position, OnSelectedHeroAnimFinish).Play();
	}

	private void OnSelectedHeroAnimFinish(int userid, int heroid, bool islast)
	{
		Cita_PanelPlayer panel = GetPanelPlayerByUserid(userid);
		panel.UpdatePlayerInfo();
		// Only the master's own seat shows its role at this point. The others stay face down until
		// PlayerActionStart turns them over.
		if (userid == GetMasterUserid())
		{
			panel.GetHeroImage().sprite = Cita_SpriteManager.Instance().GetHeroSprite(heroid);
		}
		// The last pick closes the role row and the hint.
		if (islast)
		{
			GameObject.Find("Canvas").transform.Find("PanelSelectedHero").gameObject.SetActive(false);
			panelPlayerAcitonHint.Dismiss();
		}
	}

	private void PlayerActionStart(int userid, int heroid)
	{
		// This must be set before the master's skill clicks, because OnClickedSkill rejects them
		// for anyone else.
		currentUserid = userid;
		Cita_PlayerData playerData = GetPlayerDataByUserid(userid);
		playerData.ResetHeroInfo(heroid, true);
		Cita_PanelPlayer panel = GetPanelPlayerByUserid(userid);
		panel.UpdatePlayerInfo();
		Cita_AudioManager.Instance.PlaySoundHeroAciton(heroid);
		new Cita_AnimTurnHero(this, heroid, panel.GetHeroImage(), null).Play();
		panelPlayerAcitonHint.ShowAction(heroNames[heroid], playerData.nickName, "正在行动");
		if (userid == GetMasterUserid())
		{
			// The master's bar opens with the coin or card pick enabled and the end-turn button
			// disabled.
			ShowPlayerAction(false);
			panel.SetHandCardSelectedType(Cita_HandCardSelectedType.Type_Build);
		}
	}

	// The master's turn bar, before his pick of coins or a card or past it.
	private void ShowPlayerAction(bool picked)
	{
		panelPlayerAction.Show();
		panelPlayerAction.SetBtnCoinOrCardClickEnable(!picked);
		panelPlayerAction.SetBtnBuildCardClickEnable(true);
		// End turn is enabled only once the pick is done, which is the opposite of the coin or
		// card button.
		panelPlayerAction.SetBtnActionStopClickEnable(picked);
	}

	private void PlayerActionComplete(int userid)
	{
		Cita_PanelPlayer panel = GetPanelPlayerByUserid(userid);
		panel.UpdatePlayerInfo();
		// Only the master has input panels to close.
		if (userid == GetMasterUserid())
		{
			panelPlayerAction.Dismiss();
			panelImplementActionByHero.Dismiss();
			panelPreviewOrDestroyCard.Dismiss();
			SetPanelPlayerHight(false);
		}
		panelPlayerAcitonHint.Dismiss();
	}

	// Coins or a card taken: the turn's pick is over, the master may now end his turn.
	private void OnPickFinish(int userid)
	{
		GetPanelPlayerByUserid(userid).UpdatePlayerInfo();
		if (userid == GetMasterUserid())
		{
			panelPlayerAction.SetBtnCoinOrCardClickEnable(false);
			panelPlayerAction.SetBtnActionStopClickEnable(true);
		}
	}

	// The building's cost is paid (the Factory takes 1 off a special one) and scores its cost.
	private void BuildCard(int userid, int cardid)
	{
		Cita_PlayerData playerData = GetPlayerDataByUserid(userid);
		Cita_CardData cardData = Cita_CardHelper.Instance().GetCardDataByID(cardid);
		playerData.cards.Remove(cardid);
		// A special building costs one less when the Factory card is already built. A cost of 5
		// takes 4 coins, but the score animation still adds the full 5.
		playerData.coin -= cardData.type == Cita_CardType.Special && playerData.buildCards.Contains(Cita_UniqueCardID.GongChang) ? cardData.cost - 1 : cardData.cost;
		playerData.buildCards.Add(cardid);
		playerData.buildNum--;
		// When the seat has no builds left this turn, the master's build button is disabled.
		if (userid == GetMasterUserid() && playerData.buildNum <= 0)
		{
			panelPlayerAction.SetBtnBuildCardClickEnable(false);
		}
		new Cita_AnimScoreChange(this, userid, cardData.cost, null).Play();
	}

	private void UseSkill(int userid, Cita_SkillData skillData, Cita_SkillResult skillResult)
	{
		Cita_PlayerData playerData = GetPlayerDataByUserid(userid);
		// Skill flags are keyed by the skill id as a string. The flag is set in whichever
		// dictionary holds it, so a skill can be marked from a hero or from a building.
		string key = skillData.skillid.ToString();
		if (playerData.skill.ContainsKey(key))
		{
			playerData.skill[key] = true;
		}
		if (playerData.cardSkill.ContainsKey(key))
		{
			playerData.cardSkill[key] = true;
		}
		playerData.coin += skillResult.coin;
		Cita_AudioManager.Instance.PlaySoundHeroSkill(skillData.skillid);
		switch (skillData.skillid)
		{
			case Cita_Skill.Hero_Kill:
				tableData.killheroId = skillData.targetHeroid;
				break;
			case Cita_Skill.Hero_Steal:
				tableData.stealheroId = skillData.targetHeroid;
				break;
			case Cita_Skill.Hero_ResetCards:
				// Only the given cards are removed here. The replacements come in
				// skillResult.cards and are added after the switch.
				skillData.cards.ForEach(c => playerData.cards.Remove(c));
				break;
			case Cita_Skill.Card_ShiYanShi:
				skillData.abandonCards.ForEach(c => playerData.cards.Remove(c));
				break;
			case Cita_Skill.Hero_ExchangeCards:
				Cita_PlayerData target = GetPlayerDataByUserid(skillData.targetUserid);
				// The two hands are swapped as list references, so no cards are copied.
				List<int> cards = playerData.cards;
				playerData.cards = target.cards;
				target.cards = cards;
				GetPanelPlayerByUserid(target.userid).UpdatePlayerInfo();
				break;
			case Cita_Skill.Hero_DestroyCard1:
				Cita_PlayerData owner = GetPlayerDataByUserid(skillData.targetUserid);
				int cost = Cita_CardHelper.Instance().GetCardDataByID(skillData.destroyCardid).cost;
				owner.buildCards.Remove(skillData.destroyCardid);
				// The destroyer pays one less than the building cost. For a cost of 3 he pays 2
				// coins, and the owner's score drops by 3.
				playerData.coin -= cost - 1;
				new Cita_AnimScoreChange(this, owner.userid, -cost, null).Play();
				break;
		}
		// This runs after the switch, so after an exchange any cards in the result go into the
		// swapped hand.
		playerData.cards.AddRange(skillResult.cards);
		GetPanelPlayerByUserid(userid).UpdatePlayerInfo();
	}

	/// <summary>
	/// The master clicks one of his unused skills: a target is asked for where the skill needs one
	/// (a role, a seat or hand cards), the others are sent at once.
	/// </summary>
	public void OnClickedSkill(int skillid)
	{
		// Only the master can use skills, in a mode that accepts input and during his own turn.
		if (!IsRunMode(RunMode.Online, RunMode.Single) || currentUserid != GetMasterUserid())
		{
			return;
		}
		switch (skillid)
		{
			case Cita_Skill.Hero_Kill:
				panelImplementActionByHero.ShowPlayerKillHero();
				break;
			case Cita_Skill.Hero_Steal:
				panelImplementActionByHero.ShowPlayerStealHero();
				break;
			case Cita_Skill.Hero_ResetCards:
			case Cita_Skill.Card_ShiYanShi:
				// The bar's buttons are saved before it switches to choosing cards from his hand.
				panelPlayerAction.SavaMainButtonStatus();
				panelPlayerAction.Show(skillid == Cita_Skill.Hero_ResetCards ? Cita_PlayerActionType.ActionReset : Cita_PlayerActionType.ActionAbandonCard);
				panelPlayerList[0].SetHandCardSelectedType(Cita_HandCardSelectedType.Type_Reset);
				break;
			case Cita_Skill.Hero_ExchangeCards:
			case Cita_Skill.Hero_DestroyCard1:
				// The mode is set first because SetPanelPlayerHight reads pickPanelType when it
				// lights the seats.
				pickPanelType = skillid == Cita_Skill.Hero_ExchangeCards ? Cita_ClickPanelType.Exchange : Cita_ClickPanelType.Destroy;
				SetPanelPlayerHight(true);
				break;
			default:
				Cita_Game_SendMessage.Instance().SendPlayerActionUseSkill(new Cita_SkillData(skillid));
				break;
		}
	}

	/// <summary>
	/// A click on a seat: a lit seat is the target of the skill the master picked; any other shows
	/// the player's buildings.
	/// </summary>
	public void OnClickedPanelPlayer(int userid, Cita_ClickPanelType clickPanelType)
	{
		Cita_PlayerData playerData = GetPlayerDataByUserid(userid);
		switch (clickPanelType)
		{
			case Cita_ClickPanelType.Destroy:
				// Destroy only opens the target's buildings. The choice of building is made in
				// that panel.
				panelPreviewOrDestroyCard.ShowDestroyCards(playerData.buildCards, userid);
				break;
			case Cita_ClickPanelType.Exchange:
				Cita_SkillData skillData = new Cita_SkillData(Cita_Skill.Hero_ExchangeCards);
				skillData.targetUserid = userid;
				// Exchange is sent at once with the clicked seat as target, and the seats are
				// turned off again.
				Cita_Game_SendMessage.Instance().SendPlayerActionUseSkill(skillData);
				SetPanelPlayerHight(false);
				break;
			default:
				panelPreviewOrDestroyCard.ShowPreviewBuildedCards(playerData.buildCards);
				break;
		}
	}

	/// <summary>
	/// The game as it stands, after a reconnection or for a spectator.
	/// </summary>
	private void Recover(Cita_GameRecoverData recoverData)
	{
		roundNum = recoverData.roundNum;
		// A snapshot without table data starts from an empty table.
		tableData = recoverData.tableData ?? new Cita_TableData();
		// This rebuilds the seat order around the master and plays the background sound again.
		InitPlayers(recoverData.playerDataList);
		currentUserid = recoverData.currentPlayerId;
		// Codes at or past CODE_PLAYER_ACTION_START mean the snapshot was taken during a turn, and
		// only the master's own turn reopens his bar.
		if (recoverData.currentPlayerId == GetMasterUserid() && recoverData.nowMsgCode >= Cita_MsgCode.CODE_PLAYER_ACTION_START)
		{
			// The pick counts as done unless the snapshot is at the turn start or at the card
			// choice.
			ShowPlayerAction(recoverData.nowMsgCode != Cita_MsgCode.CODE_PLAYER_ACTION_START && recoverData.nowMsgCode != Cita_MsgCode.CODE_PLAYER_ACTION_PICK_CARD_ASKFOR);
			// If the snapshot was taken while he was choosing a card, the choice is offered again
			// with the cards the snapshot holds.
			if (recoverData.nowMsgCode == Cita_MsgCode.CODE_PLAYER_ACTION_PICK_CARD_ASKFOR && recoverData.forPickCardList != null)
			{
				panelSelectCard.Show(recoverData.forPickCardList);
			}
		}
	}
}
