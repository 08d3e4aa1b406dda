// Stand-in for the hall's gift dialog and its animations (GiftDlg, GiftAnimUtil): not the real thing; it logs the gift's flight.
using UnityEngine;

public class GiftDlg : MonoBehaviour
{
    public void StartCatanSendGiftAnim(Vector3 aimPosition, int giftid)
    {
        Debug.Log("gift " + giftid + " sent");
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

    public void PlayReceiveGiftAnim(Vector3 from, Vector3 to, int giftid)
    {
        Debug.Log("gift " + giftid + " received");
    }
}
