using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Santorini
{
    /// <summary>
    /// A god card, godCards[index] in the order the cards lie in the scene. A tap calls clickCallBack; holding it for
    /// LongTapSeconds calls longTapCallBack, and letting it go calls OutCallBack. It shows its card as a Text line.
    /// </summary>
    public class CardControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public const float LongTapSeconds = 0.5f;

        public Action<CardControl> clickCallBack;
        public Action<CardControl> longTapCallBack;
        public Action<CardControl> OutCallBack;
        public GodCardBean bean = new GodCardBean();
        public int index;

        private bool isPressed;
        private bool isLongTapped;
        private float pressedTime;

        void Awake()
        {
            index = transform.GetSiblingIndex();
        }

        void Update()
        {
            Text text = GetComponent<Text>();
            if (text == null)
                text = gameObject.AddComponent<Text>();
            text.text = "card " + bean.id;

            if (isPressed && !isLongTapped)
            {
                pressedTime += Time.deltaTime;
                if (pressedTime >= LongTapSeconds)
                {
                    isLongTapped = true;
                    if (longTapCallBack != null)
                        longTapCallBack(this);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            isPressed = true;
            isLongTapped = false;
            pressedTime = 0;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isPressed = false;
            if (OutCallBack != null)
                OutCallBack(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isLongTapped && clickCallBack != null)
                clickCallBack(this);
        }
    }
}
