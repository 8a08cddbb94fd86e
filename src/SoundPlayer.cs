using UnityEngine;

/// <summary>
/// Plays sounds from Resources at the volumes the player chose.
/// </summary>
public static class SoundPlayer
{
    private static UserSettings userSettings;
    private static AudioSource source;

    public static void UseSettings(UserSettings settings)
    {
        userSettings = settings;
    }

    /// <summary>A game sound: volume is scaled by the player's sound volume.</summary>
    public static void Play(string path, float volume, float pitch)
    {
        PlayClip(path, volume * userSettings.soundVolume, pitch);
    }

    /// <summary>A menu sound, at the player's menu sound volume.</summary>
    public static void PlayMenu(string path)
    {
        PlayClip(path, userSettings.menuSoundVolume, 1f);
    }

    private static void PlayClip(string path, float volume, float pitch)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        // Unity only logs an error for a missing clip; no sound either way.
        if (clip == null)
        {
            return;
        }
        // Made on first use and again after a scene change or reset has destroyed it.
        if (source == null)
        {
            GameObject player = new GameObject("SoundPlayer");
            Object.DontDestroyOnLoad(player);
            source = player.AddComponent<AudioSource>();
        }
        source.pitch = pitch;
        source.PlayOneShot(clip, volume);
    }
}
