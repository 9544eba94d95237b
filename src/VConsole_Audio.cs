/// <summary>
/// Each property is a console command that reads or writes Unity's audio settings directly. Values
/// pass through unchecked, so Unity decides what it accepts.
/// </summary>
[ConsoleCategory("Audio")]
public static class VConsole_Audio
{
    /// <summary>
    /// Gets / Sets the audio mixer output rate
    /// </summary>
    [ConsoleCommand("audio_sampleRate", "The mixer's current output rate", new string[] { })]
    public static int OutputSampleRate
    {
        get { return UnityEngine.AudioSettings.outputSampleRate; }
        set { UnityEngine.AudioSettings.outputSampleRate = value; }
    }

    /// <summary>
    /// Gets / Sets the current speaker mode
    /// </summary>
    [ConsoleCommand("audio_speakerMode", "Current speaker mode", new string[] { })]
    public static UnityEngine.AudioSpeakerMode SpeakerMode
    {
        get { return UnityEngine.AudioSettings.speakerMode; }
        set { UnityEngine.AudioSettings.speakerMode = value; }
    }    

    /// <summary>
    /// Gets / Sets the global volume
    /// </summary>
    [ConsoleCommand("audio_volume", "Global volume setting", new string[] { })]
    public static float Volume
    {
        // AudioListener.volume scales all output; 0 silences it and 1 is full volume.
        get { return UnityEngine.AudioListener.volume; }
        set { UnityEngine.AudioListener.volume = value; }
    }
}
