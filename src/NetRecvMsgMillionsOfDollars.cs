/*
 * Receives in-game network messages for one game mode and plays them back one at a time against
 * shared singleton state. RecvMessageInGame handles countdown codes 1790 and 1792 immediately. It
 * runs any other message at once through ExecuteMessage, or puts it in a FIFO queue while a
 * handler is still busy. Each handler parses the JSON body, updates MillionsOfDollars_Data and
 * drives MillionsOfDollars_GameRootControl and the voice control. It then calls
 * MessageEndCallback, either directly or through an animation or audio callback, which clears the
 * busy flag and starts the next queued message. DataSync rebuilds everything from a snapshot, and
 * the static ResetBeforeLoadMOD chooses online or watch mode before the scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using MillionsOfDollars;

public class NetRecvMsgMillionsOfDollars : NetRecvMsgBase
{
    /// <summary>
    /// Messages that arrive while a handler is still running; MessageEndCallback drains them in
    /// arrival order, one per call.
    /// </summary>
    Queue<MessageBaseBean> messageQueue = new Queue<MessageBaseBean>();
    MillionsOfDollars_GVoiceControl modVoiceCtrl;

    /// <summary>
    /// True from the moment ExecuteMessage starts a handler until that handler reaches
    /// MessageEndCallback; this flag alone decides whether an incoming message runs now or waits in
    /// messageQueue.
    /// </summary>
    bool bmessageIsExecutting = false;

    /// <summary>
    /// Code of the message most recently started, kept so the end log line can name it.
    /// </summary>
    int code;

    /// <summary>
    /// Voice control accessor. When the backing field is empty, the getter looks the component up
    /// under Canvas/GameRoot on each access without storing it. DataSync and RecvMessageInGame fill
    /// the field through the setter, so later accesses reuse it.
    /// </summary>
    MillionsOfDollars.MillionsOfDollars_GVoiceControl MODVoiceCtrl
    {
        get
        {
            if (modVoiceCtrl == null)
            {
                return GameObject.Find("Canvas/GameRoot").GetComponent<MillionsOfDollars.MillionsOfDollars_GVoiceControl>();
            }
            return modVoiceCtrl;
        }
        set
        {
            modVoiceCtrl = value;
        }
    }

    /// <summary>
    /// Reconnect sync. RecoverData rebuilds state from the snapshot without replaying queued
    /// messages. It calls MessageEndCallback itself only when no handler is running; otherwise
    /// anything still queued runs once the running handler ends.
    /// </summary>
    public override void DataSync(string message, MessageBaseBean msg, JsonData jsonData)
    {
        // Fill the voice control before RecoverData, which opens or closes the mic and speaker
        // through it.
        if (modVoiceCtrl == null)
        {
            MODVoiceCtrl = GameObject.Find("Canvas/GameRoot").GetComponent<MillionsOfDollars.MillionsOfDollars_GVoiceControl>();
        }
        RecoverData(msg, false);
    }

    public override void GameSceneLoadComplete()
    {

    }

    /// <summary>
    /// A null gift is ignored. Gifts bypass the message queue, so a gift animation can play while a
    /// queued handler is still running.
    /// </summary>
    public override void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
        if (receiveGiftData == null)
            return;

        if (receiveGiftData.userid == NetManager.Instance().userData.userid)
        {
            // 自己发送礼物
            MillionsOfDollars_GameRootControl.Instance().StartAvalonSendGiftAnim(receiveGiftData);
        }
        else
        {
            // 别人发送礼物
            MillionsOfDollars_GameRootControl.Instance().PlayAvalonGiftAnim(receiveGiftData);
        }


    }

    /// <summary>
    /// Entry point for game messages. Countdown codes are handled at once even while a handler is
    /// busy, so timers are not held behind animations; every other code is serialized.
    /// </summary>
    public override void RecvMessageInGame(string message, MessageBaseBean msg)
    {
        if (modVoiceCtrl == null)
        {
            MODVoiceCtrl = GameObject.Find("Canvas/GameRoot").GetComponent<MillionsOfDollars.MillionsOfDollars_GVoiceControl>();
        }
        if (msg.code == 1790)
        {
            TIMENUM(msg);
            return;
        }
        if (msg.code == 1792)
        {
            STOPTIME();
            return;
        }

        // Run now when idle, otherwise wait. ExecuteMessage sets the busy flag itself, so a second
        // message arriving during an asynchronous handler lands in the queue.
        if (bmessageIsExecutting == false)
        {
            ExecuteMessage(msg);
        }
        else
        {
            messageQueue.Enqueue(msg);
            // Once more than eight messages are waiting, that is from the ninth enqueue on, every
            // further arrival calls RequestRecoverData while the message stays in the queue.
            if (messageQueue.Count> 8)
            {
                RequestRecoverData();
            }
        }
    }

    /// <summary>
    /// Marks the current handler finished and starts the next queued message, if any. When handlers
    /// finish synchronously, this recurses through ExecuteMessage, so a backlog drains within one
    /// call stack. When a handler finishes in a callback, the next message starts from that
    /// callback.
    /// </summary>
    public void MessageEndCallback()
    {
        Debug.Log("end " + code);
        // Clear the flag before dequeuing, because ExecuteMessage sets it again for the next
        // message.
        bmessageIsExecutting = false;
        if (messageQueue.Count > 0)
        {
            MessageBaseBean msg = messageQueue.Dequeue();
            ExecuteMessage(msg);
        }

    }

    void RequestRecoverData()
    { 

    }

    /// <summary>
    /// Dispatches one message by code. Every branch must lead to MessageEndCallback, either
    /// directly or through a callback handed to the UI or audio layer. Otherwise the queue stops
    /// advancing and all later messages pile up.
    /// </summary>
    public void ExecuteMessage(MessageBaseBean msg)
    {
        code = msg.code;
        Debug.Log("start " + code);
        bmessageIsExecutting = true;
        switch (msg.code)
        {
            // Codes 1700 and 1701 share the start handler.
            case 1700:
                START(msg);
                break;
            case 1701:
                START(msg);
                break;
            case 1702:
                CHOOSE_ROLE_START(msg);
                break;
            case 1704:
                CHOOSE_ROLE_RESULT(msg);
                break;
            case 1705:
                DISCUSS_START(msg);
                break;
            case 1708:
                DEAL_RECV(msg);
                break;
            case 1710:
                THREATEN_RECV(msg);
                break;
            case 1712:
                ACTION_RECV(msg);
                break;
            case 1713:
                ROUNDRESULT(msg);
                break;
            case 1715:
                DECLARE_ROLE_RECV(msg);
                break;
            case 1717:
                DECLARE_ATTITUDE_RECV(msg);
                break;
            case 1719:
                ROB_GAOMIZHE_RECV(msg);
                break;
            case 1720:
                ROB_GAOMIZHE_RESULT(msg);
                break;
            case 1722:
                ROB_RECV(msg);
                break;
            // 125 is game over.
            case 125:
                GAME_OVER(msg);
                break;
            // Unknown codes end at once so they never block the queue.
            default:
                MessageEndCallback();
                break;
        }
    }

    /// <summary>
    /// Rebuilds round, targets, players, local seat and state from a full snapshot and refreshes
    /// the UI. It then restores the role choice or kick panel and the mic and speaker for the
    /// current state.
    /// </summary>
    private void RecoverData(MessageBaseBean msg, bool isPlayAudio = true)
    {
        Debug.Log("<color=#ff0000ff>断线重连</color>");
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        // Keys round, roundtarget, playerdatalist and state must be present. Nested lists and
        // objects arrive as JSON strings and are parsed a second time.
        MillionsOfDollars_Data.Instance().gameRound = (int)jsonData["round"];
        MillionsOfDollars_Data.Instance().roundTargetData = JsonMapper.ToObject<RoundTargetData>((string)jsonData["roundtarget"]);
        List<PlayerData> playerDataList = MillionsOfDollars_Data.Instance().playerDataList = JsonMapper.ToObject<List<PlayerData>>((string)jsonData["playerdatalist"]);
        MillionsOfDollars_Data.Instance().playerCount = MillionsOfDollars_Data.Instance().playerDataList.Count;
        int myIndex;
        // myIndex is the local user's position in playerDataList, or -1 when the user id is not in
        // it.
        MillionsOfDollars_Data.Instance().myIndex = myIndex = MillionsOfDollars_Data.Instance().playerDataList.FindIndex(p => p.userid == NetManager.Instance().userData.userid);
        int gameState;
        MillionsOfDollars_Data.Instance().gameState = gameState = (int)jsonData["state"];
        MillionsOfDollars_GameRootControl.Instance().playerRoot.GetComponent<MillionsOfDollars_PlayerRootControl>().Init();
        // randomroles is optional in the snapshot. If it is absent, the previously stored list is
        // kept, and that list is what the state-3 kick panel below receives.
        if (jsonData.Keys.Contains("randomroles"))
        {
            MillionsOfDollars_Data.Instance().randomRoles = JsonMapper.ToObject<List<int>>((string)jsonData["randomroles"]);
        }
        MillionsOfDollars_GameRootControl.Instance().UpdateUI();
        // Outside online mode only the speaker is restored. The role, kick and mic steps below,
        // which index playerDataList with myIndex, run only online.
        if (MillionsOfDollars_Data.Instance().runMode != RunMode.Online)
        {
            MODVoiceCtrl.OpenSpeaker();
            if (!bmessageIsExecutting) MessageEndCallback();
            return;
        }
        switch (gameState)
        {
            // State 1: the role panel opens only if the server still allows choosing and this
            // player has not chosen yet, e.g. chooserole true with chooseRole false. Otherwise the
            // title asks the player to wait.
            case 1:
                bool chooseRole = (bool)jsonData["chooserole"];
                bool hasChooseRole = playerDataList[myIndex].chooseRole;
                if (!hasChooseRole && chooseRole)
                {
                    List<int> enableRoleList = MillionsOfDollars_Data.Instance().enableRoleList = JsonMapper.ToObject<List<int>>((string)jsonData["enablerolelist"]);
                    MillionsOfDollars_GameRootControl.Instance().ShowChooseRolePanel(enableRoleList);
                    MillionsOfDollars_GameRootControl.Instance().ChangeTitle("请选择任务角色");
                }
                else
                {
                    MillionsOfDollars_GameRootControl.Instance().ChangeTitle("请等待其他玩家选择任务角色");
                }
                break;
            case 2:
                break;
            // State 3: the kick panel reopens only when the server flags kickrole, for a player
            // still in the game whose role is 1.
            case 3:
                bool kickrole = (bool)jsonData["kickrole"];
                PlayerData player = playerDataList[myIndex];
                if (kickrole && player.role == 1 && !player.isOut)
                {
                    MillionsOfDollars_GameRootControl.Instance().ShowChooseKickPanel(MillionsOfDollars_Data.Instance().randomRoles);
                }
                break;
            case 4:
                break;
        }
        // The mic is open only in state 2, and only for player states 1 or 3. For example, state 2
        // with playerState 2 closes it, as does every other game state. The speaker is opened in
        // all cases.
        int playerState = playerDataList[myIndex].playerState;
        if (MillionsOfDollars_Data.Instance().gameState == 2)
        {
            if (playerState == 1 || playerState == 3)
            {
                MODVoiceCtrl.OpenMic();
            }
            else
            {
                MODVoiceCtrl.CloseMic();
            }
        }
        else
        {
            MODVoiceCtrl.CloseMic();
        }
        MODVoiceCtrl.OpenSpeaker();
        if (!bmessageIsExecutting) MessageEndCallback();
    }

    /// <summary>
    /// Round start: stores the new round snapshot, then either plays a transition (round 2 onward)
    /// or builds the UI directly (round 1).
    /// </summary>
    private void START(MessageBaseBean msg, bool isPlayAudio = true)
    {
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        MillionsOfDollars_Data.Instance().gameRound = (int)jsonData["round"];
        MillionsOfDollars_Data.Instance().roundTargetData = JsonMapper.ToObject<RoundTargetData>((string)jsonData["roundtarget"]);
        MillionsOfDollars_Data.Instance().playerDataList = JsonMapper.ToObject<List<PlayerData>>((string)jsonData["playerdatalist"]);
        // enablerolelist is optional here; without it the previous list stays.
        if (jsonData.Keys.Contains("enablerolelist"))
        {
            MillionsOfDollars_Data.Instance().enableRoleList = JsonMapper.ToObject<List<int>>((string)jsonData["enablerolelist"]);
        }
        MillionsOfDollars_Data.Instance().playerCount = MillionsOfDollars_Data.Instance().playerDataList.Count;
        MillionsOfDollars_Data.Instance().myIndex = MillionsOfDollars_Data.Instance().playerDataList.FindIndex(p => p.userid == NetManager.Instance().userData.userid);
        MillionsOfDollars_Data.Instance().gameState = (int)jsonData["state"];

        // From round 2, the UI rebuild runs inside the first callback of the overturn effect, and
        // the queue advances only from the second, so later messages wait for the transition.
        // Round 1 skips the effect and also starts the start background music.
        if (MillionsOfDollars_Data.Instance().gameRound != 1)
        {
            MODVoiceCtrl.StopBgAudio();
            MODVoiceCtrl.PlayProcessAudio(processAudioType.StartNewRound);
            OverTurnEffect.StartOverTurnEffect(() =>
            {
                MillionsOfDollars_GameRootControl.Instance().playerRoot.GetComponent<MillionsOfDollars_PlayerRootControl>().Init();
                MillionsOfDollars_GameRootControl.Instance().UpdateUI();
            }, () =>
            {
                MillionsOfDollars_GameRootControl.Instance().ChangeTitle("生辰纲已出现，请各路势力确认生辰纲信息");
                MODVoiceCtrl.PlayProcessAudio(processAudioType.Start);
                MessageEndCallback();
            });
        }
        else
        {
            MillionsOfDollars_GameRootControl.Instance().playerRoot.GetComponent<MillionsOfDollars_PlayerRootControl>().Init();
            MillionsOfDollars_GameRootControl.Instance().UpdateUI();
            MillionsOfDollars_GameRootControl.Instance().ChangeTitle("生辰纲已出现，请各路势力确认生辰纲信息");
            MODVoiceCtrl.PlayProcessAudio(processAudioType.Start);
            MODVoiceCtrl.PlayerBgAudio(bgAudioType.Start);
            MessageEndCallback();
        }
    }

    private void CHOOSE_ROLE_START(MessageBaseBean msg)
    {
        MillionsOfDollars_GameRootControl.Instance().ActiveInput(true);
        MillionsOfDollars_GameRootControl.Instance().StopCountDown();
        MillionsOfDollars_GameRootControl.Instance().ChangeTitle("请各方势力选择己方要上场的好汉");

        MODVoiceCtrl.PlayProcessAudio(processAudioType.ChooseRole);

        // Only room members get the role choice panel; others, for whom the member lookup returns
        // -1, still see the title and hear the audio. The queue advances without waiting for a
        // choice.
        if (NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(NetManager.Instance().userData.userid) != -1)
        {
            JsonData jsonData = JsonMapper.ToObject(msg.body);
            List<int> enableRoleList = MillionsOfDollars_Data.Instance().enableRoleList = JsonMapper.ToObject<List<int>>((string)jsonData["enablerolelist"]);
            MillionsOfDollars_GameRootControl.Instance().ShowChooseRolePanel(enableRoleList);
        }
        MessageEndCallback();
    }

    private void CHOOSE_ROLE_RESULT(MessageBaseBean msg)
    {
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        bool isautoaction = (bool)jsonData["isautoaction"];
        int index = (int)jsonData["index"];
        // An automatic choice hides the open choice panel.
        if (isautoaction)
        {
            MillionsOfDollars_GameRootControl.Instance().HideChooseRolePanel();
        }

        // Only the local player's role is written to the shared player list. Other seats just get
        // the result display, whose completion advances the queue.
        if (index == MillionsOfDollars_Data.Instance().myIndex)
        {
            int role = (int)jsonData["role"];
            MillionsOfDollars_Data.Instance().playerDataList[index].role = role;

            MillionsOfDollars_GameRootControl.Instance().AnimUpdatePlayerRole(index, role);
        }
        MillionsOfDollars_GameRootControl.Instance().ShowChooseRoleResult(index, MessageEndCallback);
    }

    /// <summary>
    /// Discussion phase: dollar totals, mic and speaker are applied only after the random-roles
    /// animation and then the start-speak audio have finished. The queue waits for both.
    /// </summary>
    private void DISCUSS_START(MessageBaseBean msg)
    {
        MillionsOfDollars_GameRootControl.Instance().ActiveInput(true);
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        MillionsOfDollars_Data.Instance().gameState = (int)jsonData["state"];
        List<int> playerdollars = JsonMapper.ToObject<List<int>>((string)jsonData["playerdollars"]);
        List<int> randomroles = JsonMapper.ToObject<List<int>>((string)jsonData["randomroles"]);
        int ticket = (int)jsonData["ticket"];
        MillionsOfDollars_Data.Instance().randomRoles = randomroles;
        MillionsOfDollars_GameRootControl.Instance().AnimShowRandomRoles(() =>
        {
            MillionsOfDollars_GameRootControl.Instance().ChangeTitle("谈判阶段，请各方势力在限定时间内进行谈判");

            MODVoiceCtrl.PlayProcessAudio(processAudioType.StartSpeak, () =>
            {
                MillionsOfDollars_GameRootControl.Instance().UpdateAllPlayerDollars(playerdollars, ticket);
                MODVoiceCtrl.StopBgAudio();
                // Mic and speaker open only for room members.
                if (NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(NetManager.Instance().userData.userid) != -1)
                {
                    MODVoiceCtrl.OpenMic();
                    MODVoiceCtrl.OpenSpeaker();
                }
                MillionsOfDollars_GameRootControl.Instance().UpdateButtons();
                MessageEndCallback();
            });
        });
    }

    /// <summary>
    /// The queue advances right after DealAnim starts, not when it finishes, so the next message
    /// can run while the deal animation plays. The dollar update and the receiver's notice happen
    /// in the animation callback, using values captured here.
    /// </summary>
    private void DEAL_RECV(MessageBaseBean msg)
    {
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        int toIndex = (int)jsonData["toindex"];
        int index = (int)jsonData["index"];
        int dealnum = (int)jsonData["dealnum"];
        List<int> playerDollarsList = JsonMapper.ToObject<List<int>>((string)jsonData["playerdollarslist"]);
        MillionsOfDollars_GameRootControl.Instance().DealAnim(index, toIndex, () =>
        {
            MillionsOfDollars_GameRootControl.Instance().UpdateAllPlayerDollars(playerDollarsList, dealnum);
            if (MillionsOfDollars_Data.Instance().myIndex == toIndex)
            {
                MillionsOfDollars_GameRootControl.Instance().ShowRecvDeal(index, dealnum);
                MODVoiceCtrl.PlayProcessAudio(processAudioType.Deal);
            }
        });
        MessageEndCallback();
    }

    private void THREATEN_RECV(MessageBaseBean msg)
    {
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        bool issuccess = (bool)jsonData["issuccess"];
        int index = (int)jsonData["index"];
        // Seat numbers in notices are one-based, so index 2 shows as 3. On success the target is
        // told, the threatener sees the revealed role, and everyone else gets a general notice;
        // the threatener's card count is updated for all.
        if (issuccess)
        {
            int toindex = (int)jsonData["toindex"];
            if (MillionsOfDollars_Data.Instance().myIndex == toindex)
            {
                CommonFunc.ShowMessage(string.Format("{0}号玩家偷看了你的底牌", index + 1), 1, null);
                MODVoiceCtrl.PlayProcessAudio(processAudioType.Threaten);
            }
            else if (MillionsOfDollars_Data.Instance().myIndex == index)
            {
                int role = (int)jsonData["role"];
                MillionsOfDollars_GameRootControl.Instance().ShowThreatenResult(toindex, role);
                MODVoiceCtrl.PlayProcessAudio(processAudioType.Threaten);
            }
            else
            {
                CommonFunc.ShowMessage(string.Format("{0}号玩家偷看{1}号玩家的底牌", index + 1, toindex + 1), 1, null);
            }
            int threatenCardCount = (int)jsonData["threatenCardCount"];
            MillionsOfDollars_GameRootControl.Instance().UpdatePlayerThreatenCardCount(index, threatenCardCount);
        }
        else if (MillionsOfDollars_Data.Instance().myIndex == index)
        {
            // On failure, only the threatener sees the not-enough-cards notice.
            CommonFunc.ShowMessage("你的威胁卡不足", 1, null);
        }
        MessageEndCallback();
    }

    /// <summary>
    /// Records a player's new state; state 2 also marks the player out. Buttons and the player's
    /// display are refreshed before any dollar change.
    /// </summary>
    private void ACTION_RECV(MessageBaseBean msg)
    {
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        int index = (int)jsonData["index"];
        int playerstate = (int)jsonData["playerstate"];
        int ticket = (int)jsonData["ticket"];
        MillionsOfDollars_Data.Instance().playerDataList[index].playerState = playerstate;
        if (playerstate == 2)
        {
            MillionsOfDollars_Data.Instance().playerDataList[index].isOut = true;
        }
        MillionsOfDollars_GameRootControl.Instance().UpdateButtons();
        MillionsOfDollars_GameRootControl.Instance().UpdatePlayerState(index, playerstate);
        bool restoreticket = (bool)jsonData["restoreticket"];
        // dollars is read only when restoreticket is true, so that key can be absent otherwise.
        if (restoreticket)
        {
            int dollars = (int)jsonData["dollars"];
            MillionsOfDollars_GameRootControl.Instance().UpdateOnePlayerDollars(index, ticket, dollars, true);
        }

        // Click audio plays only for the local player: state 2 gives the quit sound, state 3 the
        // insist sound, and any other state none.
        if (index == MillionsOfDollars_Data.Instance().myIndex)
        {
            if (playerstate == 2)
            {
                MODVoiceCtrl.PlayClickAudio(clickAudioType.Quit);
            }
            else if (playerstate == 3)
            {
                MODVoiceCtrl.PlayClickAudio(clickAudioType.Insisit);
            }
        }
        MessageEndCallback();
    }

    private void DECLARE_ROLE_RECV(MessageBaseBean msg)
    {
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        int index = (int)jsonData["index"];
        int role = (int)jsonData["role"];
        MillionsOfDollars_GameRootControl.Instance().UpdateDeclareRole(index, role);
        MessageEndCallback();
    }

    private void DECLARE_ATTITUDE_RECV(MessageBaseBean msg)
    {
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        int index = (int)jsonData["index"];
        int attitude = (int)jsonData["attitude"];
        MillionsOfDollars_GameRootControl.Instance().UpdateDeclareAttitude(index, attitude);
        MessageEndCallback();
    }

    private void ROB_GAOMIZHE_RECV(MessageBaseBean msg)
    {
        // Voice is closed and the UI is reset for the rob phase only for room members; the kick
        // step below runs for everyone.
        MillionsOfDollars_GameRootControl.Instance().ActiveInput(true);
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        bool needkick = (bool)jsonData["needkick"];
        MillionsOfDollars_Data.Instance().gameState = (int)jsonData["state"];
        if (NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(NetManager.Instance().userData.userid) != -1)
        {
            MODVoiceCtrl.CloseMic();
            MODVoiceCtrl.CloseSpeaker();
            MillionsOfDollars_GameRootControl.Instance().ResetUIForStartRob();
            MillionsOfDollars_GameRootControl.Instance().UpdateButtons();
            MODVoiceCtrl.PlayProcessAudio(processAudioType.EndSpeak);
        }
        List<int> gaomizhe = JsonMapper.ToObject<List<int>>((string)jsonData["gaomizhe"]);
        // When a kick is needed, gaomizhe must have at least one entry. Its first seat picks whom
        // to kick, and the queue waits on that panel; everyone else sees a waiting title and moves
        // on.
        if (needkick)
        {
            if (gaomizhe[0] == MillionsOfDollars_Data.Instance().myIndex)
            {
                List<int> randomroles = JsonMapper.ToObject<List<int>>((string)jsonData["randomroles"]);
                MillionsOfDollars_GameRootControl.Instance().ShowChooseKickPanel(randomroles, MessageEndCallback);
            }
            else
            {
                MillionsOfDollars_GameRootControl.Instance().ChangeTitle("等待告密者踢人");
                MessageEndCallback();
            }
        }
        else if (gaomizhe.Count > 0)
        {
            // Without a pending kick, the listed seats are removed with role 1; an empty list just
            // ends.
            MillionsOfDollars_GameRootControl.Instance().KickPlayer(gaomizhe, 1, MessageEndCallback, false, false);
        }
        else
        {
            MessageEndCallback();
        }
    }

    private void ROB_GAOMIZHE_RESULT(MessageBaseBean msg)
    {
        MillionsOfDollars_GameRootControl.Instance().ActiveInput(true);
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        int role = (int)jsonData["role"];
        List<int> kicklist = JsonMapper.ToObject<List<int>>((string)jsonData["kicklist"]);
        MillionsOfDollars_GameRootControl.Instance().HideChooseKickPanel();
        // The fourth argument is true exactly when kicklist is empty; the queue advances from
        // KickPlayer's callback.
        MillionsOfDollars_GameRootControl.Instance().KickPlayer(kicklist,role, MessageEndCallback, kicklist.Count == 0 ? true : false, true);
    }

    /// <summary>
    /// Resolves a robbery as a chain. Seats with roles 2, 3, 4 and 5 are kicked in turn, each
    /// KickPlayer starting the next step from its callback. Then robbers' and quitters' roles are
    /// revealed and the outcome is shown. Each step reads its keys from the captured JSON only when
    /// its turn comes.
    /// </summary>
    private void ROB_RECV(MessageBaseBean msg)
    {
        JsonData data = JsonMapper.ToObject(msg.body);
        bool kickbaotu = (bool)data["kickbaotu"];
        List<int> baotulist = JsonMapper.ToObject<List<int>>((string)data["baotulist"]);
        // baotudollars is paired with baotulist by position, so it needs at least as many entries;
        // each pair updates one seat's dollars before the kick.
        if (kickbaotu)
        {
            int ticket = (int)data["ticket"];
            List<int> baotudollars = JsonMapper.ToObject<List<int>>((string)data["baotudollars"]);
            for (int i = 0; i < baotulist.Count; i++)
            {
                MillionsOfDollars_GameRootControl.Instance().UpdateOnePlayerDollars(baotulist[i], ticket, baotudollars[i], true);
            }
        }
        // For every kick in the chain, the fourth argument is the negation of that role's kick
        // flag; e.g. kickbaotu false passes true.
        MillionsOfDollars_GameRootControl.Instance().KickPlayer(baotulist,2, () =>
        {
            bool kicksiji = (bool)data["kicksiji"];
            List<int> sijilist = JsonMapper.ToObject<List<int>>((string)data["sijilist"]);
            MillionsOfDollars_GameRootControl.Instance().KickPlayer(sijilist,3, () =>
            {
                bool kickegun = (bool)data["kickegun"];
                List<int> egunlist = JsonMapper.ToObject<List<int>>((string)data["egunlist"]);
                MillionsOfDollars_GameRootControl.Instance().KickPlayer(egunlist,4, () =>
                {
                    bool kickmoushi = (bool)data["kickmoushi"];
                    List<int> moushilist = JsonMapper.ToObject<List<int>>((string)data["moushilist"]);
                    MillionsOfDollars_GameRootControl.Instance().KickPlayer(moushilist,5, () =>
                     {
                         List<PlayerData> robList = JsonMapper.ToObject<List<PlayerData>>((string)data["roblist"]);
                         if (robList.Count > 0)
                         {
                             for (int i = 0; i < robList.Count; i++)
                             {
                                 // Reveal the roles of robbers, and below of quitters, skipping
                                 // the local seat.
                                 if (robList[i].seatNum != MillionsOfDollars_Data.Instance().myIndex)
                                 {
                                     MillionsOfDollars_GameRootControl.Instance().AnimUpdatePlayerRole(robList[i].seatNum, robList[i].role);
                                 }

                             }
                         }
                         List<PlayerData> quitList = JsonMapper.ToObject<List<PlayerData>>((string)data["quitlist"]);
                         if (quitList.Count > 0)
                         {
                             for (int i = 0; i < quitList.Count; i++)
                             {
                                 if (quitList[i].seatNum != MillionsOfDollars_Data.Instance().myIndex)
                                 {
                                     MillionsOfDollars_GameRootControl.Instance().AnimUpdatePlayerRole(quitList[i].seatNum, quitList[i].role);
                                 }

                             }

                         }
                         // success 0 and 1 both play the rob-fail audio. Case 1 takes the first
                         // robList entry and applies its deltaDollars and dollars, so robList must
                         // be non-empty then. Case 2 lists the robbers' one-based seats, and any
                         // other value changes nothing.
                         int success = (int)data["success"];
                         switch (success)
                         {
                             case 0:
                                 MillionsOfDollars_GameRootControl.Instance().ChangeTitle("抢劫人数不足,抢劫失败");
                                 MODVoiceCtrl.PlayProcessAudio(processAudioType.RobFail);
                                 break;
                             case 1:
                                 PlayerData roblist = robList[0];
                                 int dollars = roblist.dollars;
                                 int deltaDollars = roblist.deltaDollars;
                                 int seatNum = roblist.seatNum;
                                 MillionsOfDollars_GameRootControl.Instance().UpdateOnePlayerDollars(seatNum, deltaDollars, dollars, true);
                                 MillionsOfDollars_GameRootControl.Instance().ChangeTitle("当前场面只留下白日鼠，白日鼠损失300万");
                                 MODVoiceCtrl.PlayProcessAudio(processAudioType.RobFail);
                                 break;
                             case 2:
                                 // text starts null and string concatenation treats null as empty,
                                 // so seats 0 and 2 build "1 3 ".
                                 string text = null;
                                 foreach (PlayerData item in robList)
                                 {
                                     text += (item.seatNum + 1) + " ";
                                 }
                                 MillionsOfDollars_GameRootControl.Instance().ChangeTitle(string.Format("{0}号玩家进行抢劫", text));
                                 break;
                         }
                         // The queue advances only when Delayfinish calls back, after the whole
                         // chain.
                         MillionsOfDollars_GameRootControl.Instance().Delayfinish(MessageEndCallback);
                     }, !kickmoushi, false);
                }, !kickegun, false);
            }, !kicksiji, false);
        }, !kickbaotu, false);
    }

    private void ROUNDRESULT(MessageBaseBean msg)
    {
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        MillionsOfDollars_GameRootControl.Instance().ChangeTitle("开始分赃");
        // The queue waits for RoundEnd, which receives the whole parsed round result.
        MillionsOfDollars_GameRootControl.Instance().RoundEnd(jsonData, MessageEndCallback);
    }

    private void FLUSH_PLAYER(MessageBaseBean msg)
    {

    }

    /// <summary>
    /// Game end: voice is shut, and the body is parsed as a list of per-player results rather than
    /// an object.
    /// </summary>
    private void GAME_OVER(MessageBaseBean msg)
    {
        MODVoiceCtrl.CloseMic();
        MODVoiceCtrl.CloseSpeaker();
        MillionsOfDollars_GameRootControl.Instance().ChangeTitle("游戏结束");
        List<PlayerGameResult> list = JsonMapper.ToObject<List<PlayerGameResult>>(msg.body);

        PlayerGameResult my = list.Find(r => r.userid == NetManager.Instance().userData.userid);
        // A user with no result entry gets the win music. Otherwise iswin 1 picks win and any
        // other value lose.
        if (my == null)
        {
            MODVoiceCtrl.PlayerBgAudio(bgAudioType.Win);
        }
        else
        {
            if (my.iswin == 1)
            {
                MODVoiceCtrl.PlayerBgAudio(bgAudioType.Win);
            }
            else
            {
                MODVoiceCtrl.PlayerBgAudio(bgAudioType.Lose);
            }
        }
        bool isOnlineMode = MillionsOfDollars_Data.Instance().runMode == RunMode.Online;
        int gameround = MillionsOfDollars_Data.Instance().gameRound;
        // The dialog receives whether the run was online and the last stored round number.
        CommonFunc.ShowGameOverDlg("Canvas/GameRoot", isOnlineMode, gameround, list);
        MessageEndCallback();
    }

    private void GAMEMSG(MessageBaseBean msg)
    {
        MessageEndCallback();
    }

    /// <summary>
    /// Countdown message, handled outside the queue, and only when it comes from the server. A user
    /// id above 1 that is not the local user is ignored. Every id except -1000 stops the current
    /// countdown. Ids -1 and -100 restart it for the local user, and any other id, including -1000,
    /// starts it for that id. E.g. userid -1 with timenum 15 stops the timer and starts 15 for the
    /// local user.
    /// </summary>
    private void TIMENUM(MessageBaseBean msg)
    {
        if (!msg.fromserver)
        {
            return;
        }
        JsonData jsonData = JsonMapper.ToObject(msg.body);
        int timenum = (int)jsonData["timenum"];
        int userid = (int)jsonData["userid"];
        if (userid > 1 && userid != NetManager.Instance().userData.userid)
        {
            return;
        }
        if (userid != -1000)
        {
            MillionsOfDollars_GameRootControl.Instance().StopCountDown();
        }
        if (userid != -1 && userid != -100)
        {
            MillionsOfDollars_GameRootControl.Instance().StartCountDown(timenum, userid);
        }
        else
        {
            MillionsOfDollars_GameRootControl.Instance().StartCountDown(timenum, NetManager.Instance().userData.userid);
        }
    }

    private void STOPTIME()
    {
        MillionsOfDollars_GameRootControl.Instance().StopCountDown();
    }

    public override void RefreshMembersInRoom()
    {
        MillionsOfDollars_GameRootControl.Instance().RefreshOffline();
    }

    /// <summary>
    /// Chooses the run mode before the game scene loads. Online is set only when the local user id
    /// appears in the room member list. Watch is set when that list is null, empty or lacks the
    /// user. InitGameMode is called only if the game root control already exists.
    /// </summary>
    internal static void ResetBeforeLoadMOD()
    {
        List<RoomMemberData> memberlist = NetManager.Instance().userData.roomMemberDataList;
        if (memberlist == null || memberlist.Count == 0)
        {
            MillionsOfDollars_Data.Instance().runMode = RunMode.Watch;
        }
        else
        {
            int index = memberlist.FindIndex(d => d.userid == NetManager.Instance().userData.userid);
            if (index == -1)
            {
                MillionsOfDollars_Data.Instance().runMode = RunMode.Watch;
            }
            else
            {
                MillionsOfDollars_Data.Instance().runMode = RunMode.Online;
            }
        }
        if (MillionsOfDollars_GameRootControl.Instance() != null)
        {
            MillionsOfDollars_GameRootControl.Instance().InitGameMode();
        }
    }
}
