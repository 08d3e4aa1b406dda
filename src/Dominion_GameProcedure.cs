using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the scene's "Canvas": lays out the table as the server's messages give it (the supply, the
/// user's hand and the hand's phase, the questions and the reveal row), and holds the cards' prefabs
/// and the count badges' sprites.
/// </summary>
public class Dominion_GameProcedure : MonoBehaviour
{
    /// <summary>
    /// The count badges, by count.
    /// </summary>
    public Sprite[] NumberSprites;

    /// <summary>
    /// The prefabs, under an inactive holder: a card's root (finger controller) and its front (the
    /// card), whose children are the name, the four highlight frames and the effects.
    /// </summary>
    Transform prefabRoot;
    static readonly string[] frontChildren = { "Name", "SelectRed", "SelectYellow", "SelectGreen", "SelectGreenPile", "DownEffectImageCyan", "NumImage", "ImageBg", "destroyEffect", "ImageAlph0", "removeEffect" };

    public GameObject GetCardPrefab(string cardenname)
    {
        if (prefabRoot == null)
        {
            prefabRoot = new GameObject("CardPrefabs").transform;
            prefabRoot.gameObject.SetActive(false);
            prefabRoot.SetParent(transform, false);
        }
        Transform prefab = prefabRoot.Find(cardenname);
        if (prefab != null)
            return prefab.gameObject;
        GameObject card = new GameObject(cardenname);
        card.transform.SetParent(prefabRoot, false);
        Dominion_FingerController fc = card.AddComponent<Dominion_FingerController>();
        card.AddComponent<RectTransform>().sizeDelta = Dominion_HandCardController.CELL_SIZE;
        GameObject front = new GameObject("front");
        front.transform.SetParent(card.transform, false);
        Dominion_Card dc = front.AddComponent<Dominion_Card>();
        front.AddComponent<RectTransform>().sizeDelta = Dominion_HandCardController.CELL_SIZE;
        // Adding the components filled their scene references with blank objects: a prefab has none.
        foreach (Transform child in card.transform)
            if (child != front.transform)
                DestroyImmediate(child.gameObject);
        foreach (Transform child in front.transform)
            DestroyImmediate(child.gameObject);
        fc.cardScript = dc;
        dc.parent = null;
        dc.anim = null;
        dc.handCtrl = null;
        dc.temp = null;
        dc.har = null;
        dc.pro = null;
        foreach (string name in frontChildren)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(front.transform, false);
            child.AddComponent<Image>();
            child.SetActive(name == "Name");
        }
        front.transform.Find("Name").gameObject.AddComponent<Text>().text = cardenname;
        return card;
    }

    Dominion_Animation Anim()
    {
        return GetComponent<Dominion_Animation>();
    }

    /// <summary>
    /// The table as the state gives it: the supply, the user's hand; the played cards, the window
    /// and the reveal row are cleared. In his turn, the hand plays and the supply's affordable piles
    /// may be bought.
    /// </summary>
    public void RefreshTable()
    {
        Dominion_Data data = Dominion_Data.Instance();
        Dominion_Animation anim = Anim();
        foreach (Transform root in new[] { anim.transCashRoot, anim.transScoreRoot, anim.transPurchaseRoot, anim.transTopAnimationRoot })
            foreach (Transform card in root)
                DestroyImmediate(card.gameObject);
        foreach (KeyValuePair<int, int> pile in data.cardNumDic)
        {
            CardBean bean = CardBean.GetCardBean(pile.Key);
            WarCardPosition position = bean.cardcode < (int)CardKind.Copper ? WarCardPosition.Purchase : bean.cardtype == (int)CardType.Gold ? WarCardPosition.Cash : WarCardPosition.Score;
            Transform root = position == WarCardPosition.Purchase ? anim.transPurchaseRoot : position == WarCardPosition.Cash ? anim.transCashRoot : anim.transScoreRoot;
            anim.CreateCard(bean.cardenname, position, root, pile.Value);
        }
        LayoutSupply(anim.transCashRoot, new Vector3(-900f, 900f, 0f));
        LayoutSupply(anim.transScoreRoot, new Vector3(-900f, 1060f, 0f));
        LayoutSupply(anim.transPurchaseRoot, new Vector3(0f, 900f, 0f));
        anim.transTempRoot.GetComponent<Dominion_TempController>().TakeCardCodes();
        anim.transHarbingerRoot.GetComponent<Dominion_HarbingerController>().SetHarCards(new List<int>(), false);
        Dominion_UIRootController ui = anim.transUIRoot.GetComponent<Dominion_UIRootController>();
        ui.ChangeButtons();
        ui.ChangeHandAndTempMaskImgActive(false);

        Dominion_PlayerData me = data.GetPlayerData(NetManager.Instance().userData.userid);
        anim.handCtrl.SetHandCards(me != null ? me.handCardList : new List<int>());
        anim.handCtrl.generalHandCardStatus = HandCardStatus.OutTurn;
        anim.handCtrl.HandCardStatus = data.isOpenInteraction ? HandCardStatus.DaPai : HandCardStatus.OutTurn;
        foreach (Dominion_Card card in anim.GetBuyCards())
            card.SetBuyCardBCanBeSelected(data.isOpenInteraction && data.buyNum > 0 && data.goldNum >= card.cardBean.costnum);
    }

    /// <summary>
    /// The supply's piles of an area, in rows of five from the first one's place.
    /// </summary>
    static void LayoutSupply(Transform root, Vector3 first)
    {
        for (int i = 0; i < root.childCount; i++)
            root.GetChild(i).position = first + new Vector3(i % 5 * Dominion_HandCardController.CELL_SIZE.x, -(i / 5) * Dominion_HandCardController.CELL_SIZE.y, 0f);
    }

    /// <summary>
    /// A question about a card: the hand takes the phase asked; a phase that chooses cards offers its
    /// confirmation.
    /// </summary>
    public void Ask(Dominion_AskBean ask)
    {
        Dominion_Animation anim = Anim();
        HandCardStatus status = (HandCardStatus)ask.handcardstatus;
        anim.transTempRoot.GetComponent<Dominion_TempController>().tempCardCount = 0;
        anim.handCtrl.generalHandCardStatus = status;
        anim.handCtrl.HandCardStatus = status;
        if (status == HandCardStatus.QiPai || status == HandCardStatus.YiChu)
        {
            Dominion_UIRootController ui = anim.transUIRoot.GetComponent<Dominion_UIRootController>();
            ui.ChangeButtons(status == HandCardStatus.QiPai ? Buttons.QueRenQiDiao : Buttons.QueRenYiChu);
            ui.ChangeHandAndTempMaskImgActive(true);
        }
    }

    /// <summary>
    /// Revealed cards in the reveal row; the Sentry's choice is confirmed at once, however many are
    /// marked.
    /// </summary>
    public void Reveal(Dominion_RevealBean reveal)
    {
        Dominion_Data data = Dominion_Data.Instance();
        bool select = reveal.isneedselect && data.isOpenInteraction;
        Dominion_Animation anim = Anim();
        anim.transHarbingerRoot.GetComponent<Dominion_HarbingerController>().SetHarCards(reveal.cards, select);
        if (select && reveal.cardcode == (int)CardKind.Sentry)
            anim.transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenXuanZe);
    }
}
