// Stand-in for RadialLayout, the community radial layout script (as in Unity UI Extensions, here in
// the global namespace): a LayoutGroup that places its children on an arc of radius fDistance,
// from StartAngle, spread over MaxAngle - MinAngle degrees.
using UnityEngine;
using UnityEngine.UI;

public class RadialLayout : LayoutGroup
{
    public float fDistance;
    [Range(0f, 360f)]
    public float MinAngle, MaxAngle, StartAngle;

    protected override void OnEnable()
    {
        base.OnEnable();
        CalculateRadial();
    }

    public override void SetLayoutHorizontal()
    {
    }

    public override void SetLayoutVertical()
    {
    }

    public override void CalculateLayoutInputVertical()
    {
        CalculateRadial();
    }

    public override void CalculateLayoutInputHorizontal()
    {
        CalculateRadial();
    }

    void CalculateRadial()
    {
        if (transform.childCount == 0)
        {
            return;
        }
        float offsetAngle = (MaxAngle - MinAngle) / (transform.childCount - 1);
        float angle = StartAngle;
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i) as RectTransform;
            if (child != null)
            {
                var pos = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
                child.localPosition = pos * fDistance;
                child.anchorMin = child.anchorMax = child.pivot = new Vector2(0.5f, 0.5f);
                angle += offsetAngle;
            }
        }
    }
}
