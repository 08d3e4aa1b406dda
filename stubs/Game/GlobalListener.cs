// Stand-in for the hall's share service (GlobalListener): not the real thing. Nothing is shared; it logs the request.
using UnityEngine;

public class GlobalListener : MonoBehaviour
{
    public void ShareSDK_ShareScore()
    {
        Debug.Log("share score");
    }
}
