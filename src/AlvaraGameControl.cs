using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the game controls: a queue that hands room messages to ReceiveAMessage one at a time.
/// The handler calls InvokeCompleteMessage when it is done, and the next message follows after the
/// given delay. Also toasts, the guide fields and the phone-fit helpers.
/// </summary>
public class AlvaraGameControl : MonoBehaviour
{
    public Camera MainCamera;
    public GameObject guideView;
    public int guideIndex, guideStep;
    protected string[] guideDatas;

    private List<string> messagesHolder = new List<string>();
    private bool isRunningMessage;
    // Counts the messages handed out, so a late completion of an earlier message is ignored.
    private int runningMessageNum;
    private Text toastText;

    public void ReceiveMessage(string message)
    {
        HoldAMessage(message);
    }

    protected void HoldAMessage(string message)
    {
        messagesHolder.Add(message);
        RunNextMessage();
    }

    private void RunNextMessage()
    {
        if (isRunningMessage || messagesHolder.Count == 0)
            return;
        isRunningMessage = true;
        runningMessageNum++;
        string message = messagesHolder[0];
        messagesHolder.RemoveAt(0);
        ReceiveAMessage(message);
    }

    public virtual void ReceiveAMessage(string message)
    {
    }

    /// <summary>
    /// The message being handled is done: the next one is handed out after delay seconds. Nothing
    /// happens when no message is being handled.
    /// </summary>
    protected void InvokeCompleteMessage(float delay)
    {
        if (isRunningMessage)
            StartCoroutine(CompleteMessage(runningMessageNum, delay));
    }

    private IEnumerator CompleteMessage(int messageNum, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!isRunningMessage || messageNum != runningMessageNum)
            yield break;
        isRunningMessage = false;
        RunNextMessage();
    }

    /// <summary>
    /// Drops the held messages and frees the queue for the next message.
    /// </summary>
    protected void ResetMessagesHolder()
    {
        messagesHolder.Clear();
        isRunningMessage = false;
        runningMessageNum++;
    }

    public void ShowToast(string text)
    {
        Debug.Log("toast: " + text);
        if (toastText == null)
        {
            GameObject toast = new GameObject("Toast");
            toast.transform.SetParent(transform, false);
            toastText = toast.AddComponent<Text>();
        }
        toastText.text = text;
    }

    /// <summary>
    /// On phones longer than 2:1 the transform is scaled down to a 2:1 width, clear of the notch.
    /// </summary>
    protected void FitSpecialPhoneForTransform(Transform target)
    {
        float ratio = (float)Screen.width / Screen.height;
        if (ratio > 2f)
            target.localScale = target.localScale * (2f / ratio);
    }

    /// <summary>
    /// Fits the canvas to the screen: wholly shown (the screen's height followed when the screen is
    /// wider than the canvas's reference size, else its width), or, without showWhole, covering it.
    /// </summary>
    protected void FitCanvasScaler(CanvasScaler scaler, bool showWhole)
    {
        float screenRatio = (float)Screen.width / Screen.height;
        float referenceRatio = scaler.referenceResolution.x / scaler.referenceResolution.y;
        scaler.matchWidthOrHeight = (screenRatio > referenceRatio) == showWhole ? 1f : 0f;
    }

    protected void FitSpecialPhonesOfTransform(Transform target)
    {
        FitSpecialPhoneForTransform(target);
    }
}
