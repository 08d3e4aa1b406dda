/*
 * Spreads the hand evenly across the row's width, centred on zero, and tells each card where to
 * return after a drag. The gap is the row width over the number of gaps, capped at fMaxWidth;
 * GetLastCardPosX uses the same sum to give the rightmost card's x.
 */
using UnityEngine;

/// <summary>
/// 手中牌的排列
/// </summary>
public class Uno_CardsBtmController : MonoBehaviour {

    public const float      fMaxWidth       = 80.0f;                    // 牌与牌之间，最宽的间隙
    private float           fWidth          = 560.0f;

    void Awake () {
        RectTransform rtBtm     = transform.GetComponent<RectTransform>();
        fWidth                  = rtBtm.sizeDelta.x;
    }

    public void ArrangeBtmCard(int count)
    {
        if (count == 1)
        {
            transform.GetChild(0).localPosition = Vector3.zero;
            transform.GetChild(0).GetComponent<Uno_CardInHand>().SetOriginPos(Vector3.zero);
        }
        else if (count > 1)
        {
            // Example with the default 560 width: 5 cards give a gap of 140, capped to 80, so the
            // cards sit at -160, -80, 0, 80 and 160. With 11 cards the gap is 56.
            float fGap = fWidth / (count - 1);
            if (fGap > fMaxWidth)   fGap = fMaxWidth;
            for (int i = 0; i < count; i++)
            {
                // If count exceeds the children, placing stops at the last child, but the gap is
                // still sized for count.
                if (i >= transform.childCount)  break;
                Transform child = transform.GetChild(i);
                child.localPosition = new Vector3((i - 0.5f * (count - 1)) * fGap, 0, 0);
                child.GetComponent<Uno_CardInHand>().SetOriginPos(child.localPosition);
            }
        }
    }

    public float GetLastCardPosX(int count)
    {
        if (count > 1)
        {
            float fGap = fWidth / (count - 1);
            if (fGap > fMaxWidth) fGap = fMaxWidth;
            // Same cap as above: 5 cards give 2 × 80 = 160.
            return 0.5f * (count - 1) * fGap;
        }
        else
        {
            return 0;
        }
    }
}
