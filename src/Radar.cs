/*
 * Each physics step, projects the tracked monster through the AR camera to decide whether it is on
 * screen; if it is not and AR is on, it lights the left or right hero arrow for the side the
 * monster lies on. findmonster exposes the last on-screen result.
 */
using UnityEngine;

public class Radar : MonoBehaviour
{
    /// <summary>
    /// 地圖座標
    /// </summary>
    public Transform monster;
    GameObject leftArrow;
    GameObject rightArrow;
    bool findMonster;

    // Use this for initialization
    void Start()
    {
        // The arrows come from CatchCore, so Start needs its instance to exist.
        leftArrow = CatchCore.instance.HeroPoint_L;
        rightArrow = CatchCore.instance.HeroPoint_R;

        leftArrow.SetActive(false);
        rightArrow.SetActive(false);
    }

    void FixedUpdate()
    {
        if (monster == null)
            return;

        //World turn ScreenPoint
        Vector3 screenPoint = CatchCore.instance.webCamera.WorldToScreenPoint(monster.position);

        // On-screen means x and y between 0 and the screen size; a negative z means the point is
        // behind the camera.
        if (screenPoint.x >= 0 && screenPoint.y >= 0 && screenPoint.x <= Screen.width && screenPoint.y <= Screen.height && screenPoint.z >= 0)
        {
            //看到gameobject
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
            findMonster = true;
        }
        else
        {
            findMonster = false;

            // Without AR the arrows stay hidden even though the monster is off screen.
            if (!CatchCore.instance.ar_enabled)
            {
                leftArrow.SetActive(false);
                rightArrow.SetActive(false);
                return;
            }

            //沒看到gameobject
            if (screenPoint.x < 0)//物體在螢幕左側
            {
                // A point behind the camera projects mirrored, so the side is swapped: left of the
                // screen and behind lights the right arrow.
                if (screenPoint.z >= 0)//物體在前面
                {
                    leftArrow.SetActive(true);
                    rightArrow.SetActive(false);
                }
                else//物體在後面
                {
                    leftArrow.SetActive(false);
                    rightArrow.SetActive(true);
                }
            }
            else if (screenPoint.z >= 0)//物體在前面
            {
                // Reached for points right of, above or below the screen, with the same
                // front/behind swap.
                leftArrow.SetActive(false);
                rightArrow.SetActive(true);
            }
            else//物體在後面
            {
                leftArrow.SetActive(true);
                rightArrow.SetActive(false);
            }
        }
    }

    public bool findmonster { get { return findMonster; } }
}
