/*
 * Panel shown during the guided tutorial that either advances the guide or leaves it. It is
 * reached through a lazily cached instance found under Canvas. Confirm hides it and advances the
 * guide one step. Cancel hides it, stops sound, resets the mode to Online, leaves the room and
 * loads the Hall scene.
 */
using UnityEngine;

/// <summary>
/// 需要锁定引导的界面
/// </summary>
public class Duel_PanelGuideNotice : MonoBehaviour
{
    /// <summary>
    /// Cached on the first call to Instance; `GameObject.Find` only finds an active Canvas, while
    /// `transform.Find` also finds the panel while it is inactive.
    /// </summary>
    private static Duel_PanelGuideNotice instance = null;

    /// <summary>
    /// 获取实例
    /// </summary>
    /// <returns></returns>
    public static Duel_PanelGuideNotice Instance()
    {
        if (instance == null)
        {
            GameObject uiRoot = GameObject.Find("Canvas");
            instance = uiRoot.transform.Find("PanelGuideNotice").GetComponent<Duel_PanelGuideNotice>();
        }
        return instance;
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// 确认
    /// </summary>
    public void BtnConfirm()
    {
        // The panel is hidden before the guide step finishes, so the next step may show it again.
        Duel_AudioManager.Instance.PlayOperateSound("Sound_CommoButtonClick");
        // 立即关掉这个界面
        this.Dismiss();
        // 引导推进一步
        Duel_Guide.Instance().OnStepFinish();
    }

    /// <summary>
    /// 取消
    /// </summary>
    public void BtnCancel()
    {
        Duel_AudioManager.Instance.PlayOperateSound("Sound_CommoButtonClick");

        this.Dismiss();
        Duel_AudioManager.Instance.StopAllSound();
        // The mode is reset to Online before leaving the room and loading the Hall scene.
        Duel_Game.runMode = RunMode.Online;
        NetManager.Instance().RequestLeaveRoom();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Hall");
    }

    public void Dismiss()
    {
        this.gameObject.SetActive(false);
    }
}
