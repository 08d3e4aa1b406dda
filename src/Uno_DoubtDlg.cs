/*
 * Asks a player whether to challenge the king card just played. ShowDlg stores the next player and
 * the player who cast the king, and names the colour in question. Each button closes the dialog
 * and passes the choice, with those two indices, to DoubtProcedure. Watch and replay modes ignore
 * clicks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 质疑弹窗
/// </summary>
public class Uno_DoubtDlg : MonoBehaviour {

    [SerializeField]    private Text                    textContent;

    /// <summary>
    /// Set by ShowDlg; both buttons pass whatever it last stored.
    /// </summary>
    private int                                         nextPlayerIndex;
    private int                                         castPlayerIndex;

    public void OnClick_Doubt()
    {
        if (Uno_GameController.runMode == RunMode.Watch || Uno_GameController.runMode == RunMode.Replay)    return;
        Uno_GameController.Instance().PlayerSoundClickDoubt(true);
        gameObject.SetActive(false);
        Uno_GameController.Instance().DoubtProcedure(true, nextPlayerIndex, castPlayerIndex);
    }

    public void OnClick_CloseDoubt()
    {
        if (Uno_GameController.runMode == RunMode.Watch || Uno_GameController.runMode == RunMode.Replay)    return;
        Uno_GameController.Instance().PlayerSoundClickDoubt(false);
        gameObject.SetActive(false);
        Uno_GameController.Instance().DoubtProcedure(false, nextPlayerIndex, castPlayerIndex);
    }

    /// <summary>
    /// 显示质疑弹窗
    /// </summary>
    /// <param name="nextIndex">下一个出牌玩家的索引号</param>
    /// <param name="castIndex">出王牌玩家的索引号</param>
    /// <param name="color">从哪个颜色转换而来</param>
    public void ShowDlg(int nextIndex, int castIndex, int color)
    {
        gameObject.SetActive(true);

        nextPlayerIndex     = nextIndex;
        castPlayerIndex     = castIndex;

        List<Uno_Player> list   = Uno_GameController.Instance().GetPlayerList();
        string strName          = list[castIndex].GetPlayerName();

        textContent.text        = string.Format("{0}打出了王牌\n是否质疑他有{1}牌？", strName, Uno_Data.GetColorString(color));
    }
}
