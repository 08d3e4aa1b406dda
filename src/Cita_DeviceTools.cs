/*
 * Scales coordinates from a 750 by 1334 reference layout to the current screen.
 */
using UnityEngine;

public class Cita_DeviceTools
{
    public static float TransformToDeviceX(int x)
    {
        return x / 750.0f * Screen.width;       
    }

    public static float TransformToDeviceY(int y)
    {
        return y / 1334.0f * Screen.height;

    }
}
