/*
 * Plain serializable record pairing a target Transform with a distance and a scale.
 */
using UnityEngine;

[System.Serializable]
public class ShotTarget {
	public float distance;
	public Transform target;
	/// <summary>
	/// Defaults to 1 unless set otherwise.
	/// </summary>
	public float scale = 1;
}
