using UnityEngine;

/// <summary>
/// The hunter's launcher: holds the loaded bullet and fires it at the monster's aim point.
/// </summary>
public class Launcher : MonoBehaviour
{
    public float basePower = 10f;       // speed of the bullet, units per second
    public float elevation = 30f;       // arc height of the flight, in degrees
    public Bullet bullet;
    public float hitAccuracy = 0.5f;    // throws at least this accurate land on the target

    public void Load(int itemId)
    {
        bullet.Load(itemId, transform);
    }

    /// <summary>
    /// accuracy is how well the swipe aimed, 0 to 1.
    /// </summary>
    public void Shoot(Transform target, float accuracy)
    {
        float distance = Vector3.Distance(transform.position, target.position);
        bullet.Fly(target, accuracy >= hitAccuracy, distance / basePower, elevation);
    }
}
