/*
 * A two-button dialog where the player takes coins or asks for cards; each choice sends one
 * message and closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

//进行游戏操作时  选择玩家拿卡牌还是拿金币对话框
public class Cita_PanelSelectCoinOrCardAction : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 选择金币
    /// </summary>
    public void OnClickedSelectCoin()
    {
        //如果模式是教学模式 点击下一步
        if (Cita_Game.Instance().IsRunMode(RunMode.Tutorial))
        {
            // In tutorial mode the coin button only finishes the guide step, and the dialog stays
            // open.
            Cita_GameGuide.Instance().OnStepFinish();
            return;
        }

        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");//选择金币或卡牌对话面板

        Cita_Game_SendMessage.Instance().SendPlayerActionPickCoin();

        Dismiss();
    }

    /// <summary>
    /// 选择卡牌
    /// </summary>
    public void OnClickedSelectCard()
    {
        //不是联网或单机模式就返回
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            // The card button has no tutorial branch like the coin button's.
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");//选择金币或卡牌对话面板

        // Asks for cards rather than taking them; the card choice itself isn't made in this
        // dialog.
        Cita_Game_SendMessage.Instance().SendPlayerActionPickCardAskfor();
        Dismiss();
    }


}
