using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// BearsPark's control, as short as the client allows: the first commit holds no BearsPark client, so it draws
/// nothing. It runs the game (in single player the real BearsPark_Master), shows each message it gets as a text line,
/// follows whose turn it is and shows the ranking at the end. The player's actions come to SendMsg (code 301).
/// </summary>
public class BearsPark_GameControl : AlvaraBaseGameControl
{
	public override void ActAMessage(string message)
	{
		AlvaraBaseMessageBean messageBean = JsonMapper.ToObject<AlvaraBaseMessageBean>(message);
		Debug.Log("BearsPark " + (BearsParkMessageCode)messageBean.code + ": " + messageBean.body);
		if (messageBean.code == (int)BearsParkMessageCode.PlayerActionCue)
		{
			turnSeat = (int)JsonMapper.ToObject(messageBean.body)["seatNum"];
			playerActionState = turnSeat == meSeat ? 1 : 0;
			if (turnSeat == meSeat)
				ShowToast("your turn");
		}
		else if (messageBean.code == 125)
			ShowGameOver(JsonMapper.ToObject<BearsPark_GameOverBean>(messageBean.body));
		InvokeCompleteMessage(0f);
	}

	private void ShowGameOver(BearsPark_GameOverBean gameOverBean)
	{
		turnSeat = -1;
		playerActionState = 0;
		List<PlayerGameResult> resultList = new List<PlayerGameResult>();
		foreach (BearsPark_GameOverPlayerBean playerBean in gameOverBean.players)
			resultList.Add(new PlayerGameResult { userid = playerBean.playerId, sortnum = playerBean.sortnum, nickname = playerBean.nickname, score = playerBean.score, addExp = playerBean.addExp, addGold = playerBean.addGold, addStanding = playerBean.addStanding });
		CommonFunc.ShowGameOverDlg(GetGiftViewPath(), mode == RunMode.Online || mode == RunMode.Watch, gameOverBean.useStep, resultList, gameOverBean.useTime, Btn_Continue_Click);
	}

	public override void RecoverGame(string message)
	{
		BearsPark_RecoverBean recoverBean = JsonMapper.ToObject<BearsPark_RecoverBean>(JsonMapper.ToObject<AlvaraBaseMessageBean>(message).body);
		Debug.Log("BearsPark Recover: seat " + recoverBean.currentSeatNum + " to act");
		turnSeat = recoverBean.currentSeatNum;
		playerActionState = turnSeat == meSeat ? 1 : 0;
		InvokeCompleteMessage(0f);
	}

	public override AlvaraBaseMaster CreateSingleGameMaster()
	{
		return new BearsPark_Master();
	}

	public override string GetGiftViewPath()
	{
		return "Root/Canvas/RootScale";
	}

	// No seats are drawn, so a gift has nowhere to fly.
	public override Vector3 GetAimPisitionFromUserId(int userId)
	{
		return Vector3.zero;
	}

	public override AlvaraBasePlayerControl GetPlayerControl(int seat)
	{
		return null;
	}

	public override void CancelSelfAction()
	{
		playerActionState = 0;
	}

	public override void ResetTheGame()
	{
		turnSeat = -1;
		playerActionState = 0;
	}

	public override void HighlightTurnPlayer(bool toLight)
	{
	}

	public override void InitPlayerControls()
	{
	}

	public override void ChangePlayerControlsSeatIndex()
	{
	}
}
