using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The table of a game the server's messages alone drive (Avalon, MillionsOfDollars), in its plainest working form:
/// lines of text under "Root", the title among them, and a panel that shows what a message opened; a panel handed a
/// callback stays up for ShowSeconds and then calls it, so the message queue moves on. The seats lie under the
/// scene's playerRoot.
/// </summary>
public class TableRootControl : MonoBehaviour
{
    public const float ShowSeconds = 2f;

    public GameObject playerRoot;
    protected Text title, countDown, panel;

    protected Text Line(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(transform, false);
        return go.AddComponent<Text>();
    }

    public void ChangeTitle(string text)
    {
        title.text = text;
        Debug.Log("title: " + text);
    }

    public void StartAvalonSendGiftAnim(ReceiveGiftData data)
    {
        Debug.Log("gift " + data.giftid + " sent to " + data.targetuserid);
    }

    public void PlayAvalonGiftAnim(ReceiveGiftData data)
    {
        Debug.Log("gift " + data.giftid + " from " + data.userid + " to " + data.targetuserid);
    }

    protected void ShowPanel(string text, Action done = null)
    {
        panel.text = text;
        Debug.Log("panel: " + text);
        if (done != null)
            StartCoroutine(After(ShowSeconds, done));
    }

    protected IEnumerator After(float seconds, Action done)
    {
        yield return new WaitForSeconds(seconds);
        done();
    }
}
