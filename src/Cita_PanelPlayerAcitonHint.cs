/*
 * Shows a one-line hint about a player's action in the child object named Text, with three ways to
 * build the line.
 */
using UnityEngine;
using UnityEngine.UI;

//游戏内容提示
public class Cita_PanelPlayerAcitonHint : MonoBehaviour {
    /// <summary>
    /// 游戏内容提示
    /// </summary>
    /// <param name="str"></param>
    public void Show(string str)
    {
        var text = transform.Find("Text").GetComponent<Text>();
        text.gameObject.SetActive(true);
        // A null argument keeps whatever text was shown before, but the panel still appears.
        if (str != null)
        {
            text.text = str;
        }
        gameObject.SetActive(true);
    }

    public void ShowSelectHero(string player_name, string actionStr)
    {
        var text = transform.Find("Text").GetComponent<Text>();
        text.gameObject.SetActive(true);
        if (player_name != null && actionStr != null)
        {
            // The player name is tinted with a rich-text color tag, and actionStr follows after a
            // space.
            text.text = string.Format("<color=#09FFFFFF>{0}</color> " + actionStr, player_name);
        }
        gameObject.SetActive(true);
    }

    public void ShowAction(string hero_name, string player_name, string actionStr)
    {
        var text = transform.Find("Text").GetComponent<Text>();
        text.gameObject.SetActive(true);
        if (hero_name != null && player_name != null && actionStr != null)
        {
            // Placeholder {1} is the player and {0} the hero, so hero "A" and player "B" give the
            // colored B, then "(A)", then actionStr.
            text.text = string.Format("<color=#09FFFFFF>{1}</color> ({0}) " + actionStr, hero_name, player_name);
        }
        gameObject.SetActive(true);
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
    }
}
