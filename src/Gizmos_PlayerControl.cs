// Gizmos' seat panel, in its plainest working form. It holds the seat's bean, shows it as a Text line, and its buttons Btn_Archive and Btn_Skills open the seat's archive and skills.
using System;
using UnityEngine;
using UnityEngine.UI;

public class Gizmos_PlayerControl : AlvaraBasePlayerControl
{
    public Gizmos_PlayerBean playerBean;
    public GameObject flag_turn, flag_cover;
    public Image image_bg, image_headIcon, image_card_num1, image_order_num2,
        image_black_num1, image_blue_num1, image_yellow_num1, image_red_num1;
    public Action<int> callback_ShowOrderCards, callback_ShowCardBoard;

    void Awake()
    {
        AddButton("Btn_Archive", () => callback_ShowOrderCards(playerBean.seatNum));
        AddButton("Btn_Skills", () => callback_ShowCardBoard(playerBean.seatNum));
    }

    void AddButton(string name, Action onClick)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(transform, false);
        go.AddComponent<Button>().onClick.AddListener(() => onClick());
    }

    /// <summary>
    /// A new game: an empty bean for the player of this seat, no flags.
    /// </summary>
    public void ResetPlayerControl()
    {
        Gizmos_GameControl gc = GameObject.Find("Root").GetComponent<Gizmos_GameControl>();
        playerBean = new Gizmos_PlayerBean();
        playerBean.RefreshBaseInfo(gc.playersInfo[gc.playerControls.IndexOf(this)]);
        flag_turn.SetActive(false);
        flag_cover.SetActive(false);
        RefreshPlayerGameShowInfo();
    }

    public void RefreshPlayerGameShowInfo()
    {
        Gizmos_PlayerBean p = playerBean;
        Text text = GetComponent<Text>();
        if (text == null)
            text = gameObject.AddComponent<Text>();
        text.text = "seat " + p.seatNum + " " + p.nickname + ": score " + (p.score + p.scoreCardsNum)
            + ", balls black " + p.black + " blue " + p.blue + " yellow " + p.yellow + " red " + p.red + " (" + p.BallNum + "/" + p.ballMaxNum + ")"
            + ", cards " + p.CardNum + " (level 3: " + p.level3CardsNum + "), archive " + p.wantCards.Count + "/" + p.orderMaxNum;
    }
}
