using UnityEngine;

/// <summary>
/// Light of the 3-D viewports in windows that have no map scene behind them; ViewportAmbientLightSetter
/// turns it on while a viewport is shown.
/// </summary>
public class UI_RenderSetting : MonoBehaviour
{
    [SerializeField] private Light UIAmbientLight;

    public void SetUIAmbientLight(bool on)
    {
        UIAmbientLight.enabled = on;
    }
}
