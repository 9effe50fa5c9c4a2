using UnityEngine;

/// <summary>
/// Plays a clip of the model's Animation with its sound.
/// </summary>
public class PlayAnimationWithSound : MonoBehaviour
{
    public AudioClip Atk1;

    public void PlayAnimation(string clip)
    {
        GetComponent<Animation>().CrossFade(clip, 0.1f);

        if (clip == "atk1" && Atk1 != null && GameSettings.SoundFXEnabled && SoundFX.Instance != null)
        {
            SoundFX.Instance.PlaySoundFX(Atk1);
        }
    }
}
