using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the UI root: the button that ends a choice (one at a time, named after Buttons) and the mask
/// that dims the table while the hand and the window choose. Ending a choice sends it: the cards in
/// the window, the cards marked in the reveal row and the card gained.
/// </summary>
public class Dominion_UIRootController : MonoBehaviour
{
    static readonly Dictionary<Buttons, string> buttonTexts = new Dictionary<Buttons, string>
    {
        { Buttons.BuFaDongJiNeng, "不发动技能" },
        { Buttons.QueRenQiDiao, "确认弃掉" },
        { Buttons.QueRenXuanZe, "确认选择" },
        { Buttons.QueRenYiChu, "确认移除" },
    };

    void Awake()
    {
        foreach (KeyValuePair<Buttons, string> item in buttonTexts)
        {
            Buttons button = item.Key;
            GameObject trans = new GameObject(button.ToString());
            trans.transform.SetParent(transform, false);
            trans.AddComponent<Text>().text = item.Value;
            trans.AddComponent<Button>().onClick.AddListener(() => OnClickButton(button));
            trans.SetActive(false);
        }
        GameObject mask = new GameObject("MaskImg");
        mask.transform.SetParent(transform, false);
        mask.AddComponent<Image>();
        mask.SetActive(false);
    }

    /// <summary>
    /// Shows that button alone (none: no button).
    /// </summary>
    public void ChangeButtons(Buttons buttons = Buttons.None)
    {
        foreach (Buttons button in buttonTexts.Keys)
            transform.Find(button.ToString()).gameObject.SetActive(button == buttons);
    }

    public void DeleteOneButton(Buttons buttons)
    {
        transform.Find(buttons.ToString()).gameObject.SetActive(false);
    }

    public void ChangeHandAndTempMaskImgActive(bool active)
    {
        transform.Find("MaskImg").gameObject.SetActive(active);
    }

    /// <summary>
    /// Ends the choice. Not using the Throne Room, it is carried out alone. The card a Remodel or a
    /// Mine trashes is kept and the supply's cards it may become are shown (cost up to 2 more, 3 for
    /// the Mine); the gain is sent from the supply. Otherwise the choice goes to the server.
    /// </summary>
    void OnClickButton(Buttons button)
    {
        Dominion_Data data = Dominion_Data.Instance();
        Dominion_Animation anim = GameObject.Find("Canvas").GetComponent<Dominion_Animation>();
        Dominion_TempController temp = anim.transTempRoot.GetComponent<Dominion_TempController>();
        ChangeButtons();
        ChangeHandAndTempMaskImgActive(false);
        anim.handCtrl.HandCardStatus = HandCardStatus.OutTurn;
        if (button == Buttons.BuFaDongJiNeng)
        {
            NetManager.Instance().netSendMsg.dominion.Send_ZHIXING((int)CardKind.Throneroom, null, null, null, -1);
            return;
        }
        List<int> handcards = temp.TakeCardCodes();
        if ((data.zhixingCardCode == (int)CardKind.Remodel || data.zhixingCardCode == (int)CardKind.Mine) && handcards.Count > 0)
        {
            data.cardGetCardCode = handcards[0];
            data.cardAddGoldNum = data.zhixingCardCode == (int)CardKind.Remodel ? 2 : 3;
            anim.RefreshBuyCardForGameCard(CardBean.GetCardBean(handcards[0]).costnum + data.cardAddGoldNum);
            return;
        }
        List<int> getcards = data.zhixingCardCode == (int)CardKind.Artisan ? new List<int> { data.cardGetCardCode } : null;
        List<int> showcards = anim.transHarbingerRoot.GetComponent<Dominion_HarbingerController>().GetSelectedCardCodes();
        NetManager.Instance().netSendMsg.dominion.Send_ZHIXING(data.zhixingCardCode, handcards, showcards, getcards, -1);
    }
}
