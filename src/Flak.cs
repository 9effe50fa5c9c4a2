using UnityEngine;

/// <summary>
/// The target ring on the monster: its inner ring shrinks and grows, and the size when a shot
/// lands gives the hit's score. Against a weak world boss it stays small.
/// </summary>
public class Flak : MonoBehaviour
{
    public Transform ring;
    public float cycleTime = 1.5f;      // seconds from the largest to the smallest ring
    public float minScale = 0.2f;

    float time;
    bool weakness;
    float ringScale = 1f;

    public void Reset()
    {
        time = 0;
        weakness = false;
        ringScale = 1f;
        ring.localScale = Vector3.one;
    }

    public void SetWeakness()
    {
        weakness = true;
    }

    void Update()
    {
        time += Time.deltaTime;
        ringScale = weakness ? minScale : Mathf.Lerp(1f, minScale, Mathf.PingPong(time / cycleTime, 1f));
        ring.localScale = Vector3.one * ringScale;
    }

    /// <summary>
    /// A ring at 40% of its size or less is Excellent, 70% or less Great, else Nice.
    /// </summary>
    public CatchCore.Score GetScore()
    {
        if (ringScale <= 0.4f)
            return CatchCore.Score.Excellent;
        if (ringScale <= 0.7f)
            return CatchCore.Score.Great;
        return CatchCore.Score.Nice;
    }
}
