using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one progress token large: its sprite and its id.
/// </summary>
public class Duel_PanelSeeDevelopCard : MonoBehaviour
{
    public Image imageDevelop;
    public Text textDevelop;

    public void ShowDevelopCard(int developId)
    {
        imageDevelop.sprite = Duel_Game.Instance().GetSpriteManager().GetSpriteDevelop(developId);
        textDevelop.text = developId.ToString();
        this.gameObject.SetActive(true);
    }
}
