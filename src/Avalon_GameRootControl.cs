/*
 * Shows the hidden-role table as plain text lines. Awake stores the instance, takes the title,
 * countdown, panel and history fields from Line, and logs the run mode. Seat changes go through
 * Avalon_PlayerRootControl, found on playerRoot: each call sets a field there and calls Refresh,
 * which rebuilds every seat line from the room members and Avalon_Data. Result methods pass their
 * done callback on to ShowPanel. Seat indices are zero-based in the data and shown plus one.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hidden-role game's table, in its plainest working form: the title, the countdown, the panel the server's
/// message opened, the mission history and the seats (under the scene's playerRoot), each shown as text. A result
/// panel stays up for ShowSeconds and then calls its callback, so the message queue moves on.
/// </summary>
public class Avalon_GameRootControl : TableRootControl
{
    /// <summary>
    /// Set only in Awake, so Instance returns null until this component has woken, and the last one
    /// to wake replaces any earlier one.
    /// </summary>
    static Avalon_GameRootControl instance;

    Text history;

    public static Avalon_GameRootControl Instance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        title = Line("Title");
        countDown = Line("CountDown");
        panel = Line("Panel");
        history = Line("History");
        InitGameMode();
    }

    /// <summary>
    /// GetComponent runs on each use, so playerRoot must carry an Avalon_PlayerRootControl or every
    /// seat call fails on a null reference.
    /// </summary>
    Avalon_PlayerRootControl Seats => playerRoot.GetComponent<Avalon_PlayerRootControl>();

    public void InitGameMode()
    {
        Debug.Log("mode: " + Avalon_Data.Instance().runMode);
    }

    public void InitMainUI(int count)
    {
        Seats.Show(count);
    }

    /// <summary>
    /// Only myRole is kept. The own-seat marker in Refresh comes from Avalon_Data.myIndex, not from
    /// the myIndex passed here.
    /// </summary>
    public void ConfirmRoles(List<int> roles, int myRole, int myIndex)
    {
        Seats.myRole = myRole;
        Seats.Refresh();
    }

    public void ShowMakerIcon()
    {
        Seats.Refresh();
    }

    public void ShowPlayerSpeakIcon(int seat)
    {
        Seats.speakingSeat = seat;
        Seats.Refresh();
    }

    public void RefreshOffline()
    {
        Seats.Refresh();
    }

    /// <summary>
    /// The whole history is rebuilt from actionresults on each call. For example, round 2 with
    /// issucess 1 and 3 for, 2 against gives "round 2: success (3/2); ", while issucess 0 prints
    /// "-" with no counts.
    /// </summary>
    public void ShowActionResult()
    {
        string text = "";
        foreach (Avalon.ActionResult r in Avalon_Data.Instance().actionresults)
            text += "round " + r.round + ": " + (r.issucess == 0 ? "-" : r.issucess == 1 ? "success" : "fail")
                + (r.issucess == 0 ? "" : " (" + r.agreeCount + "/" + r.disagreeCount + ")") + "; ";
        history.text = text;
    }

    public void LeaderChooseMember()
    {
        ShowPanel("choose the team");
    }

    public void ShowPanelVote(int makerUserid, List<int> seats)
    {
        ShowPanel("vote on the team " + Seats.Numbers(seats) + " of leader " + makerUserid);
    }

    public void ShowPanelActionVote()
    {
        ShowPanel("mission vote");
    }

    public void ClearConfirmUI()
    {
        panel.text = "";
    }

    public void KillMeiLin()
    {
        ShowPanel("assassination");
    }

    public void ShowPanelVoteResult(int isagree, int makerIndex, List<int> members, List<int> agreeSeats, List<int> disagreeSeats, Action done)
    {
        // makerIndex is a zero-based seat, so it is shown plus one; makerUserid in ShowPanelVote
        // is printed as it is.
        ShowPanel((isagree == 1 ? "team agreed: " : "team rejected: ") + Seats.Numbers(members) + " of leader " + (makerIndex + 1)
            + ", for " + Seats.Numbers(agreeSeats) + ", against " + Seats.Numbers(disagreeSeats), done);
    }

    public void ShowActionVoteResult(int issucess, int makerIndex, List<int> members, int agree, int disagree, Action done)
    {
        ShowPanel((issucess == 1 ? "mission success: " : "mission fail: ") + Seats.Numbers(members) + " of leader " + (makerIndex + 1)
            + ", " + agree + " for, " + disagree + " against", done);
    }

    public void ShowAssassinResult(bool success, int fromSeat, int toSeat, Action done)
    {
        ShowPanel("seat " + (fromSeat + 1) + " kills seat " + (toSeat + 1) + (success ? ": hit" : ": missed"), done);
    }

    public void ShowGameResult(JsonData data, Action done)
    {
        ShowPanel("game over: " + data.ToJson(), done);
    }

    public void StartCountDown(int timenum, int userid)
    {
        // The countdown shows the user's position in the room member list plus one, then the
        // seconds left.
        countDown.text = (NetManager.Instance().userData.GetIndexOfRoomMemberDataByUserID(userid) + 1) + ": " + timenum;
    }
}

/// <summary>
/// The seats: number, name, the leader, who speaks, who is offline, and the player's own role.
/// </summary>
public class Avalon_PlayerRootControl : MonoBehaviour
{
    public int speakingSeat = -1;
    public int myRole;
    readonly List<Text> seats = new List<Text>();

    /// <summary>
    /// Destroys the earlier seat objects, so calling Show again replaces the seats rather than
    /// adding more.
    /// </summary>
    public void Init()
    {
        foreach (Text seat in seats)
            Destroy(seat.gameObject);
        seats.Clear();
        speakingSeat = -1;
    }

    public void Show(int count)
    {
        Init();
        for (int i = 0; i < count; i++)
        {
            GameObject go = new GameObject("Seat_" + i);
            go.transform.SetParent(transform, false);
            seats.Add(go.AddComponent<Text>());
        }
        Refresh();
    }

    public void Refresh()
    {
        // Seat i is matched to room member i by list position. A seat past the end of the list
        // shows only its number, because a null nickName adds nothing to the string.
        List<RoomMemberData> members = NetManager.Instance().userData.roomMemberDataList;
        for (int i = 0; i < seats.Count; i++)
        {
            RoomMemberData member = i < members.Count ? members[i] : null;
            string text = (i + 1) + " " + member?.nickName;
            // The leader is matched by user id against makerId, but the own role is matched by
            // seat index against myIndex.
            if (member != null && member.userid == Avalon_Data.Instance().makerId) text += " [leader]";
            if (i == speakingSeat) text += " [speaks]";
            if (member != null && member.offLine) text += " [offline]";
            if (i == Avalon_Data.Instance().myIndex) text += " role " + myRole;
            seats[i].text = text;
        }
    }

    /// <summary>
    /// Turns zero-based seats into one-based numbers, for example [0, 2] becomes "[1 3]" and an
    /// empty list becomes "[]".
    /// </summary>
    public string Numbers(List<int> seatList)
    {
        List<string> numbers = new List<string>();
        foreach (int seat in seatList)
            numbers.Add((seat + 1).ToString());
        return "[" + string.Join(" ", numbers) + "]";
    }
}
