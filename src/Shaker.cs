/*
 * Jitters the local position randomly around its starting point, by a range shrinking to zero over
 * duration, then restores it. BeginShake first stops a running shake and restores its origin, so
 * the new shake never saves a shaken position as its origin.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes this object (the catch camera) around where it stands.
/// </summary>
public class Shaker : MonoBehaviour
{
    public float duration = 0.5f;
    public float amplitude = 0.2f;

    Coroutine shaking;
    Vector3 origin;

    public void BeginShake()
    {
        if (shaking != null)
        {
            StopCoroutine(shaking);
            transform.localPosition = origin;
        }
        shaking = StartCoroutine(Shake());
    }

    IEnumerator Shake()
    {
        origin = transform.localPosition;
        float time = 0;
        while (time < duration)
        {
            // The swing fades out over the duration.
            float power = amplitude * (1f - time / duration);
            // At half the duration the range is half the amplitude: an amplitude of 0.2 gives
            // offsets within ±0.1 on each axis.
            transform.localPosition = origin + new Vector3(Random.Range(-power, power), Random.Range(-power, power), Random.Range(-power, power));
            time += Time.deltaTime;
            yield return null;
        }
        transform.localPosition = origin;
        shaking = null;
    }
}
