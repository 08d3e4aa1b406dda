// Stand-in for the hall's GlobalListener (the share SDK's listener): not the real thing; nothing is shared, the request is logged.
using UnityEngine;

public class GlobalListener : MonoBehaviour
{
    public void ShareSDK_ShareScore()
    {
        Debug.Log("share score");
    }
}
