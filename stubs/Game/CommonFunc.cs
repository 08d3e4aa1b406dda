// Stand-in for the hall's common dialogs (CommonFunc): not the real thing; it logs the message and builds a bare game-over dialog with a Continue button.
using System;
using System.Collections.Generic;
using UnityEngine;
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
}
