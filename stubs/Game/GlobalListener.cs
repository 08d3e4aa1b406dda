// Stand-in for the hall's global listener (GlobalListener, the share SDK's entry): not the real thing; sharing only logs.
using UnityEngine;

public class GlobalListener : MonoBehaviour
{
    public void ShareSDK_ShareScore()
    {
        Debug.Log("share score");
    }
}
