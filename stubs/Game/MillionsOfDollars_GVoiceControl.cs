// Stand-in for the negotiation game's voice chat and sounds (MillionsOfDollars_GVoiceControl): not the real service. It logs what it would play or switch; a prompt ends at once and calls its callback.
using System;
using UnityEngine;

namespace MillionsOfDollars
{
    public class MillionsOfDollars_GVoiceControl : MonoBehaviour
    {
        public void OpenMic() { Debug.Log("voice: mic on"); }
        public void CloseMic() { Debug.Log("voice: mic off"); }
        public void OpenSpeaker() { Debug.Log("voice: speaker on"); }
        public void CloseSpeaker() { Debug.Log("voice: speaker off"); }
        public void StopBgAudio() { Debug.Log("voice: music stopped"); }
        public void PlayerBgAudio(bgAudioType type) { Debug.Log("voice: music " + type); }
        public void PlayClickAudio(clickAudioType type) { Debug.Log("voice: " + type); }

        public void PlayProcessAudio(processAudioType type, Action done = null)
        {
            Debug.Log("voice: " + type);
            done?.Invoke();
        }
    }
}
