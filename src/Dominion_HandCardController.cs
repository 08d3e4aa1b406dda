using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On the hand's root: the user's hand, one card a kind with its count, laid in a row along the
/// bottom of the screen, and the hand's phase (what its cards may do). A card pulled up out of the
/// hand is played, or, in a phase that chooses cards, goes to the selection window.
/// </summary>
public class Dominion_HandCardController : MonoBehaviour
{
    /// <summary>
    /// A card's size; the hand's row is one card high at the bottom of the screen.
    /// </summary>
    public static Vector2 CELL_SIZE = new Vector2(120f, 160f);

    /// <summary>
    /// Where the hand's cards lie, by their order.
    /// </summary>
    public List<Vector3> Positions = new List<Vector3>();
    /// <summary>
    /// The phase the card being carried out set: what the selection window's cards may do.
    /// </summary>
    public HandCardStatus generalHandCardStatus = HandCardStatus.OutTurn;
    HandCardStatus handCardStatus = HandCardStatus.OutTurn;

    /// <summary>
    /// The hand's phase; setting it sets what each card of the hand may do.
    /// </summary>
    public HandCardStatus HandCardStatus
    {
        get
        {
            return handCardStatus;
        }
        set
        {
            handCardStatus = value;
            foreach (Transform card in transform)
                card.GetComponentInChildren<Dominion_Card>().SetHandCardBCanBeSelected(value);
        }
    }

    void Awake()
    {
        transform.position = new Vector3(0f, CELL_SIZE.y / 2f, 0f);
    }

    /// <summary>
    /// Lays the hand's cards side by side, centred.
    /// </summary>
    public void Layout()
    {
        Positions.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            Positions.Add(transform.position + new Vector3((i - (transform.childCount - 1) / 2f) * CELL_SIZE.x, 0f, 0f));
            transform.GetChild(i).position = Positions[i];
        }
    }

    /// <summary>
    /// Lays the hand anew from the card codes.
    /// </summary>
    public void SetHandCards(List<int> cardcodes)
    {
        foreach (Transform card in transform)
            DestroyImmediate(card.gameObject);
        foreach (CardBean bean in CardBean.cardList)
        {
            int num = cardcodes.FindAll(code => code == bean.cardcode).Count;
            if (num > 0)
                AddCard(bean.cardenname, transform.position, num);
        }
        Layout();
    }

    /// <summary>
    /// One more card of that name in the hand, coming from where it lay.
    /// </summary>
    public void AddCard(string cardenname, Vector3 from, int num = 1)
    {
        Transform stack = transform.Find(cardenname);
        if (stack != null)
        {
            stack.GetComponentInChildren<Dominion_Card>().CardNum += num;
            return;
        }
        Dominion_Animation anim = GameObject.Find("Canvas").GetComponent<Dominion_Animation>();
        GameObject card = anim.CreateCard(cardenname, WarCardPosition.Hand, transform, num);
        card.transform.position = from;
        card.GetComponentInChildren<Dominion_Card>().SetHandCardBCanBeSelected(handCardStatus);
    }

    /// <summary>
    /// The card is lifted to show it.
    /// </summary>
    public Sequence ShowDetailCard(Transform front)
    {
        return DOTween.Sequence().Append(front.DOLocalMove(new Vector3(0f, CELL_SIZE.y / 4f, 0f), 0.1f));
    }

    /// <summary>
    /// The card goes back into its row, then callback.
    /// </summary>
    public void HideDetailCard(Transform front, TweenCallback callback, float duration)
    {
        Tweener tweener = front.DOLocalMove(Vector3.zero, duration);
        if (callback != null)
            tweener.OnComplete(callback);
    }

    /// <summary>
    /// The card pulled up out of the hand: in the play phases it is played; in a phase that chooses
    /// cards it goes to the selection window while the window has room, else back to its row.
    /// </summary>
    public void GetCardToFinger(Transform front, Transform parent, PointerEventData eventData)
    {
        Dominion_Card card = front.GetComponent<Dominion_Card>();
        if (handCardStatus == HandCardStatus.DaPai || handCardStatus == HandCardStatus.WangZuo)
        {
            card.PlayCard();
            return;
        }
        Dominion_Animation anim = GameObject.Find("Canvas").GetComponent<Dominion_Animation>();
        Dominion_TempController temp = anim.transTempRoot.GetComponent<Dominion_TempController>();
        if (temp.tempCardCount < Dominion_Data.Instance().canSelectCardNum)
        {
            temp.PutCardInWindow(front.parent);
        }
        else
        {
            CommonFunc.ShowMessage(string.Format("最多选择{0}张牌", Dominion_Data.Instance().canSelectCardNum));
            if (Dominion_FingerController.CreatNewCard)
            {
                transform.Find(front.parent.name).GetComponentInChildren<Dominion_Card>().CardNum++;
                Destroy(front.parent.gameObject);
            }
            else
            {
                front.parent.position = Dominion_FingerController.DragStartPosition;
            }
        }
        Dominion_FingerController.ResetDrag();
        Layout();
    }
}
