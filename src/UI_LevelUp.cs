/*
 * Shows localized level-up text for the given level; when the window's animation ends it runs the
 * optional callback, clears it so it runs once, and closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Zallevex.Repository;

public class UI_LevelUp : BaseWindowBehaviour {
    public Text lvlValue;
    System.Action mCallback;

    public void Init(int val, System.Action callback = null)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("level", val.ToString());
        lvlValue.text = GUILocalizationRepo.GetLocalizedString("player_levelupto", dict);
        mCallback = callback;
    }

    public void OnAnimationEnd()
    {
        if (mCallback != null)
        {
            mCallback();
            mCallback = null;
        }
        GetComponent<UIWindow>().OnClosing();
    }
}
