using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's panel: name, gold and score, and the last change of gold and score.
/// </summary>
public class Duel_PanelPlayerInfo : MonoBehaviour
{
    public Text textName;
    public Text textGold;
    public Text textScore;
    public Text textChange;

    private int oldGold;
    private int oldScore;

    public void PlayGoldAndScoreAnim(int dGold, int dScore)
    {
        textChange.text = (dGold != 0 ? dGold.ToString("+0;-0") + "金币 " : "") + (dScore != 0 ? dScore.ToString("+0;-0") + "分" : "");
    }

    /// <summary>
    /// The change since the gold and score were last saved.
    /// </summary>
    public void PlayGoldAndScoreAnim(Duel_PlayerInfo playerInfo)
    {
        PlayGoldAndScoreAnim(playerInfo.rGold - oldGold, playerInfo.score - oldScore);
    }

    public void Refresh_ResPanel(Duel_PlayerInfo playerInfo)
    {
        textName.text = playerInfo.nickname;
        textGold.text = playerInfo.rGold.ToString();
        textScore.text = playerInfo.score.ToString();
    }

    public void SaveOldGoldAndScore(Duel_PlayerInfo playerInfo)
    {
        oldGold = playerInfo.rGold;
        oldScore = playerInfo.score;
    }
}
