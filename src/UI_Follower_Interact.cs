/*
 * Plays a randomly weighted click animation on the follower model shown through ScreenInteract. A
 * combat timer set to the clip's length then returns the model to a standby loop. SetFollower must
 * be called before any click, since the animation list is read from mFollowerJson.
 */
using UnityEngine;
using UnityEngine.UI;
using Obsanex.JsonContracts;
using Zallevex.Common;

#pragma warning disable 0618

public class UI_Follower_Interact : ScreenInteract
{
    public bool EnableOnClicked = true;

    /// <summary>
    /// Non-null while a click animation is playing. PlayAttack does nothing until it is cleared.
    /// </summary>
    private GameTimer attackTimer;
    private FollowerJson mFollowerJson;

    public override void OnClicked()
    {
        base.OnClicked();
        if (EnableOnClicked)
        {
            PlayAttack();
        }
    }

    public void PlayAttack(System.Action callback = null)
    {
        if (attackTimer == null && Model != null)
        {
            if (string.IsNullOrEmpty(mFollowerJson.clickanimation))
            {
                return;
            }

            // clickanimation is a ';'-separated list of "name|weight" entries, and weights are
            // summed in order until they reach the random roll. For "atk1|30;atk2|70", a roll of
            // 45 passes 30, then reaches 100 and picks atk2. Entries without exactly two parts are
            // skipped, and if the weights never reach the roll nothing plays.
            string[] animationStrs = mFollowerJson.clickanimation.Split(new char[] { ';' });
            int rate = ClientUtils.RandomInt(1, 100);
            int pre = 0;
            string animationName = string.Empty;
            for (int i = 0; i < animationStrs.Length; i++)
            {
                string[] ps = animationStrs[i].Split(new char[] { '|' });
                if (ps.Length != 2)
                {
                    continue;
                }
                pre += int.Parse(ps[1]);
                if (rate <= pre)
                {
                    animationName = ps[0];
                    break;
                }
            }
            if (!string.IsNullOrEmpty(animationName))
            {
                Animation anim = Model.GetComponent<Animation>();
                PlayAnimationWithSound pas = Model.GetComponent<PlayAnimationWithSound>();
                if (pas != null)
                {
                    pas.PlayAnimation(animationName);
                }
                else
                {
                    anim.CrossFade(animationName, 0.1f);
                }

                // The clip length in seconds is converted to milliseconds for the timer, and the
                // optional callback rides along as the timer argument.
                long t = (long)(anim.GetClip(animationName).length * 1000.0f);
                attackTimer = GameInfo.gCombat.mTimers.SetTimer(t, OnAttackCompleted, callback);
            }
        }
    }

    private void OnAttackCompleted(object arg)
    {
        attackTimer = null;
        PlayStandby();

        System.Action callback = arg as System.Action;
        if(callback != null)
        {
            callback();
        }
    }

    private void PlayStandby()
    {
        if (Model != null)
        {
            Animation anim = Model.GetComponent<Animation>();
            // A "standby4s" clip is preferred when the model has one.
            if (anim.GetClip("standby4s") != null)
            {
                anim.CrossFade("standby4s", 0.1f);
            }
            else
            {
                anim.CrossFade("standby", 0.1f);
            }
        }
    }

    /// <summary>
    /// Stopping the timer also means OnAttackCompleted and its callback never run.
    /// </summary>
    public void ClearAttackTimer()
    {
        if(attackTimer != null)
        {
            GameInfo.gCombat.mTimers.StopTimer(attackTimer);
            attackTimer = null;
        }
    }

    public void EnableOnClick(bool enable)
    {
        EnableOnClicked = enable;
        if(!EnableOnClicked)
        {
            PlayStandby();
        }
    }

    public void SetFollower(FollowerJson followerjson)
    {
        mFollowerJson = followerjson;
    }
}
