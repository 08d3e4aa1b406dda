// Gizmos' pop-up views, in their plainest working form. Each starts hidden, shows its content as Text lines and offers what its callbacks allow as buttons (child objects named Btn_..., per card under Card_0, Card_1 ...), which call them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Gizmos_ViewControl : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void CloseView()
    {
        gameObject.SetActive(false);
    }

    protected void Clear()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
    }

    protected Transform AddLine(Transform parent, string name, string text)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<Text>().text = text;
        return go.transform;
    }

    protected void AddButton(Transform parent, string name, string text, Action onClick)
    {
        AddLine(parent, name, text).gameObject.AddComponent<Button>().onClick.AddListener(() => onClick());
    }

    protected static Gizmos_PlayerBean Me(Gizmos_GameControl gc)
    {
        return gc.playerControls[gc.meSeat].playerBean;
    }

    /// <summary>
    /// A build is left this turn for the card, and the player can pay it.
    /// </summary>
    protected static bool CanBuild(Gizmos_PlayerBean player, Gizmos_CardBean card, bool isSearch)
    {
        return (player.enableBuildCardNum > 0 || card.level == 1 && player.enableFreeBuildCard1Num > 0)
            && Gizmos_Tool.ComputePayBalls(player, card, isSearch) != null;
    }
}

/// <summary>
/// A face-up card clicked: file it or build it.
/// </summary>
public class Gizmos_ChooseCardControl : Gizmos_ViewControl
{
    public void ShowCard(Gizmos_GameControl gc, Gizmos_CardBean card, Action onOrder, Action onBuild)
    {
        Clear();
        Gizmos_PlayerBean player = Me(gc);
        AddLine(transform, "Card", Gizmos_CardControl.Describe(card));
        if (player.enableOrderNum > 0)
            AddButton(transform, "Btn_Order", "file", () => { gc.audioPlayer.playSound(gc.sound_orderCard); CloseView(); onOrder(); });
        if (CanBuild(player, card, false))
            AddButton(transform, "Btn_Build", "build", () => { gc.audioPlayer.playSound(gc.sound_buildBtn); CloseView(); onBuild(); });
        AddButton(transform, "Btn_Close", "close", CloseView);
    }
}

/// <summary>
/// The cards a research shows, top first: file or build one of them, or close (all go back).
/// </summary>
public class Gizmos_SearchCardsControl : Gizmos_ViewControl
{
    public void ShowCard(Gizmos_GameControl gc, List<GameObject> cards, Action<int> onOrder, Action<int> onBuild, Action onClose)
    {
        Clear();
        Gizmos_PlayerBean player = Me(gc);
        for (int i = 0; i < cards.Count; i++)
        {
            int index = i;
            Gizmos_CardBean card = cards[i].GetComponent<Gizmos_CardControl>().cardBean;
            Transform line = AddLine(transform, "Card_" + i, Gizmos_CardControl.Describe(card));
            if (player.enableOrderNum > 0)
                AddButton(line, "Btn_Order", "file", () => { gc.audioPlayer.playSound(gc.sound_orderCard); CloseView(); onOrder(index); });
            if (CanBuild(player, card, true))
                AddButton(line, "Btn_Build", "build", () => { gc.audioPlayer.playSound(gc.sound_buildBtn); CloseView(); onBuild(index); });
        }
        AddButton(transform, "Btn_Close", "close", () => { CloseView(); onClose(); });
    }
}

/// <summary>
/// A seat's archive; on the user's own turn a card he can pay can be built from it.
/// </summary>
public class Gizmos_ShowCardsBoardControl : Gizmos_ViewControl
{
    public void ShowCard(Gizmos_GameControl gc, int seat, Action<int> onBuildWantIndex)
    {
        Clear();
        Gizmos_PlayerBean player = gc.playerControls[seat].playerBean;
        bool myTurn = seat == gc.meSeat && gc.turnSeat == seat && gc.playerActionState == 1;
        AddLine(transform, "Title", player.nickname + ": archive");
        for (int i = 0; i < player.wantCards.Count; i++)
        {
            int index = i;
            Transform line = AddLine(transform, "Card_" + i, Gizmos_CardControl.Describe(player.wantCards[i]));
            if (myTurn && CanBuild(player, player.wantCards[i], false))
                AddButton(line, "Btn_Build", "build", () => { gc.audioPlayer.playSound(gc.sound_buildBtn); CloseView(); onBuildWantIndex(index); });
        }
        AddButton(transform, "Btn_Close", "close", CloseView);
    }
}

/// <summary>
/// A seat's built cards, used ones marked.
/// </summary>
public class Gizmos_ShowPlayerSillControl : Gizmos_ViewControl
{
    public int theSeatNum;

    public void ShowPlayerSkills(Gizmos_GameControl gc, int seat)
    {
        theSeatNum = seat;
        Clear();
        Gizmos_PlayerBean player = gc.playerControls[seat].playerBean;
        AddLine(transform, "Title", player.nickname + ": cards");
        var cards = player.buildCards.Concat(player.exchangeCards).Concat(player.appendCards).Concat(player.chooseCards).Concat(player.orderCards).ToList();
        for (int i = 0; i < cards.Count; i++)
            AddLine(transform, "Card_" + i, Gizmos_CardControl.Describe(cards[i]) + (cards[i].hasUse ? " (used)" : ""));
        AddButton(transform, "Btn_Close", "close", CloseView);
    }
}

/// <summary>
/// Pays a build: balls of the needed colour first, then the converters the cost allows
/// (Gizmos_Tool.ComputePayBalls); Btn_Pay pays with that, Btn_Cancel gives up.
/// </summary>
public class Gizmos_PayBallsControl : Gizmos_ViewControl
{
    public void ShowPayView(Gizmos_GameControl gc, Gizmos_CardBean card, bool isSearch, Action<Gizmos_PayBallActionBean> onPay, Action onCancel)
    {
        Clear();
        Gizmos_PayBallActionBean pay = Gizmos_Tool.ComputePayBalls(Me(gc), card, isSearch);
        AddLine(transform, "Card", Gizmos_CardControl.Describe(card));
        if (pay != null)
        {
            AddLine(transform, "Payment", "balls " + string.Join(" ", pay.payBalls.Select(b => Gizmos_CardControl.colorNames[b]))
                + string.Concat(pay.useCardActions.Select(u => ", converter " + u.cardIndex + ": " + Gizmos_CardControl.colorNames[u.useBall] + " -> " + Gizmos_CardControl.colorNames[u.toBall] + (u.num > 1 ? " x" + u.num : ""))));
            AddButton(transform, "Btn_Pay", "pay", () => { CloseView(); onPay(pay); });
        }
        AddButton(transform, "Btn_Cancel", "cancel", () =>
        {
            CloseView();
            if (onCancel != null)
                onCancel();
        });
    }
}
