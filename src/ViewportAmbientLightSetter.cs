/*
 * Turns the UI ambient light on while this object is enabled and off when it is disabled. An
 * assigned UI_RenderSetting is used if present. Without one, the global combat object is used when
 * it exists, and otherwise nothing happens.
 */
using UnityEngine;

internal class ViewportAmbientLightSetter : MonoBehaviour
{
    public UI_RenderSetting UI_RenderSetting;

    void OnEnable()
    {
        if (UI_RenderSetting == null)
        {
            if (GameInfo.gCombat)
            {
                GameInfo.gCombat.SetUIAmbientLight(true);
            }
        }
        else
        {
            UI_RenderSetting.SetUIAmbientLight(true);
        }
    }

    void OnDisable()
    {
        if (UI_RenderSetting == null)
        {
            if (GameInfo.gCombat)
            {
                GameInfo.gCombat.SetUIAmbientLight(false);
            }
        }
        else
        {
            UI_RenderSetting.SetUIAmbientLight(false);
        }
    }
}
