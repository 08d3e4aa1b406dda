// Stand-in for the hall's gift animation (GiftAnimUtil): not the real thing. It logs the gift it would fly between players.
using UnityEngine;

public class GiftAnimUtil
{
    static GiftAnimUtil instance;

    public static GiftAnimUtil Instance()
    {
        if (instance == null)
            instance = new GiftAnimUtil();
        return instance;
    }

    public void PlayReceiveGiftAnim(Vector3 fromPosition, Vector3 toPosition, int giftid)
    {
        Debug.Log("gift " + giftid + " received");
    }
}
