using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Evolution cutscene: the first model stands on the stage, then the evolved one takes its place,
/// and onDone runs when the scene ends. The caller owns and destroys both models.
/// </summary>
public class CutsceneController : MonoBehaviour
{
    [SerializeField] private Transform Stage;
    [SerializeField] private float FromSeconds = 2f;
    [SerializeField] private float ToSeconds = 2f;

    public void PlayEvolutionCutscene(GameObject from, GameObject to, Action onDone)
    {
        StartCoroutine(Play(from, to, onDone));
    }

    IEnumerator Play(GameObject from, GameObject to, Action onDone)
    {
        from.transform.SetParent(Stage, false);
        from.transform.localPosition = Vector3.zero;
        to.transform.SetParent(Stage, false);
        to.transform.localPosition = Vector3.zero;
        from.SetActive(true);
        to.SetActive(false);
        yield return new WaitForSeconds(FromSeconds);

        from.SetActive(false);
        to.SetActive(true);
        yield return new WaitForSeconds(ToSeconds);

        if (onDone != null)
        {
            onDone();
        }
    }
}
