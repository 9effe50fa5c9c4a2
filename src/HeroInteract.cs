/*
 * Lets the player spin a hero model by dragging horizontally and trigger its attack animation with
 * a tap that does not move. Pointer events arm and disarm dragging, Update turns drag distance
 * into rotation, and a tap starts the attack clip with a timer that returns the model to its idle
 * motion. While power-up rotation is on, the model spins at a fixed speed and all pointer input is
 * ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zallevex.Common;
using Zallevex.Repository;

public class HeroInteract : MonoBehaviour
{
    [SerializeField]
    private HeroAsyncModel model;

    private int ScreenWidth;
    /// <summary>
    /// Non-null only while an attack clip is playing, which blocks a second attack until the first
    /// one finishes.
    /// </summary>
    private GameTimer attackTimer;
    private Vector3 previousTouchPosition = Vector3.zero;
    private float mPowerUpRotateSpeed = 360.0f;
    private bool mPowerUpRotation = false;
    private int heroid;

    private bool touchMoved;
    private bool pointerDown;

    private void Update()
    {
        if (!model.IsLoadedCorrectly())
        {
            return;
        }

        if (mPowerUpRotation)
        {
            model.Rotate(mPowerUpRotateSpeed*Time.deltaTime);
            return;
        }

        // Only the first touch is read, so mouse input alone never rotates the model.
        if (pointerDown)
        {
            Vector3 mousePos = Vector3.zero;
            
            if (Input.touchCount > 0)
            {
                var position = Input.GetTouch(0).position;
                mousePos = new Vector3(position.x, position.y, 0);
                // A zero previous position means the drag has just begun, so the first frame only
                // records where it started.
                if (previousTouchPosition == Vector3.zero)
                {
                    previousTouchPosition = mousePos;
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (Input.GetTouch(0).deltaPosition.magnitude>0.25f)
                    {
                        touchMoved = true;
                        float deltaX = previousTouchPosition.x - mousePos.x;
                        // A full screen width of drag is one full turn: dragging left 540 px on a
                        // 1080 px screen gives 360*540/1080 = 180 degrees.
                        float deltaDegreeX = 360 * deltaX / ScreenWidth;
                        model.Rotate(deltaDegreeX);
                        previousTouchPosition = mousePos;
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Stops any attack still playing for the previous hero, so its completion does not fire for
    /// the new id.
    /// </summary>
    public void Reset(int id)
    {
        ClearAttackTimer();
        heroid = id;
    }

    public void OnPointerDown(BaseEventData rawEventData)
    {
        Debug.Log("OnPointerDown screen width = "+Screen.width);
        if (mPowerUpRotation)
        {
            return;
        }
        ScreenWidth = Screen.width;
        pointerDown = true;
        previousTouchPosition = Vector3.zero;
        touchMoved = false;
    }

    public void OnPointerUp(BaseEventData rawEventData)
    {
        Debug.Log("OnPointerUp");
        if (mPowerUpRotation)
        {
            return;
        }
        pointerDown = false;
        // Without movement the release counts as a tap on the hero.
        if (!touchMoved)
        {
            Debug.Log("on avatar clicked");
            PlayAttack();    
        }
    }

    public void PlayAttack(System.Action callback = null)
    {
        if (attackTimer == null)
        {
            // A returned length of 0 starts no timer, so the callback is never called in that
            // case.
            long attackTime = model.PlayAttack(HeroRepo.GetHeroById(heroid).dexanim2);
            if (attackTime != 0)
            {
                attackTimer = GameInfo.gCombat.mTimers.SetTimer(attackTime, OnAttackCompleted, callback);
            }
        }
    }

    private void OnAttackCompleted(object arg)
    {
        var motion = HeroRepo.GetHeroById(heroid).dexanim1;
        // This is cleared before the callback runs so that the callback can start another attack.
        attackTimer = null;
        if (string.IsNullOrEmpty(motion))
        {
            model.PlayAnimation("standby");
        }
        else
        {
            model.PlayAnimation(motion);
        }
       
        var callback = arg as System.Action;
        if (callback != null)
        {
            callback();
        }
    }

    private void ClearAttackTimer()
    {
        if (attackTimer != null)
        {
            GameInfo.gCombat.mTimers.StopTimer(attackTimer);
            attackTimer = null;
        }
    }

    public void SetPowerUpRotation(float duration)
    {
        mPowerUpRotation = true;
        // The speed is set so the model makes one full turn over the duration; for example, 2
        // seconds gives 180 degrees per second.
        mPowerUpRotateSpeed = 360f / duration;
    }

    public void StopPowerUpRotation()
    {
        mPowerUpRotation = false;
    }
}
