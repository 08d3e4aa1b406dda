/*
 * Turns Avalon game messages from the network into updates of Avalon_Data and calls on
 * Avalon_GameRootControl and the voice control. Every message except countdown ticks runs through
 * a one-at-a-time queue. ExecuteMessage marks a handler as running and dispatches on the message
 * code. The handler calls MessageEndCallback once its sounds or panels finish, and that starts the
 * next queued message. START rebuilds the whole table from a snapshot and is shared by the start
 * message, game info messages and data sync. MapperActionResult fills the per-round mission
 * history that several handlers redraw.
 */
using Avalon;
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NetRecvMsgAvalon : NetRecvMsgBase
{
    /// <summary>
    /// Cached voice control; DataSync and RecvMessageInGame fill it when it is still null.
    /// </summary>
    Avalon_GVoiceControl avalonVoiceCtrl;
    /// <summary>
    /// While the cache is empty, the getter looks the component up under Canvas/GameRoot on every
    /// read without storing it; only the setter fills the cache.
    /// </summary>
    private Avalon_GVoiceControl AvalonVoiceCtrl
    {
        get
        {
            if (avalonVoiceCtrl != null)
            {
                return avalonVoiceCtrl;
            }

            return GameObject.Find("Canvas/GameRoot").GetComponent<Avalon_GVoiceControl>();
        }
        set
        {
            avalonVoiceCtrl = value;
        }
    }

    /// <summary>
    /// Messages that arrive while a handler is running wait here in arrival order, and
    /// MessageEndCallback takes them out one at a time.
    /// </summary>
    Queue<MessageBaseBean> messageQueue = new Queue<MessageBaseBean>();
    /// <summary>
    /// True from ExecuteMessage until the handler calls MessageEndCallback; while it is true, new
    /// messages are queued instead of run.
    /// </summary>
    bool bmessageIsExecutting = false;

    public override void DataSync(string message, MessageBaseBean msg, JsonData jsonData)
    {
        if (avalonVoiceCtrl == null)
        {
            AvalonVoiceCtrl = GameObject.Find("Canvas/GameRoot").GetComponent<Avalon_GVoiceControl>();
        }
        // A data sync redraws the whole state silently; passing false skips the confirm voice
        // prompt. It comes outside the queue, so it ends no running handler.
        START(msg, false, true);
    }

    public override void GameSceneLoadComplete()
    {
    }

    /// <summary>
    /// A gift whose userid is the local user's plays the sender animation; any other gift plays the
    /// receive animation. Null data is ignored.
    /// </summary>
    public override void ReceiveGift(ReceiveGiftData receiveGiftData)
    {
        if (receiveGiftData == null) return;

        if (receiveGiftData.userid == NetManager.Instance().userData.userid)
        {
            Avalon_GameRootControl.Instance().StartAvalonSendGiftAnim(receiveGiftData);
        }
        else
        {
            Avalon_GameRootControl.Instance().PlayAvalonGiftAnim(receiveGiftData);
        }
    }

    public override void RecvMessageInGame(string message, MessageBaseBean msg)
    {
        if (avalonVoiceCtrl == null)
        {
            AvalonVoiceCtrl = GameObject.Find("Canvas/GameRoot").GetComponent<Avalon_GVoiceControl>();
        }
        // Countdown ticks skip the queue, so the timer keeps moving while a longer handler, such
        // as a vote result panel, still holds the busy flag.
        if (msg.code == (int)NetCmd.TIMENUM)
        {
            TIMENUM(msg);
            return;
        }

        // Runs at once when idle; otherwise the message waits. For example, with one handler
        // running and eight messages waiting, a ninth arrival makes the count nine and calls
        // RequestRecoverData. Every further arrival calls it again, and the queue is not trimmed.
        if (bmessageIsExecutting == false)
        {
            ExecuteMessage(msg);
        }
        else
        {
            messageQueue.Enqueue(msg);
            if (messageQueue.Count > 8)
            {
                RequestRecoverData();
            }
        }
    }

    /// <summary>
    /// Every handler calls this when it is done, either directly or as a callback after audio or an
    /// animation. It clears the busy flag and starts the next queued message. When handlers end
    /// synchronously, the queue therefore drains through nested calls inside this one call.
    /// </summary>
    public void MessageEndCallback()
    {
        Debug.Log("end " + code);
        bmessageIsExecutting = false;
        if (messageQueue.Count == 0)
        {
            return;
        }

        MessageBaseBean msg = messageQueue.Dequeue();
        ExecuteMessage(msg);
    }

    void RequestRecoverData()
    {

    }
    /// <summary>
    /// Code of the message started last; it is used only in the start and end log lines.
    /// </summary>
    int code;

    /// <summary>
    /// Every case handler must end by calling MessageEndCallback, either directly or through a
    /// callback. Otherwise bmessageIsExecutting stays true and every later message stays queued.
    /// Unknown codes end at once through the default case.
    /// </summary>
    public void ExecuteMessage(MessageBaseBean msg)
    {
        code = msg.code;
        Debug.Log("start " + code);
        bmessageIsExecutting = true;
        switch (msg.code)
        {
            case (int)NetCmd.FLUSH_PLAYER:
                FLUSH_PLAYER(msg);
                break;
            
            case (int)NetCmd.START:
                START(msg);
                break;
            
            case (int)NetCmd.STARTSPEAK:
                STARTSPEAK(msg);
                break;
            
            case (int)NetCmd.STARTTEAMMAKE:
                STARTTEAMMAKE(msg);
                break;
            
            case (int)NetCmd.STARTTEAMVOTE:
                STARTTEAMVOTE(msg);
                break;
            
            case (int)NetCmd.TEAMVOTERESULT:
                TEAMVOTERESULT(msg);
                break;

            case (int)NetCmd.STARTACTIONVOTE:
                STARTACTIONVOTE(msg);
                break;
            
            case (int)NetCmd.ACTIONRESULT:
                ACTIONRESULT(msg);
                break;
            
            case (int)NetCmd.STARTNEXTACTION:
                STARTNEXTACTION(msg);
                break;
            
            case (int)NetCmd.KILLMEILIN:
                KILLMEILIN(msg);
                break;

            case (int)NetCmd.GAMEINFO:
                GAMEINFO(msg);
                break;
            
            case (int)NetCmd.GETGAMEINFO:
                GETGAMEINFO(msg);
                break;

            case (int)NetCmd.GAME_OVER:
                GAME_OVER(msg);
                break;
            
            case (int)NetCmd.GAMEMSG:
                GAMEMSG(msg);
                break;
           
            default:
                MessageEndCallback();
                break;
        }
    }

    /// <summary>
    /// There is nothing to redraw for this code, so the message ends at once.
    /// </summary>
    private void FLUSH_PLAYER(MessageBaseBean msg)
    {
        MessageEndCallback();
    }

    /// <summary>
    /// Rebuilds the table from a full state snapshot: roles, team maker, mission history and
    /// offline marks, then the prompt for the current state. The flags decide how it ends. By
    /// default it plays the confirm sound and ends after it. isPlayAudio false ends at once.
    /// isPlayAudio false with isSync true never ends, because sync does not run through the queue.
    /// </summary>
    private void START(MessageBaseBean msg, bool isPlayAudio = true, bool isSync = false)
    {
       var playerRoot = Avalon_GameRootControl.Instance().playerRoot.GetComponent<Avalon_PlayerRootControl>();
       playerRoot.Init();
        JsonData data = JsonMapper.ToObject(msg.body);
        // playerroles holds one role value per seat, indexed the same way as the room member list,
        // so its length sets the player count.
        List<int> playerroles = JsonMapper.ToObject<List<int>>(data["playerroles"].ToJson());
        int myIndex = NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(NetManager.Instance().userData.userid);

        // Only a seated player is given a role and shown ConfirmRoles; a watcher gets myIndex -1.
        if(Avalon_Data.Instance().runMode == RunMode.Online)
        {
            int myRole = playerroles[myIndex];
            Avalon_Data.Instance().myIndex = myIndex;
            Avalon_Data.Instance().myRole = myRole;
            Avalon_GameRootControl.Instance().ConfirmRoles(playerroles, myRole, myIndex);
        }
        else
        {
            Avalon_Data.Instance().myIndex = -1;
        }

        Avalon_Data.Instance().playerCount = playerroles.Count;
        Avalon_Data.Instance().playerroles = playerroles;
        Avalon_Data.Instance().makerId = (int)data["teammaker"];
        Avalon_GameRootControl.Instance().InitMainUI(playerroles.Count);
        int state = (int)data["state"];
        Avalon_Data.Instance().state = state;

        // The history must be mapped before ShowActionResult draws it.
        MapperActionResult(data);
        
        Avalon_GameRootControl.Instance().ShowActionResult();

        Avalon_GameRootControl.Instance().ShowMakerIcon();

        Avalon_GameRootControl.Instance().RefreshOffline();

        // state picks which prompt to rebuild, judged by what each branch draws: 0 shows none, 1 a
        // speaking turn, 2 team picking, 3 the team vote, 4 the mission vote, and 5 the
        // assassination target choice.
        switch (state)
        {
            case 0:
                break;

            case 1:
                int userId = (int)data["nowactionuserid"];
                int userIndex = NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(userId);
                // The speaker opens the mic and everyone else closes it. Seat numbers shown are
                // the list index plus one, so index 2 shows as player 3.
                if (userId == NetManager.Instance().userData.userid)
                {
                    Debug.Log(Time.time);
                    AvalonVoiceCtrl.StartMic();
                    Debug.Log("start mic");
                    Avalon_GameRootControl.Instance().ChangeTitle("请开始发言");
                }
                else
                {
                    AvalonVoiceCtrl.EndMic();
                    Debug.Log("end mic");
                    Avalon_GameRootControl.Instance().ChangeTitle(string.Format("请{0}号玩家发言", userIndex + 1));
                }

                Avalon_GameRootControl.Instance().ShowPlayerSpeakIcon(userIndex);
                break;
            
            case 2:
                // The maker's seat is looked up from its user id, and only the maker gets the
                // member picker.
                int markerIndex = NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(Avalon_Data.Instance().makerId);
                if (Avalon_Data.Instance().makerId == NetManager.Instance().userData.userid)
                {
                    Avalon_GameRootControl.Instance().ChangeTitle("请选择任务队员");
                    Avalon_GameRootControl.Instance().LeaderChooseMember();
                }
                else
                {
                    Avalon_GameRootControl.Instance().ChangeTitle(string.Format("等待队长：{0}号玩家选择队员", markerIndex+1));
                }
                break;

            case 3:
                // Only a user found in the room list reads canvote; others just get the vote
                // title. canvote 1 opens the team vote panel with the maker and the chosen member
                // seats.
                if (NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(NetManager.Instance().userData.userid) != -1)
                {
                    int canvote = (int)data["canvote"];
                    if (canvote == 1)
                    {
                        List<int> teammembers = JsonMapper.ToObject<List<int>>(data["teamdata"]["teammembers"].ToJson());
                        Avalon_GameRootControl.Instance().ShowPanelVote(Avalon_Data.Instance().makerId, teammembers);
                        Avalon_GameRootControl.Instance().ChangeTitle("开始队伍投票");
                    }
                    else
                    {
                        Avalon_GameRootControl.Instance().ChangeTitle("开始队伍投票");
                    }
                }
                else
                {
                  Avalon_GameRootControl.Instance().ChangeTitle("开始队伍投票");
                }

                break;
            
            case 4:
                if (NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(NetManager.Instance().userData.userid) != -1)
                {
                    // canvote 1 opens the mission vote panel, 2 shows the vote title without a
                    // panel, and any other value shows the waiting title.
                    int canvote = (int)data["canvote"];
                    if (canvote == 1)
                    {
                        Avalon_GameRootControl.Instance().ShowPanelActionVote();
                        Avalon_GameRootControl.Instance().ChangeTitle("开始任务投票");
                    }
                    else if(canvote == 2)
                    {
                        Avalon_GameRootControl.Instance().ChangeTitle("开始任务投票");
                    }
                    else
                    {
                        Avalon_GameRootControl.Instance().ChangeTitle("等待队员玩家任务投票");
                    }
                }
                else
                {
                    Avalon_GameRootControl.Instance().ChangeTitle("等待队员玩家任务投票");
                }
                break;

            case 5:
                Avalon_GameRootControl.Instance().KillMeiLin();
                // The player holding role value 6 makes the choice. Everyone else is told which
                // seat will choose, computed as the first index of 6 in playerroles plus one.
                if (Avalon_Data.Instance().myRole == 6)
                {
                    Avalon_GameRootControl.Instance().ChangeTitle("开始选择刺杀目标");
                }
                else
                {
                    int meilinIndex = Avalon_Data.Instance().playerroles.IndexOf(6);
                    Avalon_GameRootControl.Instance().ChangeTitle(string.Format("等待{0}号玩家选择刺杀目标", meilinIndex+1));
                }
                break;
        }

        if (isPlayAudio)
        {
            AvalonVoiceCtrl.PlayAudio(audioType.Confirm, MessageEndCallback);
        }
        else if (!isSync)
        {
            MessageEndCallback();
        }
    }

    /// <summary>
    /// Announces the next speaker by seat. For the local speaker, the mic opens and the message
    /// ends only after the seat audio finishes. For anyone else, the mic closes and the message
    /// ends at once. The speak icon and maker update below run before either ending, since the
    /// audio callback comes later.
    /// </summary>
    private void STARTSPEAK(MessageBaseBean msg)
    {
        AvalonVoiceCtrl.StopBgMusic();

        JsonData data = JsonMapper.ToObject(msg.body);
        int userid = (int)data["userid"];
        int index = NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(userid);
        if (userid == NetManager.Instance().userData.userid)
        {
            Avalon_GameRootControl.Instance().ChangeTitle("请开始发言");
            AvalonVoiceCtrl.PlayAudio(index, delegate {
                AvalonVoiceCtrl.StartMic();
                MessageEndCallback();
            });
        }
        else
        {
            AvalonVoiceCtrl.PlayAudio(index);
            AvalonVoiceCtrl.EndMic();
            Avalon_GameRootControl.Instance().ChangeTitle(string.Format("请{0}号玩家发言", index + 1));

            MessageEndCallback();
        }

        Avalon_GameRootControl.Instance().ShowPlayerSpeakIcon(index);


        Avalon_Data.Instance().makerId = (int)data["teammaker"];
        Avalon_GameRootControl.Instance().ShowMakerIcon();
    }

    /// <summary>
    /// Closes the mic and refreshes state and mission history. It updates the player count only
    /// when the body carries playerroles, then announces the team maker and ends at once.
    /// </summary>
    private void STARTTEAMMAKE(MessageBaseBean msg)
    {

        AvalonVoiceCtrl.CloseMic();

        JsonData data = JsonMapper.ToObject(msg.body);
        Avalon_Data.Instance().state = (int)data["state"];

        MapperActionResult(data);

        if (data.Keys.Contains("playerroles"))
        {
            List<int> playerroles = JsonMapper.ToObject<List<int>>(data["playerroles"].ToJson());
            Avalon_Data.Instance().playerCount = playerroles.Count;
        }

        int makerId = (int)data["teammaker"];
        int makerIndex = NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(makerId);
        // Plays the maker's seat audio combined with the team-making prompt.
        AvalonVoiceCtrl.PlayCombineAudio(makerIndex, audioType.TeamMake);

        Avalon_Data.Instance().makerId = makerId;
        if (makerId == NetManager.Instance().userData.userid)
        {
            Avalon_GameRootControl.Instance().ChangeTitle("请选择任务队员");
            Avalon_GameRootControl.Instance().LeaderChooseMember();
        }
        else
        {
            Avalon_GameRootControl.Instance().ChangeTitle(string.Format("等待队长：{0}号玩家选择队员", makerIndex+1));
        }

        Avalon_GameRootControl.Instance().ShowPlayerSpeakIcon(-1);

        Avalon_GameRootControl.Instance().ShowMakerIcon();

        MessageEndCallback();
    }

    private void STARTTEAMVOTE(MessageBaseBean msg)
    {

        // The team-make music starts only after the vote announcement finishes. The message itself
        // ends at the bottom without waiting for that sound.
        AvalonVoiceCtrl.PlayAudio(audioType.TeamVote, delegate {

            AvalonVoiceCtrl.PlayTeamMakeMusic();

        });

        JsonData data = JsonMapper.ToObject(msg.body);
        Avalon_Data.Instance().state = (int)data["state"];

        int teammakerId = (int)data["teammaker"];
        if (NetManager.Instance().userData.userid == teammakerId)
        {
            // The maker's own confirm UI is cleared before the vote panel opens.
            Avalon_GameRootControl.Instance().ClearConfirmUI();
        }
        List<int> members = JsonMapper.ToObject<List<int>>(data["teammembers"].ToJson());
        // Watchers get the vote title but no vote panel.
        if (Avalon_Data.Instance().runMode == RunMode.Online)
        {
            Avalon_GameRootControl.Instance().ShowPanelVote(teammakerId, members);
        }
        Avalon_GameRootControl.Instance().ChangeTitle("开始队伍投票");

        Avalon_GameRootControl.Instance().ShowPlayerSpeakIcon(-1);

        MessageEndCallback();
    }

    /// <summary>
    /// Plays the pass or fail sound, builds the seat lists of agreeing and disagreeing voters, and
    /// ends only when the result panel calls back.
    /// </summary>
    private void TEAMVOTERESULT(MessageBaseBean msg)
    {

        AvalonVoiceCtrl.StopBgMusic();

        JsonData data = JsonMapper.ToObject(msg.body);
        int isagree = (int)data["isagree"];
        if (isagree == 1)
        {
            AvalonVoiceCtrl.PlayAudio(audioType.TeamSuccess);
        }
        else
        {
            AvalonVoiceCtrl.PlayAudio(audioType.TeamFail);
        }

        JsonData teamdata = data["teamdata"];
        int teammakerId = (int)data["teammaker"];

        List<int> agreeusers = new List<int>();
        List<int> disagreeusers = new List<int>();
        List<int> teammembers = JsonMapper.ToObject<List<int>>(teamdata["teammembers"].ToJson());
        List<RoomMemberData> members = NetManager.Instance().userData.roomMemberDataList;
        // Each vote is read from the body under the voter's user id as a string key, for every
        // room member. Any value other than 1 counts as disagreeing. For example, members with ids
        // 11, 12 and 13 voting 1, 0, 1 give agree [0, 2] and disagree [1].
        foreach (RoomMemberData memberData in members)
        {
            int userid = memberData.userid;
            int vote = (int)data[userid.ToString()];
            if (vote == 1)
            {
                agreeusers.Add(members.FindIndex(p => { return p.userid == userid; }));
            }
            else
            {
                disagreeusers.Add(members.FindIndex(p => { return p.userid == userid; }));
            }
        }

        int teammakerIndex = NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(teammakerId);

        Avalon_GameRootControl.Instance().ChangeTitle("队伍投票结束");

        Avalon_GameRootControl.Instance().ShowPanelVoteResult(
            isagree, teammakerIndex,
            teammembers,
            agreeusers, disagreeusers,
            MessageEndCallback);

        Avalon_GameRootControl.Instance().ShowPlayerSpeakIcon(-1);
    }

    private void STARTACTIONVOTE(MessageBaseBean msg)
    {

        AvalonVoiceCtrl.PlayAudio(audioType.MissionVote, delegate {

            AvalonVoiceCtrl.PlayActionMusic();
        });

        AvalonVoiceCtrl.CloseMic();

        JsonData data = JsonMapper.ToObject(msg.body);
        List<int> members = JsonMapper.ToObject<List<int>>(data["teammembers"].ToJson());
        if (Avalon_Data.Instance().runMode == RunMode.Online)
        {
            if (members.Contains(NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(NetManager.Instance().userData.userid)))
            {
                Avalon_GameRootControl.Instance().ShowPanelActionVote();
                Avalon_GameRootControl.Instance().ChangeTitle("开始任务投票");
            }
            else
            {
                CommonFunc.ShowMessage("等待队员玩家任务投票");
            }
        }
        else
        {
            CommonFunc.ShowMessage("等待队员玩家任务投票");
        }

        Avalon_GameRootControl.Instance().ShowPlayerSpeakIcon(-1);

        MessageEndCallback();
    }

    /// <summary>
    /// The mission history arrives as a JSON string inside the body, so it is parsed a second time
    /// before mapping.
    /// </summary>
    private void ACTIONRESULT(MessageBaseBean msg)
    {
        AvalonVoiceCtrl.StopBgMusic();

        JsonData data = JsonMapper.ToObject(msg.body);
        string gameinfo = (string)data["gameinfo"];
        JsonData gameinfoJson = JsonMapper.ToObject(gameinfo);

        MapperActionResult(gameinfoJson);

        Avalon_GameRootControl.Instance().ShowActionResult();
        int issucess = (int)data["issucess"];
        JsonData teamdata = data["teamdata"];
        int teammakerId = (int)data["teammaker"];
       
        List<int> teammembers = JsonMapper.ToObject<List<int>>(teamdata["teammembers"].ToJson());
        int agreeCount = 0;

        // teammembers holds seat indexes, which are mapped to user ids to find each vote key. For
        // example, seats [0, 2, 3] voting 1, 0, 1 give agreeCount 2 and disagreeCount 1.
        foreach (int userinfoindex in teammembers)
        {
            int userid = NetManager.Instance().userData.roomMemberDataList[userinfoindex].userid;
            int vote = (int)data[userid.ToString()];
            if (vote == 1)
            {
                agreeCount++;
            }
        }

        int disagreeCount = teammembers.Count - agreeCount;
        int teammakerIndex = NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(teammakerId);
        Avalon_GameRootControl.Instance().ChangeTitle("任务执行结果");

        // The message ends when the result panel calls back; the success or fail sound starts
        // alongside the panel.
        Avalon_GameRootControl.Instance().ShowActionVoteResult(
            issucess, teammakerIndex,
            teammembers,
            agreeCount, disagreeCount
            , MessageEndCallback
            );

        if (issucess == 1)
        {
            AvalonVoiceCtrl.PlayAudio(audioType.MissionSuccess);
            
        }
        else
        {
            AvalonVoiceCtrl.PlayAudio(audioType.MissionFail);
        }

        Avalon_GameRootControl.Instance().ShowPlayerSpeakIcon(-1);
    }

    /// <summary>
    /// Only shows a notice, then ends at once.
    /// </summary>
    private void STARTNEXTACTION(MessageBaseBean msg)
    {
        CommonFunc.ShowMessage("开始执行新的任务回合");
        MessageEndCallback();
    }

    /// <summary>
    /// Enters the target choice with the same title rules as START state 5, and ends at once
    /// without waiting for the sound.
    /// </summary>
    private void KILLMEILIN(MessageBaseBean msg)
    {
        AvalonVoiceCtrl.PlayAudio(audioType.AssassinStart);
        JsonData data = JsonMapper.ToObject(msg.body);
        Avalon_Data.Instance().state = (int)data["state"];
        Avalon_GameRootControl.Instance().KillMeiLin();
        if (Avalon_Data.Instance().myRole == 6)
        {
            Avalon_GameRootControl.Instance().ChangeTitle("开始选择刺杀目标");
        }
        else
        {
            int meilinIndex = Avalon_Data.Instance().playerroles.IndexOf(6);
            Avalon_GameRootControl.Instance().ChangeTitle(string.Format("等待{0}号玩家选择刺杀目标", meilinIndex+1));
        }

        Avalon_GameRootControl.Instance().ShowPlayerSpeakIcon(-1);

        MessageEndCallback();
    }

    private void GAMEINFO(MessageBaseBean msg)
    {
        // Redraws from the snapshot with no prompt; START ends the message.
        START(msg, false);
    }

    private void GETGAMEINFO(MessageBaseBean msg)
    {
        MessageEndCallback();
    }

    /// <summary>
    /// wintype 1 and 3 carry the assassination record: 3 counts as a success and 1 as a failure,
    /// each with its own sound. The assassin result panel plays first and the final result after
    /// it, and the message ends only when the final result calls back. Other wintype values go
    /// straight to the final result.
    /// </summary>
    private void GAME_OVER(MessageBaseBean msg)
    {
        AvalonVoiceCtrl.EndMic();

        Avalon_GameRootControl.Instance().ChangeTitle("游戏结束");
        JsonData data = JsonMapper.ToObject(msg.body);
        if (Avalon_Data.Instance().myRole == 6)
        {
            Avalon_GameRootControl.Instance().ClearConfirmUI();
        }
        int wintype = (int)data["wintype"];
        if (wintype == 1 || wintype == 3)
        {
            JsonData cishadata = data["cishadata"];
            int fromuserid = (int)cishadata["fromuserid"];
            int toindex = (int)cishadata["toindex"];
            // fromindex is the seat of the acting user, looked up by user id; toindex already
            // arrives as a seat index.
            int fromindex = NetManager.Instance().userData.roomMemberDataList.FindIndex(p => { return p.userid == fromuserid; });
            bool success = wintype == 3 ? true : false;

            if (wintype == 1)
            {
                AvalonVoiceCtrl.PlayAudio(audioType.AssassionFail);
            }
            else if (wintype == 3)
            {
                AvalonVoiceCtrl.PlayAudio(audioType.AssassionSuccess);
            }
            Avalon_GameRootControl.Instance().ShowAssassinResult(success, fromindex, toindex, delegate {
                Avalon_GameRootControl.Instance().ShowGameResult(data, MessageEndCallback);
            });       
        }
        else 
        {
            Avalon_GameRootControl.Instance().ShowGameResult(data, MessageEndCallback);
        }

        Avalon_GameRootControl.Instance().ShowPlayerSpeakIcon(-1);
    }

    private void GAMEMSG(MessageBaseBean msg)
    {
        MessageEndCallback();
    }

    /// <summary>
    /// Drops ticks not marked as coming from the server, then starts the countdown for the given
    /// user. It never touches the busy flag or calls MessageEndCallback.
    /// </summary>
    private void TIMENUM(MessageBaseBean msg)
    {
        if (!msg.fromserver)
        {
            return;
        }
        JsonData data = JsonMapper.ToObject(msg.body);
        int timenum = (int)data["timenum"];
        int userid = (int)data["userid"];
        Avalon_GameRootControl.Instance().StartCountDown(timenum, userid);
    }

    /// <summary>
    /// Redraws offline markers when room membership changes.
    /// </summary>
    public override void RefreshMembersInRoom()
    {
        Avalon_GameRootControl.Instance().RefreshOffline();
    }

    /// <summary>
    /// Chooses the run mode from room membership: Watch when the member list is null, empty or
    /// lacks the local user, otherwise Online. START and the vote handlers read this mode to decide
    /// whether to show roles and panels.
    /// </summary>
    internal static void ResetBeforeLoadAvalon()
    {
        List<RoomMemberData> members = NetManager.Instance().userData.roomMemberDataList;
        if (members == null || members.Count == 0)
        {
            Avalon_Data.Instance().runMode = RunMode.Watch;
        }
        else
        {
            int myIndex = members.FindIndex(d =>
            {
                return d.userid == NetManager.Instance().userData.userid;
            });
            if (myIndex == -1)
            {
                Avalon_Data.Instance().runMode = RunMode.Watch;
            }
            else
            {
                Avalon_Data.Instance().runMode = RunMode.Online;
            }
        }
        // The mode is stored either way; InitGameMode applies it only when Instance() tests true.
        if (Avalon_GameRootControl.Instance())
        {
            Avalon_GameRootControl.Instance().InitGameMode();
        }
    }


    /// <summary>
    /// Copies the actionresult array into the shared actionresults list by position. The list grows
    /// as needed but never shrinks, so entries past the array keep their old values. Rounds with
    /// issucess 0 get only round and issucess, and their team fields stay as before. Other rounds
    /// also get the maker seat, member seats and vote counts.
    /// </summary>
    private void MapperActionResult(JsonData data)
    {
        List<JsonData> actionresultJson = JsonMapper.ToObject<List<JsonData>>(data["actionresult"].ToJson());
        List<Avalon.ActionResult> actionresults = Avalon_Data.Instance().actionresults;
        for (int i = 0; i < actionresultJson.Count; i++)
        {
            if (actionresults.Count <= i)
            {
                actionresults.Add(new Avalon.ActionResult());
            }
            JsonData eachActionResult = actionresultJson[i];

            actionresults[i].round = i + 1;
            actionresults[i].issucess = (int)eachActionResult["issucess"];

            if ((int)eachActionResult["issucess"] != 0)
            {
                JsonData teamdata = eachActionResult["teamdata"];
                actionresults[i].makerIndex = NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID((int)eachActionResult["teammaker"]);
                actionresults[i].membersIndex = JsonMapper.ToObject<List<int>>(teamdata["teammembers"].ToJson());
                int agreeCount = 0;
                foreach (int userinfoindex in actionresults[i].membersIndex)
                {
                    int userid = NetManager.Instance().userData.roomMemberDataList[userinfoindex].userid;
                    int vote = (int)eachActionResult[userid.ToString()];
                    if (vote == 1)
                    {
                        agreeCount++;
                    }
                }
                actionresults[i].agreeCount = agreeCount;
                actionresults[i].disagreeCount = actionresults[i].membersIndex.Count - agreeCount;
            }
        }

        // round becomes the position of the first entry with issucess 0, plus one. For issucess
        // values 1, 2, 0, 0, 0, round is 3; when no entry is 0, round is left unchanged.
        for (int i = 0; i < Avalon_Data.Instance().actionresults.Count; i++)
        {
            if (Avalon_Data.Instance().actionresults[i].issucess == 0)
            {
                Avalon_Data.Instance().round = i + 1;
                break;
            }
        }
    }
     
}
