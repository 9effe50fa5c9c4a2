/*
 * Shows a waiting hourglass with an intro animation and counts down a duration each frame. When
 * the time runs out, it plays the exit animation and then either logs out or reports a timeout
 * through a system message and/or a callback.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class UI_Hourglass : MonoBehaviour 
{
    float countdown;
    bool mTickToLogin;
    System.Action mTimeoutCallback;
    bool mShowTimeout;
    Animator Animator;

    void Awake()
    {
        Animator = GetComponent<Animator>();
    }

    public void Show(float duration, bool tickToLogin, System.Action timeoutcallback, bool showTimeout = true) 
    {
        countdown = duration;
        mTickToLogin = tickToLogin;
        mTimeoutCallback = timeoutcallback;
        mShowTimeout = showTimeout;
        gameObject.SetActive(true);
        // Update runs only while the component is enabled, so a zero or negative duration shows
        // the hourglass with no countdown.
        enabled = countdown > 0f;
        // Turning the Animator off and on resets it before the clip plays from the start.
        Animator.enabled = false;
        Animator.enabled = true;
        Animator.Play("Hourglass_In");
    }

    public void Stop()
    {
        if (gameObject.activeSelf)
        {
            Animator.enabled = false;
            Animator.enabled = true;
            Animator.Play("Hourglass_Out");
        }
    }

    void Update()
    {
        countdown -= Time.deltaTime; 
        if (countdown <= 0)
        {
            // Disabling here makes the timeout fire only once per Show.
            enabled = false;            
            Stop();
            // With tickToLogin set, the callback is never invoked; otherwise it runs whether or
            // not the timeout message is shown.
            if (mTickToLogin)
            {
                GameInfo.Logout();
            }
            else
            {
                if (mShowTimeout)
                {
                    UIManager.ShowSystemMessage(Zallevex.Repository.GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestTimeout"), true);
                    if (mTimeoutCallback != null) mTimeoutCallback();
                }
                else
                {
                    if (mTimeoutCallback != null) mTimeoutCallback();
                }
            }
        }        
    }
}
