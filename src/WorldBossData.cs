using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placement and fight settings of a world boss model, and its shot targets: one step at a
/// time is shown, the next after each violent phase.
/// </summary>
public class WorldBossData : MonoBehaviour
{
    public float startFOV = 45f;
    public float cameraHeight = 2f;
    public float distance = 30f;        // from the hunter
    public float height = 0f;
    public float scale = 1f;
    public float heroDistance = 5f;     // the buddy hero stands this far ahead of the hunter
    public float heroScale = 1f;
    public float fireBallPower = 30f;
    public float fireBallElevation = 20f;
    public bool autoDirectFind = true;
    public float directFindHeightBegin = 5f;
    public float directFindHeightEnd = 0f;
    public List<ShotTarget> steps = new List<ShotTarget>();

    int currentStep;

    public void SetWorldBossScale()
    {
        Transform root = transform.FindDeepChild("root");
        root.localScale = root.localScale * scale;
    }

    /// <summary>
    /// The boss's holder (its parent) is put distance ahead of the hunter and height above.
    /// </summary>
    public void SetWorldBossPos()
    {
        Transform hunter = CatchCore.instance.hunterTransform;
        transform.parent.position = hunter.position + hunter.forward * distance + new Vector3(0, height, 0);
    }

    public void ShowCurrentStep(bool show)
    {
        if (currentStep < steps.Count)
        {
            steps[currentStep].target.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// After the last step the last one stays.
    /// </summary>
    public void ShowNextStep()
    {
        ShowCurrentStep(false);
        if (currentStep < steps.Count - 1)
        {
            currentStep++;
        }
        ShowCurrentStep(true);
    }

    public void RemoveAllShotTarget()
    {
        foreach (ShotTarget step in steps)
        {
            step.target.gameObject.SetActive(false);
        }
    }
}
