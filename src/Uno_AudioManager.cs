/*
 * Plays the Uno background music and sound effects. Start stops the music when the user's music
 * switch is off, otherwise fades it in. PlaySound takes a clip by its ClipType value and plays it
 * on the first of three effect sources that is idle.
 */
using UnityEngine;
using DG.Tweening;

public class Uno_AudioManager : MonoBehaviour {
    [SerializeField] private AudioSource   musicSource;
    [SerializeField] private AudioSource   efxSource;
    [SerializeField] private AudioSource   efxSource2;
    [SerializeField] private AudioSource   efxSource3;
    [SerializeField] private AudioClip[]   clips;

    public enum ClipType{
        eFirstDraw,
        eCast,
        eDraw,
        eReverse,
        eSkip,
        eDraw2,
        eGeneral,
        eKing,
        eChooseColor,
        eYourTurn,
        eWin,
        eLose,
        eCountdown5,
        eCountdown10,
        eUno,
        eNoUno,
        eChanllenge,
        eNoChanllenge,
        eRevealCard,
        eNone
    }

    private void Start() {
        if (!NetManager.Instance().userData.musicSwitcher){
            musicSource.Stop();
        }
        else{
            // The music starts silent and rises to 0.6 over four seconds.
            musicSource.volume = 0;
            musicSource.DOFade(0.6f, 4);
        }
    }

    // 停止音乐
    public void StopBackgroundMusic() {
        musicSource.Stop();
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    public void PlaySound(ClipType clipType){
        // eNone only bounds the enum, so clips must hold one clip for each value before it, in
        // enum order. When all three sources are busy the sound is dropped.
        if (clipType < ClipType.eFirstDraw || clipType >= ClipType.eNone)   return;
        if (!efxSource.isPlaying){
            efxSource.clip = clips[(int)clipType];
            efxSource.Play();
        }
        else if (!efxSource2.isPlaying){
            efxSource2.clip = clips[(int)clipType];
            efxSource2.Play();
        }
        else if (!efxSource3.isPlaying){
            efxSource3.clip = clips[(int)clipType];
            efxSource3.Play();
        }
    }
}
