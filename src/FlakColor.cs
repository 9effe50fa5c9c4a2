using UnityEngine;

/// <summary>
/// Colours the target ring by the chance to catch: green, yellow, orange or red.
/// </summary>
public class FlakColor : MonoBehaviour
{
    public Color[] colors = { Color.green, Color.yellow, new Color(1f, 0.5f, 0f), Color.red };

    /// <summary>
    /// 0.75 and above is green, 0.5 yellow, 0.25 orange, below that red; rates above 1 stay green.
    /// </summary>
    public void SetCatchRate(float rate)
    {
        int index = rate >= 0.75f ? 0 : rate >= 0.5f ? 1 : rate >= 0.25f ? 2 : 3;
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            renderer.material.color = colors[index];
        }
    }
}
