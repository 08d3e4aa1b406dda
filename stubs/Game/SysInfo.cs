// Stand-in for the hall's device helper (SysInfo): not the real thing; it sets the stand-in engine's screen orientation.
using UnityEngine;

public static class SysInfo
{
    public static void SetScreenOrientation(ScreenOrientation orientation)
    {
        Screen.orientation = orientation;
    }
}
