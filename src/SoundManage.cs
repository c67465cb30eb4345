/*
 * Plays music and one-shot sounds, and stores the sound, music and vibration switches through
 * DataHelper. Init lazily creates one "Sound" object with two AudioSources, a looping one for
 * music and one for effects. Every playing method calls Init first. The music's mute state is
 * always derived from two inputs: the pause flag and the saved music switch.
 */
using UnityEngine;

/// <summary>
/// 声音管理: music, sounds and vibration switches (saved; all on by default).
/// </summary>
public class SoundManage
{
    private static AudioSource bgm;
    private static AudioSource sound;

    private static bool isPauseMute;

    private static void Init()
    {
        // Both sources are created together, so checking bgm alone tells whether Init has run.
        if (bgm == null)
        {
            GameObject obj = new GameObject("Sound");
            bgm = obj.AddComponent<AudioSource>();
            bgm.loop = true;
            sound = obj.AddComponent<AudioSource>();
        }
    }

    public static void PlaySound(string name)
    {
        // The switch is checked before Init, so a disabled sound never creates the audio object.
        if (!isSoundEnable())
        {
            return;
        }
        Init();
        sound.PlayOneShot(Resources.Load<AudioClip>("Sound/" + name));
    }

    //背景音乐
    public static void PlayMain()
    {
        Init();
        bgm.clip = Resources.Load<AudioClip>("Sound/main");
        // Muted rather than left unplayed, so turning the music back on resumes it without
        // restarting.
        bgm.mute = isPauseMute || !isMusicEnable();
        bgm.Play();
    }

    /// <summary>
    /// Pausing mutes the music; the music switch still wins when unpausing.
    /// </summary>
    public static void SetPauseBGMMute(bool value)
    {
        Init();
        isPauseMute = value;
        bgm.mute = isPauseMute || !isMusicEnable();
    }

    public static bool isSoundEnable()
    {
        // A missing key reads as 1, which is why every switch starts on.
        return DataHelper.LoadInt("Sound", 1) == 1;
    }

    public static bool isMusicEnable()
    {
        return DataHelper.LoadInt("Music", 1) == 1;
    }

    public static bool isVibrateEnable()
    {
        return DataHelper.LoadInt("Vibrate", 1) == 1;
    }

    public static void SetSound(bool value)
    {
        // Affects only later PlaySound calls; a clip already playing finishes.
        DataHelper.Save("Sound", value ? 1 : 0);
    }

    public static void SetMusic(bool value)
    {
        DataHelper.Save("Music", value ? 1 : 0);
        // Re-applies the mute with the current pause flag so the new switch takes effect at once.
        SetPauseBGMMute(isPauseMute);
    }

    public static void SetVibrate(bool value)
    {
        DataHelper.Save("Vibrate", value ? 1 : 0);
    }
}
