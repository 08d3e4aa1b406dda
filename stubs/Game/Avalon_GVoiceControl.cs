// Stand-in for the hidden-role game's voice chat and voice prompts (Avalon_GVoiceControl): not the real service. It logs what it would play or switch; a prompt ends at once and calls its callback.
using System;
using UnityEngine;

public class Avalon_GVoiceControl : MonoBehaviour
{
    public void StartMic() { Debug.Log("voice: mic on"); }
    public void EndMic() { Debug.Log("voice: mic off"); }
    public void CloseMic() { Debug.Log("voice: mic closed"); }
    public void StopBgMusic() { Debug.Log("voice: music stopped"); }
    public void PlayActionMusic() { Debug.Log("voice: mission music"); }
    public void PlayTeamMakeMusic() { Debug.Log("voice: team music"); }
    public void PlayCombineAudio(int seatIndex, audioType type) { Debug.Log("voice: seat " + (seatIndex + 1) + " " + type); }

    public void PlayAudio(audioType type, Action done = null)
    {
        Debug.Log("voice: " + type);
        done?.Invoke();
    }

    public void PlayAudio(int seatIndex, Action done = null)
    {
        Debug.Log("voice: seat " + (seatIndex + 1));
        done?.Invoke();
    }
}
