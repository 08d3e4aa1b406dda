using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// On the scene's "Canvas": the table's areas, and the cards' moves between them. Cards are made
/// from Dominion_GameProcedure's prefabs: the hand holds one card a kind, its count on it.
/// </summary>
public class Dominion_Animation : MonoBehaviour
{
    [System.NonSerialized] public Transform transCashRoot;
    [System.NonSerialized] public Transform transScoreRoot;
    [System.NonSerialized] public Transform transPurchaseRoot;
    [System.NonSerialized] public Transform transHarbingerRoot;
    [System.NonSerialized] public Transform transHandRoot;
    [System.NonSerialized] public Transform transTempRoot;
    [System.NonSerialized] public Transform transTopAnimationRoot;
    [System.NonSerialized] public Transform transUIRoot;
    [System.NonSerialized] public Dominion_HandCardController handCtrl;

    /// <summary>
    /// The time of a card's move.
    /// </summary>
    const float MOVE_TIME = 0.3f;

    /// <summary>
    /// The areas are made under the canvas, each with its controller.
    /// </summary>
    void Awake()
    {
        transCashRoot = NewRoot("CashRoot");
        transScoreRoot = NewRoot("ScoreRoot");
        transPurchaseRoot = NewRoot("PurchaseRoot");
        transHarbingerRoot = NewRoot("HarbingerRoot");
        transHandRoot = NewRoot("HandRoot");
        transTempRoot = NewRoot("TempRoot");
        transTopAnimationRoot = NewRoot("TopAnimationRoot");
        transUIRoot = NewRoot("UIRoot");
        transHandRoot.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Dominion_HandCardController.CELL_SIZE.y);
        transHarbingerRoot.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Dominion_HandCardController.CELL_SIZE.y);
        handCtrl = transHandRoot.gameObject.AddComponent<Dominion_HandCardController>();
        transTempRoot.gameObject.AddComponent<Dominion_TempController>();
        transHarbingerRoot.gameObject.AddComponent<Dominion_HarbingerController>();
        transUIRoot.gameObject.AddComponent<Dominion_UIRootController>();
    }

    Transform NewRoot(string name)
    {
        Transform root = new GameObject(name).transform;
        root.SetParent(transform, false);
        return root;
    }

    /// <summary>
    /// A new card of that name in that area (the hand's cards come one a kind, counted).
    /// </summary>
    public GameObject CreateCard(string cardenname, WarCardPosition position, Transform root, int num)
    {
        GameObject card = Instantiate(GetComponent<Dominion_GameProcedure>().GetCardPrefab(cardenname));
        card.name = cardenname;
        card.transform.SetParent(root, false);
        Dominion_Card front = card.GetComponentInChildren<Dominion_Card>();
        front.cardBean = CardBean.GetCardBean((int)System.Enum.Parse(typeof(CardKind), cardenname));
        front.warPosition = position;
        front.ActivateCard();
        front.CardNum = num;
        return card;
    }

    /// <summary>
    /// Takes one card off the hand's card of that name and gives it as a card of its own, above the
    /// table, where the hand's card lies.
    /// </summary>
    public GameObject GetHandCard(string cardenname, WarCardPosition position)
    {
        Transform stack = transHandRoot.Find(cardenname);
        GameObject card = CreateCard(cardenname, position, transTopAnimationRoot, 1);
        if (stack != null)
        {
            stack.GetComponentInChildren<Dominion_Card>().CardNum--;
            card.transform.position = stack.position;
        }
        card.GetComponentInChildren<Dominion_Card>().SetHandCardBCanBeSelected(handCtrl.HandCardStatus);
        return card;
    }

    /// <summary>
    /// Puts the cards into the hand, from where they come, then calls done. The seat is the drawing
    /// player's; only the user's own hand (seat 0 of the table) is shown.
    /// </summary>
    public void ChouPai(List<int> cardcodes, TweenCallback done, Transform from, int seat)
    {
        foreach (int cardcode in cardcodes)
            handCtrl.AddCard(CardBean.GetCardBean(cardcode).cardenname, from.position);
        handCtrl.Layout();
        DOTween.Sequence().AppendInterval(MOVE_TIME).OnComplete(done);
    }

    /// <summary>
    /// Plays the card out of the hand: it moves above the table and is shown there, then done is
    /// called.
    /// </summary>
    public void DaPai(GameObject card, TweenCallback done)
    {
        card.transform.SetParent(transTopAnimationRoot, true);
        card.GetComponentInChildren<Dominion_Card>().warPosition = WarCardPosition.Shown;
        card.GetComponentInChildren<Dominion_Card>().Color = Color.clear;
        handCtrl.Layout();
        card.transform.DOMove(transTopAnimationRoot.position, MOVE_TIME).OnComplete(done);
    }

    /// <summary>
    /// The supply's cards, in the three areas.
    /// </summary>
    public List<Dominion_Card> GetBuyCards()
    {
        List<Dominion_Card> cards = new List<Dominion_Card>();
        foreach (Transform root in new[] { transCashRoot, transScoreRoot, transPurchaseRoot })
            foreach (Transform card in root)
                cards.Add(card.GetComponentInChildren<Dominion_Card>());
        return cards;
    }

    public void ClearBuyCardSelectStatus()
    {
        foreach (Dominion_Card card in GetBuyCards())
            card.SetBuyCardBCanBeSelected(false);
    }

    /// <summary>
    /// The supply's cards that cost up to maxCost may be gained.
    /// </summary>
    public void RefreshBuyCardForGameCard(int maxCost)
    {
        foreach (Dominion_Card card in GetBuyCards())
            card.SetBuyCardBCanBeSelected(card.cardBean.costnum <= maxCost);
    }

    /// <summary>
    /// The Library draws the top card of the deck into the hand, and plays on with it; with the deck
    /// gone, the server carries the Library on (it shuffles the discard pile).
    /// </summary>
    public void LibraryGetCard()
    {
        Dominion_Data data = Dominion_Data.Instance();
        if (data.libraryReadyCardList.Count == 0)
        {
            NetManager.Instance().netSendMsg.dominion.Send_ZHIXING((int)CardKind.Library, null, null, null, -1);
            return;
        }
        int cardcode = data.libraryReadyCardList[0];
        data.NowActionPlayerData.readyCardList.RemoveAt(0);
        data.NowActionPlayerData.handCardList.Add(cardcode);
        data.libraryCardList.Add(new LibraryCard { cardcode = cardcode });
        ChouPai(new List<int> { cardcode }, delegate
        {
            Dominion_Card.PlayCardCallback((int)CardKind.Library);
        }, transTopAnimationRoot, 0);
    }
}
