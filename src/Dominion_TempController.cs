using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// On the selection window's root: the hand's cards chosen for the card being carried out (to
/// discard, to trash), one a card, in a row above the hand. Pulled down, a card goes back to the
/// hand.
/// </summary>
public class Dominion_TempController : MonoBehaviour
{
    /// <summary>
    /// Where the window's cards lie, by their order.
    /// </summary>
    public List<Vector3> positions = new List<Vector3>();
    /// <summary>
    /// The cards in the window.
    /// </summary>
    public int tempCardCount;

    void Awake()
    {
        transform.position = new Vector3(0f, Dominion_HandCardController.CELL_SIZE.y * 2.5f, 0f);
    }

    public void Layout()
    {
        positions.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            positions.Add(transform.position + new Vector3((i - (transform.childCount - 1) / 2f) * Dominion_HandCardController.CELL_SIZE.x, 0f, 0f));
            transform.GetChild(i).position = positions[i];
        }
    }

    /// <summary>
    /// The hand's card (a single one) goes into the window.
    /// </summary>
    public void PutCardInWindow(Transform card)
    {
        card.SetParent(transform, true);
        card.GetComponentInChildren<Dominion_Card>().warPosition = WarCardPosition.Window;
        tempCardCount++;
        Layout();
    }

    /// <summary>
    /// The window's card goes back to the hand (onto the hand's card of its kind), then callback.
    /// </summary>
    public void PutCardBackToHand(Transform front, TweenCallback callback)
    {
        Dominion_HandCardController handCtrl = GameObject.Find("Canvas").GetComponent<Dominion_Animation>().handCtrl;
        Transform card = front.parent;
        Transform stack = handCtrl.transform.Find(card.name);
        if (stack != null)
        {
            stack.GetComponentInChildren<Dominion_Card>().CardNum++;
            DestroyImmediate(card.gameObject);
        }
        else
        {
            card.SetParent(handCtrl.transform, true);
            front.GetComponent<Dominion_Card>().warPosition = WarCardPosition.Hand;
        }
        tempCardCount--;
        Dominion_FingerController.ResetDrag();
        handCtrl.Layout();
        Layout();
        if (callback != null)
            callback();
    }

    /// <summary>
    /// The codes of the window's cards; the window is emptied.
    /// </summary>
    public List<int> TakeCardCodes()
    {
        List<int> cardcodes = new List<int>();
        foreach (Transform card in transform)
        {
            cardcodes.Add(card.GetComponentInChildren<Dominion_Card>().cardBean.cardcode);
            DestroyImmediate(card.gameObject);
        }
        tempCardCount = 0;
        return cardcodes;
    }

    public Sequence ShowDetailCard(Transform front)
    {
        return DOTween.Sequence().Append(front.DOLocalMove(new Vector3(0f, Dominion_HandCardController.CELL_SIZE.y / 4f, 0f), 0.1f));
    }

    public void HideDetailCard(Transform front, TweenCallback callback)
    {
        Tweener tweener = front.DOLocalMove(Vector3.zero, 0.1f);
        if (callback != null)
            tweener.OnComplete(callback);
    }
}
