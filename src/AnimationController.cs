using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a model's clips one after another, then calls back.
/// </summary>
public class AnimationController : MonoBehaviour
{
    Animation anim;
    Coroutine playing;

    void Awake()
    {
        anim = GetComponentInChildren<Animation>();
    }

    public void PlayAnimation(string clip, Action onDone = null, float delay = 0f)
    {
        PlayAnimation(new string[] { clip }, onDone, delay);
    }

    /// <summary>
    /// A new call cuts the running one short, without its callback. onDone runs once every clip
    /// has played and at least delay seconds have passed since the call; a looping clip such as
    /// "giddy" with delay 60 holds for 60 seconds.
    /// </summary>
    public void PlayAnimation(string[] clips, Action onDone = null, float delay = 0f)
    {
        if (playing != null)
        {
            StopCoroutine(playing);
        }
        playing = StartCoroutine(Play(clips, onDone, delay));
    }

    IEnumerator Play(string[] clips, Action onDone, float delay)
    {
        float start = Time.time;
        foreach (string clip in clips)
        {
            float length = 0f;
            if (anim != null && anim.GetClip(clip) != null)
            {
                anim.CrossFade(clip, 0.1f);
                length = anim.GetClip(clip).length;
            }
            yield return new WaitForSeconds(length);
        }

        float left = delay - (Time.time - start);
        if (left > 0)
        {
            yield return new WaitForSeconds(left);
        }

        playing = null;
        if (onDone != null)
        {
            onDone();
        }
    }
}
