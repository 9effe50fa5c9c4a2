using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fill bar that eases its image toward target_fill.
/// </summary>
[RequireComponent(typeof(Image))]
public class FIGHTBar : MonoBehaviour
{
    public float target_fill = 1f;
    public float speed = 1f;    // fill per second

    Image bar;

    void Awake()
    {
        bar = GetComponent<Image>();
    }

    void Update()
    {
        bar.fillAmount = Mathf.MoveTowards(bar.fillAmount, target_fill, speed * Time.deltaTime);
    }
}
