// Gizmos' card, ball, skill-icon and light-chain views, in their plainest working form. A card or ball shows itself as a Text line, is named after where it lies, and a click calls callback_click.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Gizmos_CardControl : MonoBehaviour, IPointerClickHandler
{
    public static readonly string[] colorNames = { "start", "black", "blue", "yellow", "red", "any" };
    static readonly string[] typeNames = { "", "upgrade", "converter", "file", "pick", "build" };

    public Action<Gizmos_CardControl> callback_click;
    public Image cardImage, typeImage, skillImage, numImage;
    public List<GameObject> stars;
    public int cardFrom, showCardIndex;
    public Gizmos_CardBean cardBean;
    public GameObject bg_hightlight;

    private Gizmos_CardBean shownBean;
    private string shownText;

    void Awake()
    {
        // The prefab's resting state: no stars, price or highlight shown.
        foreach (GameObject star in stars)
            star.SetActive(false);
        numImage.gameObject.SetActive(false);
        bg_hightlight.SetActive(false);
    }

    /// <summary>
    /// Names: Card_row_slot on the table (rows 1-3), Want (the archive), Deck_5..7 (face down).
    /// </summary>
    void Update()
    {
        if (cardBean == null)
            return;
        if (shownBean != cardBean)
        {
            shownBean = cardBean;
            shownText = Describe(cardBean);
        }
        Text text = GetComponent<Text>();
        if (text == null)
            text = gameObject.AddComponent<Text>();
        name = cardFrom > 4 ? "Deck_" + cardFrom : cardFrom == 4 ? "Want" : cardFrom > 0 ? "Card_" + cardFrom + "_" + showCardIndex : "Card";
        text.text = cardFrom > 4 ? "deck " + (cardFrom - 4) : shownText + (bg_hightlight.activeSelf ? " (can build)" : "");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (callback_click != null)
            callback_click(this);
    }

    /// <summary>
    /// A card as text: level, colour, type, its skill (the skill bean's fields that are set), points and price.
    /// </summary>
    public static string Describe(Gizmos_CardBean card)
    {
        string skill;
        if (card.type == 2)
            skill = string.Join(", ", card.exchangeCardSkillBean.exchangeList.Select(e => colorNames[e.fromColor] + " -> " + e.toNum + " " + colorNames[e.toColor]));
        else if (card.type == 4)
            skill = "random ball on " + string.Join("/", card.chooseBallSkillToRandomColors.Select(c => colorNames[c]));
        else
        {
            object bean = card.type == 1 ? card.appendCardSkillBean : card.type == 3 ? card.orderCardSkillBean : card.buildCardSkillBean;
            skill = string.Join(", ", bean.GetType().GetFields()
                .Where(f => !f.GetValue(bean).Equals(Activator.CreateInstance(f.FieldType)))
                .Select(f => f.FieldType == typeof(bool) ? f.Name : f.Name + " " + f.GetValue(bean)));
        }
        return "L" + card.level + " " + colorNames[card.color] + " " + typeNames[card.type] + " (" + skill + ") "
            + card.score + " pt, pay " + card.payNum + " " + colorNames[card.payColor];
    }
}

public class Gizmos_BallControl : MonoBehaviour, IPointerClickHandler
{
    public int ball;
    public Action<Gizmos_BallControl> callback_click;
    public Image ballImage;

    /// <summary>
    /// A ball on show is named Ball_colour; others (paid, flying) just Ball.
    /// </summary>
    void Update()
    {
        name = callback_click != null ? "Ball_" + Gizmos_CardControl.colorNames[ball] : "Ball";
        Text text = GetComponent<Text>();
        if (text == null)
            text = gameObject.AddComponent<Text>();
        text.text = Gizmos_CardControl.colorNames[ball];
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (callback_click != null)
            callback_click(this);
    }
}

public class Gizmos_SkillControl : MonoBehaviour
{
    public int num;
    public Image numImage;
    public GameObject gameObject_num;
}

/// <summary>
/// The light chain follows its target.
/// </summary>
public class LightChainControl : MonoBehaviour
{
    public Transform target;

    void Update()
    {
        if (target != null)
            transform.position = target.position;
    }
}
