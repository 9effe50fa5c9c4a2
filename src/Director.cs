using UnityEngine;

/// <summary>
/// Camera director of the capture: one camera rig per monster size, and an Animator whose states
/// are the capture shots.
/// </summary>
public class Director : MonoBehaviour
{
    public enum Layer
    {
        S,
        M,
        L,
    }

    public enum State
    {
        Idle,
        Gotcha,
        Release,
    }

    public GameObject[] layerRigs;      // indexed by Layer
    public Animator animator;

    public Layer layer { get; private set; }
    public State state { get; private set; }

    /// <summary>
    /// Switches to the rig of this size for the capture.
    /// </summary>
    public void Active(Layer layer)
    {
        this.layer = layer;
        for (int i = 0; i < layerRigs.Length; i++)
        {
            layerRigs[i].SetActive(i == (int)layer);
        }
        GotoState(State.Idle);
    }

    /// <summary>
    /// A release hands the view back to the hunter camera; a gotcha keeps the capture rig on.
    /// </summary>
    public void GotoState(State s)
    {
        state = s;
        animator.Play(s.ToString());

        if (s == State.Release)
        {
            layerRigs[(int)layer].SetActive(false);
        }
    }
}
