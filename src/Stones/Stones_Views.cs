using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Stones
{
    /// <summary>
    /// The names the views give colours: 1-5 of a card (fcolor, rcolor), 6 any or gold.
    /// </summary>
    public static class StonesText
    {
        public static readonly string[] colors = { "", "white", "blue", "green", "red", "brown", "gold" };

        public static string Cost(int white, int blue, int green, int red, int brown)
        {
            int[] cost = { white, blue, green, red, brown };
            string text = "";
            for (int i = 0; i < cost.Length; i++)
                if (cost[i] > 0)
                    text += (text.Length > 0 ? " " : "") + cost[i] + " " + colors[i + 1];
            return text;
        }

        /// <summary>
        /// Shows the text on the object's Text.
        /// </summary>
        public static void Show(GameObject target, string name, string text)
        {
            target.name = name;
            Text shown = target.GetComponent<Text>();
            if (shown == null)
                shown = target.AddComponent<Text>();
            shown.text = text;
        }
    }

    /// <summary>
    /// A seat: the player's bean, his move in the making, and a click on the seat (the gift dialog).
    /// </summary>
    public class Player : MonoBehaviour, IPointerClickHandler
    {
        public PlayerBean bean;
        public UserActionBean actionBean = new UserActionBean();
        public Action<Player> clickCallBack;
        public int index;
        public int sState;
        public int sState_OTHER;

        void Update()
        {
            if (bean == null || bean.stones == null)
                return;
            int cards = bean.whiteCards.Count + bean.blueCards.Count + bean.greenCards.Count + bean.redCards.Count + bean.brownCards.Count;
            StonesText.Show(gameObject, name, bean.nickname + ": " + bean.score + " pt, " + cards + " cards (" + StonesText.Cost(bean.whiteCards.Count, bean.blueCards.Count, bean.greenCards.Count, bean.redCards.Count, bean.brownCards.Count)
                + "), gems " + bean.stones.allStoneNum() + " (" + StonesText.Cost(bean.stones.white, bean.stones.blue, bean.stones.green, bean.stones.red, bean.stones.brown)
                + (bean.stones.gold > 0 ? " " + bean.stones.gold + " gold" : "") + "), reserved " + bean.wanteds.Count + ", nobles " + bean.nobles.Count);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickCallBack != null)
                clickCallBack(this);
        }
    }

    /// <summary>
    /// A card: face up on the table (Card_0..11), reserved (Reserved_n) or face down in a deck (Deck_level).
    /// A click raises clickCallBack; a press of half a second or more raises longTapCallBack instead.
    /// </summary>
    public class Card : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        public const float LongTapSeconds = 0.5f;

        public CardBean bean;
        public int index;
        public CardState state;
        public Action<Card> clickCallBack;
        public Action<Card> longTapCallBack;

        private float downTime = -1;

        void Update()
        {
            if (bean == null)
                return;
            if (state == CardState.InDeck)
                StonesText.Show(gameObject, "Deck_" + bean.level, "deck " + bean.level);
            else
                StonesText.Show(gameObject, (state == CardState.IsOrder ? "Reserved_" : "Card_") + index,
                    "L" + bean.level + " " + StonesText.colors[bean.fcolor] + " " + bean.score + " pt, cost " + StonesText.Cost(bean.white, bean.blue, bean.green, bean.red, bean.brown));
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            downTime = Time.time;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            bool longTap = downTime >= 0 && Time.time - downTime >= LongTapSeconds;
            downTime = -1;
            if (longTap)
            {
                if (longTapCallBack != null)
                    longTapCallBack(this);
            }
            else if (clickCallBack != null)
            {
                clickCallBack(this);
            }
        }
    }

    /// <summary>
    /// A noble on the table or in the choice panel.
    /// </summary>
    public class Noble : MonoBehaviour, IPointerClickHandler
    {
        public NobleCardBean bean;
        public int index;
        public bool clickable;
        public Action<Noble> clickCallBack;

        void Update()
        {
            if (bean != null)
                StonesText.Show(gameObject, "Noble_" + index, "noble " + bean.score + " pt, needs " + StonesText.Cost(bean.white, bean.blue, bean.green, bean.red, bean.brown) + " cards");
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickable && clickCallBack != null)
                clickCallBack(this);
        }
    }

    /// <summary>
    /// A city of the city expansion.
    /// </summary>
    public class CityCard : MonoBehaviour, IPointerClickHandler
    {
        public CityCardBean bean;
        public int index;
        public bool clickable;
        public Action<CityCard> clickCallBack;

        void Update()
        {
            if (bean != null)
                StonesText.Show(gameObject, "City_" + index, "city " + bean.score + " pt, needs " + StonesText.Cost(bean.white, bean.blue, bean.green, bean.red, bean.brown) + (bean.any > 0 ? " " + bean.any + " any" : "") + " cards");
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickable && clickCallBack != null)
                clickCallBack(this);
        }
    }

    /// <summary>
    /// A skill card of the trade-way expansion; a press of half a second shows its intro.
    /// </summary>
    public class SkillCard : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public SkillCardBean bean;
        public Action<SkillCard> longTapCallBack;

        private float downTime = -1;

        void Update()
        {
            if (bean != null)
                StonesText.Show(gameObject, "Skill_" + bean.id, "skill " + (PlayerSkill)bean.id + ", needs " + StonesText.Cost(bean.white, bean.blue, bean.green, bean.red, bean.brown) + " cards");
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            downTime = Time.time;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (downTime >= 0 && Time.time - downTime >= Card.LongTapSeconds && longTapCallBack != null)
                longTapCallBack(this);
            downTime = -1;
        }
    }

    /// <summary>
    /// A gem (index 15-20: white, blue, green, red, brown, gold), named Stone_colour.
    /// </summary>
    public class Stone : MonoBehaviour, IPointerClickHandler
    {
        public int index;
        public int index_choose;
        public bool choosed;
        public Action<Stone> clickCallBack;

        void Update()
        {
            if (index >= 15)
                StonesText.Show(gameObject, "Stone_" + StonesText.colors[index - 14], StonesText.colors[index - 14] + (choosed ? " (taken)" : ""));
        }

        // A gem put away is no longer found by its colour's name.
        void OnDisable()
        {
            name = "Stone";
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickCallBack != null)
                clickCallBack(this);
        }
    }

    /// <summary>
    /// The badge on a taken gem (its child 0) that puts it back; the gem is its parent.
    /// </summary>
    public class DeleteStone : MonoBehaviour, IPointerClickHandler
    {
        [NonSerialized]
        public GameObject stone;
        public Action<DeleteStone> clickCallBack;

        // The prefab's resting state: hidden until its gem is taken.
        void Awake()
        {
            if (transform.parent != null)
                stone = transform.parent.gameObject;
            gameObject.SetActive(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickCallBack != null)
                clickCallBack(this);
        }
    }

    /// <summary>
    /// A gem pile that takes a gem back when the player holds more than ten (index 15-20).
    /// </summary>
    public class StoneBox : MonoBehaviour, IPointerClickHandler
    {
        public int index;
        public Action<StoneBox> clickCallBack;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickCallBack != null)
                clickCallBack(this);
        }
    }
}
