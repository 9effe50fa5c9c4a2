/*
 * Plays clips as one-shots through an AudioSource that Awake adds to this object; MuteSound sets
 * the flag PlaySoundFX checks before each play.
 */
using UnityEngine;

/// <summary>
/// Plays sound effects, unless muted (GameSettings.SoundFXEnabled).
/// </summary>
public class SoundFX : MonoSingleton<SoundFX>
{
    AudioSource mAudioSource;
    bool mMuted;

    void Awake()
    {
        mAudioSource = gameObject.AddComponent<AudioSource>();
    }

    public void MuteSound(bool mute)
    {
        mMuted = mute;
    }

    public void PlaySoundFX(AudioClip clip)
    {
        if (!mMuted)
        {
            mAudioSource.PlayOneShot(clip);
        }
    }
}
