// Stand-in for the hall's gift dialog (GiftDlg): not the real thing. It logs the gift it would fly to the player.
using UnityEngine;

public class GiftDlg : MonoBehaviour
{
    public void StartSantoriniSendGiftAnim(Vector3 aimPosition, int giftid)
    {
        Debug.Log("gift " + giftid + " sent");
    }

    public void StartCatanSendGiftAnim(Vector3 aimPosition, int giftid)
    {
        Debug.Log("gift " + giftid + " sent");
    }
}
