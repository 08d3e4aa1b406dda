// Stand-ins for the hall's gift dialog (GiftDlg) and gift animation (GiftAnimUtil): not the real things; they log the gift that would fly.
using UnityEngine;

public class GiftDlg : MonoBehaviour
{
    public void StartCatanSendGiftAnim(Vector3 toPosition, int giftid)
    {
        Debug.Log("gift " + giftid + " sent to " + toPosition);
    }
}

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
        Debug.Log("gift " + giftid + " from " + fromPosition + " to " + toPosition);
    }
}
