using System.Collections;
using UnityEngine;

/// <summary>
/// Background music: a track fades in over the current one, or the current one fades out.
/// Tracks load from Audio_music/.
/// </summary>
public class Music : MonoSingleton<Music>
{
    AudioSource mAudioSource;
    Coroutine mFade;

    void Awake()
    {
        mAudioSource = gameObject.AddComponent<AudioSource>();
        mAudioSource.loop = true;
    }

    /// <summary>
    /// The playing track fades out over fadeOutSeconds, then the new one fades in over
    /// fadeInSeconds.
    /// </summary>
    public void StartFadeInMusic(string track, float fadeOutSeconds, float fadeInSeconds)
    {
        StartFade(FadeIn(track, fadeOutSeconds, fadeInSeconds));
    }

    public void StartFadeOutMusic(float seconds)
    {
        StartFade(FadeOut(seconds));
    }

    public void Reset()
    {
        if (mFade != null)
        {
            StopCoroutine(mFade);
            mFade = null;
        }
        mAudioSource.Stop();
        mAudioSource.clip = null;
    }

    void StartFade(IEnumerator fade)
    {
        if (mFade != null)
        {
            StopCoroutine(mFade);
        }
        mFade = StartCoroutine(fade);
    }

    IEnumerator FadeIn(string track, float fadeOutSeconds, float fadeInSeconds)
    {
        if (mAudioSource.isPlaying)
        {
            yield return FadeOut(fadeOutSeconds);
        }
        mAudioSource.clip = MonoSingleton<AssetLoader>.Instance.Load<AudioClip>("Audio_music/" + track);
        mAudioSource.volume = 0f;
        mAudioSource.Play();
        yield return FadeVolume(1f, fadeInSeconds);
        mFade = null;
    }

    IEnumerator FadeOut(float seconds)
    {
        yield return FadeVolume(0f, seconds);
        mAudioSource.Stop();
    }

    IEnumerator FadeVolume(float target, float seconds)
    {
        float start = mAudioSource.volume;
        for (float t = 0f; t < seconds; t += Time.deltaTime)
        {
            mAudioSource.volume = Mathf.Lerp(start, target, t / seconds);
            yield return null;
        }
        mAudioSource.volume = target;
    }
}
