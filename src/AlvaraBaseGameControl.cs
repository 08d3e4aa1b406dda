using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the Alvara game controls. The host sets mode right after AddComponent; Start then seats
/// the players and, in single player, starts a local master whose messages come back through the
/// queue. Code 100 goes to RecoverGame on a cleared table, every other message to ActAMessage. SendMsg hands the
/// player's messages to the room, or to the local master.
/// </summary>
public abstract class AlvaraBaseGameControl : AlvaraGameControl
{
    public RunMode mode;
    public int meSeat = -1, turnSeat = -1, startSeat = -1, playerNum;
    public int playerActionState;
    public float timeLeft;
    public int timeout;
    public Transform layer_activeShow;
    public AlvaraAudioPlayer audioPlayer;
    public AudioClip sound_start, sound_turn, sound_win, sound_fail, sound_btn;
    // The players by seat, as handed to the master.
    public List<AlvaraBasePlayerBean> playersInfo;
    // The single-player master; null in the other modes.
    public AlvaraBaseMaster master;
    // The recorded room messages of a replay, fed one by one.
    public List<string> replayMessages = new List<string>();
    private int replayIndex;

    public abstract AlvaraBasePlayerControl GetPlayerControl(int seat);
    public abstract void ActAMessage(string message);
    public abstract void HighlightTurnPlayer(bool toLight);
    public abstract void CancelSelfAction();
    public abstract AlvaraBaseMaster CreateSingleGameMaster();
    public abstract string GetGiftViewPath();
    public abstract Vector3 GetAimPisitionFromUserId(int userId);
    public abstract void InitPlayerControls();
    public abstract void ChangePlayerControlsSeatIndex();
    public abstract void RecoverGame(string message);
    public abstract void ResetTheGame();

    void Start()
    {
        UserData userData = NetManager.Instance().userData;
        if (mode == RunMode.Single || mode == RunMode.Tutorial)
        {
            // The user takes seat 0 and robots fill the other seats.
            playerNum = Math.Max(2, userData.curRoomData.maxNum);
            meSeat = 0;
            playersInfo = new List<AlvaraBasePlayerBean>();
            for (int seat = 0; seat < playerNum; seat++)
            {
                if (seat == meSeat)
                    playersInfo.Add(new AlvaraBasePlayerBean { playerId = userData.userid, seatNum = seat, nickname = userData.nickname, iconUrl = userData.iconurl, isVip = userData.isvip, skinUrlList = userData.wearedUrlList });
                else
                    playersInfo.Add(new AlvaraBasePlayerBean { playerId = -seat, seatNum = seat, isrobot = true, nickname = "Robot " + seat, iconUrl = "", skinUrlList = new List<string> { "" } });
            }
        }
        else
        {
            RefreshOnlineGamePlayers();
            playerNum = playersInfo.Count;
            timeout = userData.curRoomData.timeOut;
        }
        InitPlayerControls();
        ChangePlayerControlsSeatIndex();
        ResetTheGame();
        if (mode == RunMode.Single || mode == RunMode.Tutorial)
            StartSingleGame();
        else if (mode == RunMode.Replay)
            InvokeRunNextReplayMsg();
    }

    /// <summary>
    /// A new local game: a fresh master with the same players, starting at a random seat.
    /// </summary>
    private void StartSingleGame()
    {
        turnSeat = -1;
        startSeat = -1;
        master = CreateSingleGameMaster();
        master.gameControl = this;
        master.mode = 0;
        master.playerNum = playerNum;
        master.startSeat = UnityEngine.Random.Range(0, playerNum);
        master.nowSeat = master.startSeat;
        master.actionTime = timeout;
        master.InitPlayers(playersInfo);
        master.InitGameData();
        master.StartGame();
    }

    /// <summary>
    /// Counts the turn time down; when the user's own turn runs out, his pending action is cancelled.
    /// </summary>
    void Update()
    {
        if (timeLeft <= 0)
            return;
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0 && turnSeat == meSeat && playerActionState == 1)
            CancelSelfAction();
    }

    public override void ReceiveAMessage(string message)
    {
        base.ReceiveAMessage(message);
        AlvaraBaseMessageBean messageBean = JsonMapper.ToObject<AlvaraBaseMessageBean>(message);
        if (messageBean.code == 100)
        {
            // The recovered game is laid on a cleared table.
            ResetTheGame();
            RecoverGame(message);
        }
        else
            ActAMessage(message);
    }

    /// <summary>
    /// Sends a player's message {code, body}: to the room, or in single player to the master (301 a
    /// player action, 302 a recover request with the player id as body).
    /// </summary>
    public void SendMsg(string json)
    {
        if (master == null)
        {
            NetManager.Instance().SendMsgByRoom(json);
            return;
        }
        AlvaraBaseMessageBean messageBean = JsonMapper.ToObject<AlvaraBaseMessageBean>(json);
        if (messageBean.code == 301)
            master.ReceivePlayerActionMessage(messageBean.body);
        else if (messageBean.code == 302)
            master.ReceiveRequestRecoverMessage(int.Parse(messageBean.body));
    }

    public void Btn_Continue_Click()
    {
        audioPlayer.playSound(sound_btn);
        if (master != null)
        {
            ResetTheGame();
            StartSingleGame();
            return;
        }
        if (mode == RunMode.Online || mode == RunMode.Watch)
            NetManager.Instance().RequestLeaveRoom();
        SceneManager.LoadScene("Hall");
    }

    protected void InvokeRunNextReplayMsg()
    {
        if (replayIndex < replayMessages.Count)
            ReceiveMessage(replayMessages[replayIndex++]);
    }

    /// <summary>
    /// Seats the room's members: the seat is the index in the room list; the user's own seat is
    /// meSeat, -1 when he only watches.
    /// </summary>
    public void RefreshOnlineGamePlayers()
    {
        UserData userData = NetManager.Instance().userData;
        playersInfo = new List<AlvaraBasePlayerBean>();
        for (int seat = 0; seat < userData.roomMemberDataList.Count; seat++)
        {
            RoomMemberData member = userData.roomMemberDataList[seat];
            playersInfo.Add(new AlvaraBasePlayerBean { playerId = member.userid, seatNum = seat, nickname = member.nickName, iconUrl = member.iconUrl, isVip = member.isvip, offLine = member.offLine, skinUrlList = member.skinUrlList });
        }
        meSeat = userData.GetIndexOfRoomMemberDataByUserID(userData.userid);
        Debug.Log("players: " + string.Join(", ", playersInfo.ConvertAll(p => p.nickname + (p.offLine ? " (offline)" : ""))));
    }

    public void PlaySendGift(ReceiveGiftData receiveGiftData)
    {
        PlayCatanGiftAnim(receiveGiftData);
    }

    /// <summary>
    /// A gift flies from the sender's seat to the receiver's (from the middle for a watcher).
    /// </summary>
    public void PlayCatanGiftAnim(ReceiveGiftData receiveGiftData)
    {
        Debug.Log("gift " + receiveGiftData.giftid + ": " + receiveGiftData.userid + " -> " + receiveGiftData.targetuserid);
        Vector3 toPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
        if (toPosition == Vector3.zero)
            return;
        GameObject gift = new GameObject("Gift");
        gift.transform.SetParent(GameObject.Find(GetGiftViewPath()).transform, false);
        gift.transform.position = GetAimPisitionFromUserId(receiveGiftData.userid);
        gift.transform.DOMove(toPosition, 1f).onComplete = () => Destroy(gift);
    }
}
