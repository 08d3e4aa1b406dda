using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// On the reveal row's root: cards shown to choose from (the Sentry's two from the deck, the
/// Harbinger's discard pile, cards to discard), in a row above the window.
/// </summary>
public class Dominion_HarbingerController : MonoBehaviour
{
    /// <summary>
    /// Where the row's cards lie, by their order.
    /// </summary>
    public List<Vector3> positions = new List<Vector3>();

    void Awake()
    {
        transform.position = new Vector3(0f, Dominion_HandCardController.CELL_SIZE.y * 4f, 0f);
    }

    /// <summary>
    /// Shows the cards in the row; they may be chosen when select is set.
    /// </summary>
    public void SetHarCards(List<int> cardcodes, bool select)
    {
        foreach (Transform card in transform)
            DestroyImmediate(card.gameObject);
        Dominion_Animation anim = GameObject.Find("Canvas").GetComponent<Dominion_Animation>();
        Color color = Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Sentry && Dominion_Data.Instance().sentryHandledCount == 0 ? Color.red : Color.yellow;
        foreach (int cardcode in cardcodes)
        {
            GameObject card = anim.CreateCard(CardBean.GetCardBean(cardcode).cardenname, WarCardPosition.Harbinger, transform, 1);
            Dominion_Card front = card.GetComponentInChildren<Dominion_Card>();
            front.SetHarCardBCanBeSelected(select, color);
            // The Sentry's two cards are put back in the order the user drags them into.
            front.bCanDrag = select && Dominion_Data.Instance().zhixingCardCode == (int)CardKind.Sentry;
        }
        HarFitterMove(-1);
    }

    /// <summary>
    /// Lays the row's cards side by side; the one at index (if any) stands out above the others.
    /// </summary>
    public void HarFitterMove(int index)
    {
        positions.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            positions.Add(transform.position + new Vector3((i - (transform.childCount - 1) / 2f) * Dominion_HandCardController.CELL_SIZE.x, 0f, 0f));
            transform.GetChild(i).position = positions[i] + (i == index ? new Vector3(0f, Dominion_HandCardController.CELL_SIZE.y / 4f, 0f) : Vector3.zero);
        }
    }

    public void ShowHarCard(Transform front)
    {
        front.DOLocalMove(new Vector3(0f, Dominion_HandCardController.CELL_SIZE.y / 4f, 0f), 0.1f);
    }

    public void HideDetailCard(Transform front, TweenCallback callback)
    {
        Tweener tweener = front.DOLocalMove(Vector3.zero, 0.1f);
        if (callback != null)
            tweener.OnComplete(callback);
    }

    /// <summary>
    /// The Harbinger's choice: the card (its root) is marked as the one to put on the deck, the
    /// others unmarked.
    /// </summary>
    public void ShowSelectedCard(Transform card)
    {
        foreach (Transform item in transform)
        {
            Dominion_Card front = item.GetComponentInChildren<Dominion_Card>();
            front.IsCardSelected = item == card;
            item.Find("front/removeEffect").gameObject.SetActive(item == card);
        }
        GameObject.Find("Canvas").GetComponent<Dominion_Animation>().transUIRoot.GetComponent<Dominion_UIRootController>().ChangeButtons(Buttons.QueRenXuanZe);
    }

    /// <summary>
    /// The codes of the row's cards that are marked.
    /// </summary>
    public List<int> GetSelectedCardCodes()
    {
        List<int> cardcodes = new List<int>();
        foreach (Transform item in transform)
        {
            Dominion_Card front = item.GetComponentInChildren<Dominion_Card>();
            if (front.IsCardSelected)
                cardcodes.Add(front.cardBean.cardcode);
        }
        return cardcodes;
    }
}
