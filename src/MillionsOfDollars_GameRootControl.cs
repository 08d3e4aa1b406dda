/*
 * Draws the negotiation game's table as text from the shared MillionsOfDollars_Data, which the
 * message receiver fills before calling these methods. Methods that take a done callback pass it
 * to ShowPanel, KickPlayer or a delayed coroutine, so each step runs only after the previous one
 * finishes. The seat lines are built by MillionsOfDollars_PlayerRootControl, which keeps its own
 * per-seat overlays (roles shown, declarations, threaten cards) next to the shared data, so every
 * change ends with Seats.Refresh(). OverTurnEffect runs its two steps in order.
 */
using System;
using System.Collections.Generic;
using LitJson;
using MillionsOfDollars;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The negotiation game's table, in its plainest working form: the title, the round, the countdown, the panel the
/// server's message opened, the player's actions and the seats, each shown as text. An animation or result stays up
/// for ShowSeconds and then calls its callback, so the message queue moves on. The seats lie under the scene's playerRoot.
/// </summary>
public class MillionsOfDollars_GameRootControl : TableRootControl
{
    static MillionsOfDollars_GameRootControl instance;

    Text round, buttons;
    bool inputActive;

    public static MillionsOfDollars_GameRootControl Instance()
    {
        return instance;
    }

    void Awake()
    {
        // Set before InitGameMode and the Line lookups, so Instance() returns this component as
        // soon as Awake begins.
        instance = this;
        title = Line("Title");
        round = Line("Round");
        countDown = Line("CountDown");
        panel = Line("Panel");
        buttons = Line("Buttons");
        InitGameMode();
    }

    /// <summary>
    /// Looked up on every use, so each call site reads the component currently on playerRoot.
    /// </summary>
    MillionsOfDollars_PlayerRootControl Seats => playerRoot.GetComponent<MillionsOfDollars_PlayerRootControl>();

    public void InitGameMode()
    {
        Debug.Log("mode: " + MillionsOfDollars_Data.Instance().runMode);
    }

    public void ActiveInput(bool active)
    {
        inputActive = active;
    }

    public void UpdateUI()
    {
        round.text = "round " + MillionsOfDollars_Data.Instance().gameRound;
        Seats.Refresh();
    }

    /// <summary>
    /// In the talk phase a seated player still in the round may act.
    /// </summary>
    public void UpdateButtons()
    {
        MillionsOfDollars_Data data = MillionsOfDollars_Data.Instance();
        // The && chain tests myIndex >= 0 before indexing, so a spectator with myIndex -1 never
        // indexes playerDataList. For example, online, gameState 2, myIndex 1 and seat 1 not out
        // gives the action line.
        bool canAct = data.runMode == RunMode.Online && data.gameState == 2 && data.myIndex >= 0 && !data.playerDataList[data.myIndex].isOut;
        buttons.text = canAct ? "deal, threaten, declare, quit or insist" : "";
    }

    public void RefreshOffline()
    {
        Seats.Refresh();
    }

    public void StartCountDown(int timenum, int userid)
    {
        // FindIndex gives -1 for an unknown userid, so the text starts "0"; userid found at index
        // 2 with timenum 15 shows "3: 15".
        int seat = MillionsOfDollars_Data.Instance().playerDataList.FindIndex(p => p.userid == userid);
        countDown.text = (seat + 1) + ": " + timenum;
    }

    public void StopCountDown()
    {
        countDown.text = "";
    }

    public void ShowChooseRolePanel(List<int> roles)
    {
        ShowPanel("choose a role of " + string.Join(" ", roles));
    }

    public void HideChooseRolePanel()
    {
        panel.text = "";
    }

    public void ShowChooseKickPanel(List<int> roles, Action done = null)
    {
        ShowPanel("choose whom to kick: roles " + string.Join(" ", roles), done);
    }

    public void HideChooseKickPanel()
    {
        panel.text = "";
    }

    public void ShowChooseRoleResult(int seat, Action done)
    {
        ShowPanel("seat " + (seat + 1) + " has chosen", done);
    }

    public void AnimUpdatePlayerRole(int seat, int role)
    {
        // Keyed by seat index; Refresh shows any role other than 0.
        Seats.shownRoles[seat] = role;
        Seats.Refresh();
    }

    public void AnimShowRandomRoles(Action done)
    {
        ShowPanel("random roles " + string.Join(" ", MillionsOfDollars_Data.Instance().randomRoles), done);
    }

    public void UpdateAllPlayerDollars(List<int> dollars, int ticket)
    {
        // Bounded by both lists, so extra values or extra players are left as they are.
        for (int i = 0; i < dollars.Count && i < MillionsOfDollars_Data.Instance().playerDataList.Count; i++)
            MillionsOfDollars_Data.Instance().playerDataList[i].dollars = dollars[i];
        Seats.Refresh();
    }

    public void DealAnim(int from, int to, Action done)
    {
        ShowPanel("seat " + (from + 1) + " deals with seat " + (to + 1), done);
    }

    public void ShowRecvDeal(int from, int num)
    {
        Debug.Log("seat " + (from + 1) + " gives you " + num);
    }

    public void ShowThreatenResult(int toSeat, int role)
    {
        ShowPanel("seat " + (toSeat + 1) + " is role " + role);
    }

    public void UpdatePlayerThreatenCardCount(int seat, int count)
    {
        Seats.threatenCards[seat] = count;
        Seats.Refresh();
    }

    public void UpdatePlayerState(int seat, int state)
    {
        // Refresh reads playerState from the shared data, so the seat shows whatever state that
        // data holds.
        Seats.Refresh();
    }

    public void UpdateOnePlayerDollars(int seat, int delta, int total, bool anim)
    {
        MillionsOfDollars_Data.Instance().playerDataList[seat].dollars = total;
        // Only total is stored; delta is just logged, with a "+" added when it is zero or more:
        // seat 1, delta 5, total 20 logs "seat 2 +5 = 20".
        Debug.Log("seat " + (seat + 1) + " " + (delta >= 0 ? "+" : "") + delta + " = " + total);
        Seats.Refresh();
    }

    public void UpdateDeclareRole(int seat, int role)
    {
        // Shares the declared slot with UpdateDeclareAttitude, so the later call replaces the
        // earlier text.
        Seats.declared[seat] = "says role " + role;
        Seats.Refresh();
    }

    public void UpdateDeclareAttitude(int seat, int attitude)
    {
        Seats.declared[seat] = "attitude " + attitude;
        Seats.Refresh();
    }

    public void ResetUIForStartRob()
    {
        panel.text = "";
        Seats.declared.Clear();
        Seats.Refresh();
    }

    /// <summary>
    /// The seats of one role leave the robbery, one role after another; nothing to kick moves on at once.
    /// </summary>
    public void KickPlayer(List<int> seats, int role, Action done, bool nothingToKick, bool afterInformantChoice)
    {
        // Calls done at once so the message queue keeps moving when no panel is shown.
        if (nothingToKick || seats.Count == 0)
        {
            done();
            return;
        }
        // Seats arrive 0-based and are shown 1-based: [0, 2] becomes "seats 1 3".
        List<string> numbers = seats.ConvertAll(s => (s + 1).ToString());
        ShowPanel("seats " + string.Join(" ", numbers) + " (role " + role + ") are kicked out", done);
    }

    public void Delayfinish(Action done)
    {
        // Waits the same ShowSeconds as a panel, but shows nothing.
        StartCoroutine(After(ShowSeconds, done));
    }

    public void RoundEnd(JsonData data, Action done)
    {
        ShowPanel("round result: " + data.ToJson(), done);
    }
}

/// <summary>
/// The seats: number, name, dollars, the role shown, the state, what was declared and the threaten cards.
/// </summary>
public class MillionsOfDollars_PlayerRootControl : MonoBehaviour
{
    public Dictionary<int, int> shownRoles = new Dictionary<int, int>();
    public Dictionary<int, string> declared = new Dictionary<int, string>();
    public Dictionary<int, int> threatenCards = new Dictionary<int, int>();
    readonly List<Text> seats = new List<Text>();

    public void Init()
    {
        // Clears all three overlays, then shows only the player's own role; a spectator (myIndex
        // -1) sees none.
        shownRoles.Clear();
        declared.Clear();
        threatenCards.Clear();
        MillionsOfDollars_Data data = MillionsOfDollars_Data.Instance();
        if (data.myIndex >= 0)
            shownRoles[data.myIndex] = data.playerDataList[data.myIndex].role;
        Refresh();
    }

    public void Refresh()
    {
        List<PlayerData> players = MillionsOfDollars_Data.Instance().playerDataList;
        // Text objects are created as more players appear and are never destroyed; seats beyond
        // the player count are hidden just below.
        while (seats.Count < players.Count)
        {
            GameObject go = new GameObject("Seat_" + seats.Count);
            go.transform.SetParent(transform, false);
            seats.Add(go.AddComponent<Text>());
        }
        for (int i = 0; i < seats.Count; i++)
        {
            seats[i].gameObject.SetActive(i < players.Count);
            if (i >= players.Count)
                continue;
            PlayerData p = players[i];
            // A player not in roomMemberDataList gets a null member, so the name is empty and no
            // offline mark is added.
            RoomMemberData member = NetManager.Instance().userData.roomMemberDataList.Find(m => m.userid == p.userid);
            string text = (i + 1) + " " + member?.nickName + " " + p.dollars;
            if (shownRoles.ContainsKey(i) && shownRoles[i] != 0) text += " role " + shownRoles[i];
            // Being out is shown instead of insisting when both hold.
            if (p.isOut) text += " [out]";
            else if (p.playerState == 3) text += " [insists]";
            if (declared.ContainsKey(i)) text += " " + declared[i];
            if (threatenCards.ContainsKey(i)) text += " threaten " + threatenCards[i];
            if (member != null && member.offLine) text += " [offline]";
            seats[i].text = text;
        }
    }
}

/// <summary>
/// The table's flip between rounds: the new round is laid while the table is turned, then the flip ends.
/// </summary>
public static class OverTurnEffect
{
    public static void StartOverTurnEffect(Action turned, Action finished)
    {
        // Both callbacks run at once in this order, so the round is laid out before the flip
        // reports that it has finished.
        turned();
        finished();
    }
}
