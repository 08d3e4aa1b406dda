using UnityEngine;

/// <summary>
/// Dominion's sounds, on the scene's "Canvas": each card has its sound (Dominion/Sound/&lt;card&gt;).
/// </summary>
public class Dominion_AudioManager : MonoBehaviour
{
    public AudioSource efxSource;

    static Dominion_AudioManager instance;

    public static Dominion_AudioManager Instance()
    {
        if (instance == null)
            instance = GameObject.Find("Canvas").GetComponent<Dominion_AudioManager>();
        return instance;
    }

    public void PlayCardSound(int cardcode)
    {
        efxSource.PlayOneShot(Resources.Load<AudioClip>("Dominion/Sound/" + CardBean.GetCardBean(cardcode).cardenname));
    }
}
