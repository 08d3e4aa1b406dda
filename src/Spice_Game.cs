/*
 * Every server message enters through ReceiveMessage, which parses its JSON body and switches on
 * the code. Each handler first updates the shared playerDataList and tableData, then tells every
 * seat panel about the change, and last shows or hides the spice panel, the robot choice or the
 * hint banner. PlayerActionStart records currentUserid, which GetCurrentUserid and
 * GetCurrentActionNo read later. GameOver sets isGameOver. A single-player game builds its players
 * in Start, while an online game gets them from CODE_INIT_PLAYERS_DATA or CODE_DATA_SYNC.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spice Road's hub on "Root": keeps the players and the table and hands each server message
/// (Spice_MsgCode, its body's fields named by Spice_BodyData) to the seat panels, the spice-return
/// panel and animation, the robot choice and the hint banner. panelPlayerList[0] is the master's
/// seat, the others follow by seat. Played alone, the table is set up here from the catalogue.
/// </summary>
public class Spice_Game : MonoBehaviour
{
	/// <summary>
	/// Awake sets this field. Instance() returns null before Awake runs and after OnDestroy runs.
	/// </summary>
	private static Spice_Game instance;

	public RunMode mode = RunMode.Online;

	public List<Spice_PanelPlayer> panelPlayerList;
	public Spice_PanelSpice panelSpice;
	public Spice_PanelSelectRobot panelSelectRobot;
	public Spice_PanelPlayerAcitonHint panelPlayerAcitonHint;

	private List<Spice_PlayerData> playerDataList = new List<Spice_PlayerData>();
	private Spice_TableData tableData = new Spice_TableData();
	private int currentUserid = -1;
	private bool isGameOver;

	public static Spice_Game Instance()
	{
		return instance;
	}

	/// <summary>
	/// Returns true when the current mode is among those passed, and false when none are passed.
	/// </summary>
	public bool IsRunMode(params RunMode[] modes)
	{
		return System.Array.IndexOf(modes, mode) >= 0;
	}

	private void Awake()
	{
		instance = this;
		// The card catalogue must be loaded before InitLocalTable or PlayerActionComplete read
		// card data.
		Spice_CardHelper.Instance().InitCards();
		panelSpice.Dismiss();
		panelSelectRobot.Dismiss();
		panelPlayerAcitonHint.Dismiss();
	}

	private void Start()
	{
		if (IsRunMode(RunMode.Single))
		{
			InitLocalTable();
		}
		else
		{
			RefreshOnlineGamePlayers();
		}
	}

	private void OnDestroy()
	{
		// Cleared only if it still points here, so a newer Spice_Game that has already taken the
		// field keeps it.
		if (instance == this)
		{
			instance = null;
		}
	}

	public int GetMasterUserid()
	{
		return NetManager.Instance().userData.userid;
	}

	public int GetCurrentUserid()
	{
		return currentUserid;
	}

	public Spice_PanelPlayer GetPanelPlayerByUserid(int userid)
	{
		// Seats without player data are skipped. If no seat holds the userid, the result is null.
		return panelPlayerList.Find(p => p.GetPlayerData() != null && p.GetPlayerData().userid == userid);
	}

	public Spice_PlayerData GetPlayerDataByUserid(int userid)
	{
		return playerDataList.Find(p => p.userid == userid);
	}

	public List<Spice_PlayerData> GetPlayerDataList()
	{
		return playerDataList;
	}

	public Spice_TableData GetTableData()
	{
		return tableData;
	}

	/// <summary>
	/// The last round: a player holds the score cards that end the game (6 with two or three
	/// players, else 5).
	/// </summary>
	public bool IsLastRound()
	{
		// Example: with 3 players the limit is 6 cards; with 4 players it is 5.
		int maxCardNum = playerDataList.Count == 2 || playerDataList.Count == 3 ? 6 : 5;
		return playerDataList.Exists(p => p.scoreCards.Count >= maxCardNum);
	}

	public int GetCurrentActionNo()
	{
		Spice_PlayerData playerData = GetPlayerDataByUserid(currentUserid);
		// Gives -1 while currentUserid is still -1 or belongs to no known player.
		return playerData != null ? playerData.actionNo : -1;
	}

	public bool IsGameOver()
	{
		return isGameOver;
	}

	/// <summary>
	/// Before the game the seats show the room's members.
	/// </summary>
	public void RefreshOnlineGamePlayers()
	{
		List<RoomMemberData> members = NetManager.Instance().userData.roomMemberDataList;
		// If the master is not among the members, FindIndex gives -1, which is raised to 0.
		// Example: members [A,B,C] with master B gives panels B, C, A.
		int masterIndex = System.Math.Max(0, members.FindIndex(m => m.userid == GetMasterUserid()));
		for (int i = 0; i < panelPlayerList.Count; i++)
		{
			Spice_PanelPlayer panel = panelPlayerList[i];
			if (panel.GetPlayerData() == null)
			{
				// Panels beyond the member count are hidden and get null.
				panel.gameObject.SetActive(i < members.Count);
				panel.InitPreforeGame(i < members.Count ? members[(masterIndex + i) % members.Count] : null);
			}
			else
			{
				// A panel that already holds game data only has its offline flag refreshed.
				RoomMemberData member = members.Find(m => m.userid == panel.GetPlayerData().userid);
				panel.UpdatePlayerOfflineStatus(member != null && member.offLine);
			}
		}
	}

	// The room's members at a table dealt from the catalogue, each with one of each starting card.
	private void InitLocalTable()
	{
		List<RoomMemberData> members = NetManager.Instance().userData.roomMemberDataList;
		tableData.InitData(members.Count);
		// Works on a copy, so the Remove calls below leave the helper's list untouched.
		List<int> originCards = new List<int>(Spice_CardHelper.Instance().GetOriginTraderCards());
		List<Spice_PlayerData> players = new List<Spice_PlayerData>();
		for (int i = 0; i < members.Count; i++)
		{
			Spice_PlayerData playerData = new Spice_PlayerData();
			playerData.userid = members[i].userid;
			playerData.nickName = members[i].nickName;
			playerData.skinUrlList = members[i].skinUrlList;
			playerData.isvip = members[i].isvip;
			playerData.seatNum = members[i].seatNum;
			playerData.actionNo = i;
			// Loops over a snapshot because originCards shrinks inside the loop. Example:
			// [1,1,2,2] with two players gives the first player 1 and 2 and leaves [1,2] for the
			// second.
			foreach (int origin in new List<int>(originCards))
			{
				if (!playerData.traderCards.Contains(origin))
				{
					playerData.traderCards.Add(origin);
					originCards.Remove(origin);
				}
			}
			players.Add(playerData);
		}
		InitPlayers(players);
	}

	public void ReceiveMessage(MessageBaseBean msg)
	{
		// A missing body becomes an empty JsonData, so the Keys checks below still work.
		JsonData body = string.IsNullOrEmpty(msg.body) ? new JsonData() : JsonMapper.ToObject(msg.body);
		switch (msg.code)
		{
			case Spice_MsgCode.CODE_INIT_PLAYERS_DATA:
				// The table is replaced only when the body carries one; otherwise the current
				// table stays.
				if (body.Keys.Contains(Spice_BodyData.tableData))
				{
					tableData = To<Spice_TableData>(body, Spice_BodyData.tableData);
				}
				InitPlayers(To<List<Spice_PlayerData>>(body, Spice_BodyData.playerDatas));
				break;
			case Spice_MsgCode.CODE_PLAYER_ACTION_START:
				PlayerActionStart((int)body[Spice_BodyData.userid], Timeout(body));
				break;
			case Spice_MsgCode.CODE_PLAYER_ACTION_COMPLETE:
				PlayerActionComplete((int)body[Spice_BodyData.userid], To<Spice_ActionData>(body, Spice_BodyData.actionData), body);
				break;
			case Spice_MsgCode.CODE_PLAYER_SEND_BACK_SPICE_START:
				SendbackSpiceStart((int)body[Spice_BodyData.userid], Timeout(body));
				break;
			case Spice_MsgCode.CODE_PLAYER_SEND_BACK_SPICE_COMPLETE:
				SendbackSpiceComplete((int)body[Spice_BodyData.userid], To<Spice_SpiceGroup>(body, Spice_BodyData.spiceGroup));
				break;
			case Spice_MsgCode.CODE_SELECT_ROBOT_START:
				// The panel gets null when the body lists no robot items.
				panelSelectRobot.Show(body.Keys.Contains(Spice_BodyData.selectRobotItems) ? To<List<Spice_SelectRobotItem>>(body, Spice_BodyData.selectRobotItems) : null);
				break;
			case Spice_MsgCode.CODE_SELECT_ROBOT_COMPLETE:
				panelSelectRobot.Dismiss();
				break;
			case Spice_MsgCode.CODE_GAME_OVER:
				GameOver();
				break;
			case Spice_MsgCode.CODE_DATA_SYNC:
				Recover(To<Spice_GameRecoverData>(body, Spice_BodyData.gameRecoverData));
				break;
			case Spice_MsgCode.CODE_PLAYER_DATA_ERROR:
				// Asks the server for a full sync, which comes back as CODE_DATA_SYNC and goes to
				// Recover.
				NetManager.Instance().RequestDataSyn();
				break;
		}
	}

	private static T To<T>(JsonData body, string key)
	{
		// Serialises the sub-node back to JSON and maps that text onto T.
		return JsonMapper.ToObject<T>(body[key].ToJson());
	}

	private static int Timeout(JsonData body)
	{
		// Gives 0 when the body has no timeout.
		return body.Keys.Contains(Spice_BodyData.timeout) ? (int)body[Spice_BodyData.timeout] : 0;
	}

	private void InitPlayers(List<Spice_PlayerData> players)
	{
		// The list is stored as given, and the panels are handed these same objects. Later changes
		// made in place therefore show on the panels after UpdatePlayerInfo.
		playerDataList = players;
		// Uses the same rotation as RefreshOnlineGamePlayers, so panelPlayerList[0] shows the
		// master.
		int masterIndex = System.Math.Max(0, players.FindIndex(p => p.userid == GetMasterUserid()));
		for (int i = 0; i < panelPlayerList.Count; i++)
		{
			panelPlayerList[i].gameObject.SetActive(i < players.Count);
			if (i < players.Count)
			{
				panelPlayerList[i].Init(players[(masterIndex + i) % players.Count]);
			}
		}
		Spice_AudioManager.Instance.PlayBackGroundSound();
	}

	private void UpdatePanels()
	{
		foreach (Spice_PlayerData playerData in playerDataList)
		{
			GetPanelPlayerByUserid(playerData.userid).UpdatePlayerInfo();
		}
	}

	private void PlayerActionStart(int userid, int timeout)
	{
		// GetCurrentUserid and GetCurrentActionNo read this value.
		currentUserid = userid;
		foreach (Spice_PlayerData playerData in playerDataList)
		{
			GetPanelPlayerByUserid(playerData.userid).UpdatePanelToStartAction(userid, timeout);
		}
		panelPlayerAcitonHint.ShowAction(GetPlayerDataByUserid(userid).nickName, "正在行动");
	}

	/// <summary>
	/// The turn's action on the player and the table; the players and the table the body holds, if
	/// any, are the server's word.
	/// </summary>
	private void PlayerActionComplete(int userid, Spice_ActionData actionData, JsonData body)
	{
		Spice_PlayerData playerData = GetPlayerDataByUserid(userid);
		// The action is applied locally first. If the body also carries player data, that data
		// overwrites the result below.
		switch (actionData.actionid)
		{
			case Spice_MsgAction.ACTION_DISCARD_TRADER_CARD:
				playerData.traderCards.Remove(actionData.cardid);
				playerData.usedTraderCards.Add(actionData.cardid);
				break;
			case Spice_MsgAction.ACTION_PICK_TRADER_CARD:
				playerData.traderCards.Add(actionData.cardid);
				tableData.TakeTurnTraderCard(actionData.cardid);
				Spice_AudioManager.Instance.PlayCartoonClickTraderCardAudio();
				break;
			case Spice_MsgAction.ACTION_RECYCLE_TRADER_CARD:
				playerData.traderCards.AddRange(playerData.usedTraderCards);
				playerData.usedTraderCards.Clear();
				break;
			case Spice_MsgAction.ACTION_PICK_SCORE_CARD:
				playerData.scoreCards.Add(actionData.cardid);
				// A score card's content2 is parsed as its points, for example "12" adds 12 to
				// score.
				playerData.score += int.Parse(Spice_CardHelper.Instance().GetCardDataByID(actionData.cardid).content2);
				tableData.TakeTurnScoreCard(actionData.cardid);
				Spice_AudioManager.Instance.PlayCartoonGetScoreCardAudio();
				break;
		}
		if (body.Keys.Contains(Spice_BodyData.playerDatas))
		{
			// Copied into the seats' own data, which the panels hold.
			foreach (Spice_PlayerData newData in To<List<Spice_PlayerData>>(body, Spice_BodyData.playerDatas))
			{
				Spice_PlayerData oldData = GetPlayerDataByUserid(newData.userid);
				// Copies every public field onto the existing object instead of replacing it, so
				// the panels keep the instance they hold.
				foreach (System.Reflection.FieldInfo field in typeof(Spice_PlayerData).GetFields())
				{
					field.SetValue(oldData, field.GetValue(newData));
				}
			}
		}
		if (body.Keys.Contains(Spice_BodyData.tableData))
		{
			tableData = To<Spice_TableData>(body, Spice_BodyData.tableData);
		}
		// Every seat hears who acted before UpdatePanels redraws each seat's info.
		foreach (Spice_PlayerData data in playerDataList)
		{
			GetPanelPlayerByUserid(data.userid).UpdatePanelToCompleteAction(userid);
		}
		UpdatePanels();
		panelPlayerAcitonHint.Dismiss();
	}

	private void SendbackSpiceStart(int userid, int timeout)
	{
		foreach (Spice_PlayerData playerData in playerDataList)
		{
			GetPanelPlayerByUserid(playerData.userid).UpdatePanelToStartSendbackSpice(userid, timeout);
		}
		panelPlayerAcitonHint.ShowAction(GetPlayerDataByUserid(userid).nickName, "正在归还香料");
		// Only the master's own seat opens the spice panel showing his current spices.
		if (userid == GetMasterUserid())
		{
			panelSpice.UpdateSpicesText(GetPlayerDataByUserid(userid).spiceGroup);
			panelSpice.ShowOverflow();
		}
	}

	/// <summary>
	/// The player's spices as they lay fly off the heap: the surplus is destroyed, the rest settles,
	/// and the seat then holds what is left.
	/// </summary>
	private void SendbackSpiceComplete(int userid, Spice_SpiceGroup afterSpiceGroup)
	{
		Spice_PlayerData playerData = GetPlayerDataByUserid(userid);
		Spice_PanelPlayer panel = GetPanelPlayerByUserid(userid);
		foreach (Spice_PlayerData data in playerDataList)
		{
			GetPanelPlayerByUserid(data.userid).UpdatePanelToCompleteSendbackSpice(userid);
		}
		if (userid == GetMasterUserid())
		{
			panelSpice.Dismiss();
		}
		panelPlayerAcitonHint.Dismiss();
		Transform cvs = GameObject.Find("Canvas").transform;
		// The master's seat keeps its heap under Right and other seats under Center. Child i of
		// the heap gives the start position of spice i.
		Transform transSpiceHeap = panel.transform.Find(userid == GetMasterUserid() ? "Content/Right/SpiceHeap" : "Content/Center/SpiceHeap");
		List<Spice_AnimSpiceObject> spiceObjects = new List<Spice_AnimSpiceObject>();
		// Creates one flying object per spice in the group as it stood before the return. Each
		// object is parented to the Canvas so it can leave the seat.
		for (int i = 0; i < playerData.spiceGroup.GetTotalNum(); i++)
		{
			int spiceType = playerData.spiceGroup.GetSpiceTypeByIndex(i);
			GameObject objectSpice = new GameObject("Spice" + i);
			objectSpice.transform.SetParent(cvs);
			objectSpice.transform.position = transSpiceHeap.GetChild(i).position;
			// The first argument is true for opponents' spices, which use their own sprite set.
			objectSpice.AddComponent<Image>().sprite = Spice_SpriteManager.Instance().GetSpiceSprite(userid != GetMasterUserid(), spiceType);
			// Each spice gets a hidden child holding an Image and a Spice_Anim_Frame, which plays
			// its destroy frames on that Image.
			GameObject objectAnimDestroy = new GameObject("AnimDestroy");
			objectAnimDestroy.transform.SetParent(objectSpice.transform);
			objectAnimDestroy.AddComponent<Image>();
			objectAnimDestroy.AddComponent<Spice_Anim_Frame>();
			objectAnimDestroy.SetActive(false);
			Spice_AnimSpiceObject spiceObject = objectSpice.AddComponent<Spice_AnimSpiceObject>();
			spiceObject.Init(spiceType, i, i);
			spiceObjects.Add(spiceObject);
		}
		// playerData.spiceGroup keeps the old group until the animation ends and
		// OnSendbackSpiceAnimFinish swaps in afterSpiceGroup.
		new Spice_AnimSendbackSpice(spiceObjects).Play(this, userid, afterSpiceGroup, OnSendbackSpiceAnimFinish);
	}

	private void OnSendbackSpiceAnimFinish(int userid, Spice_SpiceGroup afterSpiceGroup)
	{
		GetPlayerDataByUserid(userid).spiceGroup = afterSpiceGroup;
		GetPanelPlayerByUserid(userid).UpdateSpices(true);
	}

	// Each seat's spices other than yellow score a point each at the end.
	private void GameOver()
	{
		// IsGameOver reads this flag.
		isGameOver = true;
		panelSpice.Dismiss();
		panelPlayerAcitonHint.Dismiss();
		foreach (Spice_PlayerData playerData in playerDataList)
		{
			Spice_PanelPlayer panel = GetPanelPlayerByUserid(playerData.userid);
			panel.StopCountDown();
			panel.PlayAnimAddScoreFromSpice();
		}
	}

	/// <summary>
	/// The game as it stands, after a reconnection or for a spectator.
	/// </summary>
	private void Recover(Spice_GameRecoverData recoverData)
	{
		// A missing table in the sync becomes a fresh Spice_TableData.
		tableData = recoverData.tableData ?? new Spice_TableData();
		InitPlayers(recoverData.playerDataList);
		// Only the send-back step is resumed as such; any other code resumes as a player action
		// start.
		if (recoverData.nowMsgCode == Spice_MsgCode.CODE_PLAYER_SEND_BACK_SPICE_START)
		{
			SendbackSpiceStart(recoverData.currentPlayerId, recoverData.timeLeft);
		}
		else
		{
			PlayerActionStart(recoverData.currentPlayerId, recoverData.timeLeft);
		}
	}
}
