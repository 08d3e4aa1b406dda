// Stand-in for the hall's device settings (SysInfo): not the real thing. It only turns the stand-in's screen.
using UnityEngine;

public static class SysInfo
{
    public static void SetScreenOrientation(ScreenOrientation orientation)
    {
        Screen.orientation = orientation;
    }
}
