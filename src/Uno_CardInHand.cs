/*
 * Lets the local player drag a hand card to play it. OnBeginDrag decides once whether this drag
 * may play the card, OnDrag makes the card follow the pointer, and OnEndDrag plays a card dropped
 * above a height line or snaps it back to the place its row gave it through SetOriginPos. Offline
 * and tutorial games play the card at once through Uno_GameController. Online the card is kept as
 * the local animation card and only a cast request goes to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 手中牌的组件
/// </summary>
public class Uno_CardInHand : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

    private Image       img;
    private Vector3     originPos;
    private bool        bCoundDrag;
    private int         cardID  = -1;
    private float       fDropY  = 250.0f;

    void Awake () {
        // 250 is set for a 750-high screen and scaled to the real height: on a 1080-pixel screen
        // the drop line is 360.
        fDropY      = fDropY / 750.0f * Screen.height;
        img         = gameObject.GetComponent<Image>();
    }

    public void Init(int nCardID, Sprite sprImg)
    {
        cardID = nCardID;
        img.sprite = sprImg;
    }

    public int GetCardID()
    {
        return cardID;
    }

    public void SetOriginPos(Vector3 v)
    {
        originPos = v;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Decided once per drag. The game must be online, offline or in the tutorial; it must be
        // the local player's turn; the card must be castable on the face-up card; no local cast
        // animation may be pending; and IsDrawCard and CheckTutorialUnoStep must agree. When this
        // is false, OnDrag and OnEndDrag do nothing.
        bCoundDrag = ((Uno_GameController.runMode == RunMode.Online || Uno_GameController.runMode == RunMode.Offline || Uno_GameController.runMode == RunMode.Tutorial) 
                    && (Uno_GameController.Instance().IsLocalPlayerTurn() 
                    && Uno_GameController.Instance().gameData.CouldCastCard(cardID) 
                    && Uno_GameController.Instance().IsDrawCard(transform)
                    && Uno_GameController.Instance().IsLocalAnimCardNull()))
                    && Uno_GameController.Instance().CheckTutorialUnoStep();
            
        if (!bCoundDrag) return;
        transform.position = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!bCoundDrag) return;
        transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!bCoundDrag) return;

        if (eventData.position.y > fDropY)
        {
            if (Uno_GameController.runMode == RunMode.Offline)
            {
                Uno_GameController.Instance().CastFromLocalPlayer(transform, cardID);
            }
            else if (Uno_GameController.runMode == RunMode.Tutorial)
            {
                Uno_GameController.Instance().EndGuideTurn();
                Uno_GameController.Instance().CastFromLocalPlayer(transform, cardID);
            }
            else if (Uno_GameController.runMode == RunMode.Online)
            {
                Uno_GameController.Instance().SetLocalAnimCard(this);
                Uno_GameController.Instance().HideActBtns();
                NetManager.Instance().netSendMsg.uno.Send_ReqCast(cardID);
            }
        }
        else
        {
            // A card dropped too low returns to the place its row last set.
            transform.localPosition = originPos;
        }
    }

    public void ChangePos(bool bUp)
    {
        float _y = 0.0f;
        // A raised card sits 30 up, and that becomes its return point, so a failed drop leaves it
        // raised.
        if (bUp) _y = 30.0f;
        transform.localPosition = new Vector3(transform.localPosition.x, _y, transform.localPosition.z);
        SetOriginPos(transform.localPosition);
    }

    public void ResetPos()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, 0, 0);
    }
}
