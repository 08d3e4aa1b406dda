using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on each card's root (its child "front" holds the Dominion_Card) and turns the pointer's
/// events into the card's click, long press and drag events. The statics hold the one drag under
/// way: the card being dragged, where the press began and whether the card has left its row.
/// </summary>
public class Dominion_FingerController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
    IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Held this long without a drag, the press is a long press.
    /// </summary>
    public const float LONG_PRESS_TIME = 0.5f;

    public static Vector2 PointerDownPosition;
    public static GameObject DragCard;
    public static GameObject CopyCard;
    public static bool bCanDrag;
    public static bool bDragOut;
    public static bool CreatNewCard;
    public static Vector2 dragDelta;
    public static Vector2 pressPosition;
    public static Vector3 DragStartPosition;
    /// <summary>
    /// The squared distance a card must be pulled before it leaves its row.
    /// </summary>
    public static int getCardDragSqrLength = 900;
    /// <summary>
    /// Off while a card is pulled out: the cards it passes over show no detail.
    /// </summary>
    static bool bRayCasts = true;

    [HideInInspector]
    public Dominion_Card cardScript;
    public UnityEvent onClick = new UnityEvent();
    public UnityEvent onLongPress = new UnityEvent();
    public UnityEvent onLongPressEnd = new UnityEvent();
    public UnityEvent onDragBegin = new UnityEvent();
    public UnityEvent<PointerEventData> onDrag = new UnityEvent<PointerEventData>();
    public UnityEvent<PointerEventData> onDragEnd = new UnityEvent<PointerEventData>();
    public UnityEvent<PointerEventData> onPointerEnter = new UnityEvent<PointerEventData>();
    public UnityEvent<PointerEventData> onPointerExit = new UnityEvent<PointerEventData>();
    public UnityAction<PointerEventData> onDragAction;
    public UnityAction<PointerEventData> onDragEndAction;
    public UnityAction<PointerEventData> onPointerEnterAction;
    public UnityAction<PointerEventData> onPointerExitAction;

    bool pressed;
    bool longPressed;
    bool dragging;
    float pressTime;

    void Awake()
    {
        cardScript = GetComponentInChildren<Dominion_Card>();
    }

    void Update()
    {
        if (pressed && !dragging && !longPressed && Time.time - pressTime >= LONG_PRESS_TIME)
        {
            longPressed = true;
            onLongPress.Invoke();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        longPressed = false;
        pressTime = Time.time;
        PointerDownPosition = eventData.position;
        pressPosition = eventData.position;
        if (!bDragOut)
            DragCard = gameObject;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
        if (longPressed)
            onLongPressEnd.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!longPressed && !dragging)
            onClick.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (bRayCasts)
            onPointerEnter.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (bRayCasts)
            onPointerExit.Invoke(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
        bCanDrag = cardScript != null && cardScript.bCanDrag;
        dragDelta = Vector2.zero;
        if (DragCard != null)
            DragStartPosition = DragCard.transform.position;
        onDragBegin.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        onDrag.Invoke(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        onDragEnd.Invoke(eventData);
    }

    /// <summary>
    /// Ends the drag under way: no card is held any more.
    /// </summary>
    public static void ResetDrag()
    {
        DragCard = null;
        CopyCard = null;
        bCanDrag = false;
        bDragOut = false;
        CreatNewCard = false;
        dragDelta = Vector2.zero;
        bRayCasts = true;
    }

    public static void SetRayCastsFalse()
    {
        bRayCasts = false;
    }
}
