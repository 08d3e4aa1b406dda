// Stand-in for the hall's share service (GlobalListener) and the device settings (SysInfo): not the real things; they log the call.
using UnityEngine;

public class GlobalListener : MonoBehaviour
{
    public void ShareSDK_ShareScore()
    {
        Debug.Log("share: score");
    }
}

public static class SysInfo
{
    public static void SetScreenOrientation(ScreenOrientation orientation)
    {
        Debug.Log("screen orientation: " + orientation);
    }
}
