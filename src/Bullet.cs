using UnityEngine;

/// <summary>
/// The thrown ball (or, in a world boss fight, the missile). It flies an arc to the target and
/// lands on it, or flies past it when the throw was off or the monster cannot be hit.
/// </summary>
public class Bullet : MonoBehaviour
{
    public const int MISSILE_ITEM_ID = 27;

    public int itemId;

    bool flying;
    bool hitFailed;
    bool willHit;
    Transform target;
    Vector3 from;
    Vector3 miss;
    float flightTime;
    float time;
    float arcHeight;

    public bool IsMissile()
    {
        return itemId == MISSILE_ITEM_ID;
    }

    public bool IsHitFailed()
    {
        return hitFailed;
    }

    public bool IsFlying()
    {
        return flying;
    }

    public void Load(int itemId, Transform launcher)
    {
        this.itemId = itemId;
        flying = false;
        hitFailed = false;
        transform.SetParent(launcher, false);
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(true);
    }

    public void Fly(Transform target, bool hit, float flightTime, float elevation)
    {
        this.target = target;
        willHit = hit;
        this.flightTime = Mathf.Max(flightTime, 0.1f);
        from = transform.position;
        // A miss passes two units to the side of the target.
        miss = target.position + transform.right * 2f;
        arcHeight = Vector3.Distance(from, target.position) * 0.5f * Mathf.Tan(elevation * Mathf.Deg2Rad);
        time = 0;
        flying = true;
        transform.SetParent(null, true);
    }

    void Update()
    {
        if (!flying)
            return;

        time += Time.deltaTime;
        float t = Mathf.Clamp01(time / flightTime);
        Vector3 to = willHit ? target.position : miss;
        transform.position = Vector3.Lerp(from, to, t) + Vector3.up * arcHeight * 4f * t * (1f - t);

        if (t < 1f)
            return;

        flying = false;
        gameObject.SetActive(false);

        // The monster cannot be hit while attacking: its collider is off then.
        GameObject monster = CatchCore.instance.monsterController.monster;
        if (willHit && monster != null && monster.GetComponent<MeshCollider>().enabled)
        {
            CatchCore.instance.OnBulletHit();
        }
        else
        {
            hitFailed = true;
            CatchCore.instance.OnBulletMissed();
        }
    }
}
