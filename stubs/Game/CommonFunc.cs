// Stand-in for the hall's common dialogs and settings (CommonFunc): not the real thing; it logs the message, the gift and chat dialogs,
// builds a bare game-over dialog with a Continue button, offers no ads, and leaving a game loads the hall scene.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class CommonFunc
{
    public static void ShowMessage(string text, float seconds = 0, Action cb = null)
    {
        Debug.Log("message: " + text);
        cb?.Invoke();
    }

    /// <summary>
    /// Prints the ranking and puts a dialog under parentPath whose Btn_Continue closes it and calls onContinue.
    /// </summary>
    public static void ShowGameOverDlg(string parentPath, bool isOnline, int roundOrType, List<PlayerGameResult> list, int costSeconds = 0, Action onContinue = null)
    {
        Debug.Log("game over (" + (isOnline ? "online" : "local") + ", " + roundOrType + ", " + costSeconds + " s):");
        foreach (PlayerGameResult result in list)
            Debug.Log("  " + result.sortnum + " " + result.nickname + " " + result.score);
        GameObject dlg = new GameObject("GameOverDlg");
        dlg.transform.SetParent(GameObject.Find(parentPath).transform, false);
        GameObject btn = new GameObject("Btn_Continue");
        btn.transform.SetParent(dlg.transform, false);
        btn.AddComponent<Button>().onClick.AddListener(() =>
        {
            UnityEngine.Object.Destroy(dlg);
            onContinue?.Invoke();
        });
    }

    public static bool EnablePlayAudio()
    {
        return NetManager.Instance().userData.musicSwitcher;
    }

    public static bool EnablePlayBackgroundMusic()
    {
        return NetManager.Instance().userData.musicSwitcher;
    }

    /// <summary>Colour from "RRGGBBAA".</summary>
    public static Color HexToColor(string hex)
    {
        byte[] c = new byte[4];
        for (int i = 0; i < 4; i++)
            c[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
        return new Color(c[0] / 255f, c[1] / 255f, c[2] / 255f, c[3] / 255f);
    }

    // No ad service here: no ad can be played.
    public static bool CouldPlayAdInGame(bool isDiamond = false)
    {
        return false;
    }

    public static void PlayAdsInGame(bool isDiamond, GameObject button)
    {
        Debug.Log("no ad to play");
    }

    public static void FinishGame()
    {
        SceneManager.LoadScene("Hall");
    }

    public static void ReturnSceneFromReplay()
    {
        SceneManager.LoadScene("Hall");
    }

    public static void ShowGiftDlg(string parentPath, int targetUserid)
    {
        Debug.Log("gift dialog for " + targetUserid);
    }

    public static string GetChatParentPathInScene()
    {
        return "Root";
    }

    public static void ShowChatDlg(string parentPath)
    {
        Debug.Log("chat dialog");
    }
}
