// Stand-in for the hall's voice chat (GVoiceController): not the real service. It only keeps the microphone and speaker switches.
using System;

public class GVoiceController
{
    static GVoiceController instance;

    bool mic;
    bool speaker = true;
    Action statusChanged;

    public static GVoiceController Instance()
    {
        if (instance == null)
            instance = new GVoiceController();
        return instance;
    }

    public void InitCallback(Action callback)
    {
        statusChanged = callback;
    }

    public bool GetMicStatus()
    {
        return mic;
    }

    public bool GetSpeakerStatus()
    {
        return speaker;
    }

    public bool SwitchMic()
    {
        mic = !mic;
        statusChanged?.Invoke();
        return mic;
    }

    public bool SwitchSpeaker()
    {
        speaker = !speaker;
        statusChanged?.Invoke();
        return speaker;
    }
}
