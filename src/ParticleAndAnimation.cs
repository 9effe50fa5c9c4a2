/*
 * ParticleAndAnimation has no members; AnimationEfxLink is a serializable pair linking an
 * animation name to an effect prefab.
 */
using System;
using UnityEngine;


public class ParticleAndAnimation : MonoBehaviour
{
	#region Public Member Variables

	#endregion

	#region Properties
	#endregion

	#region Private Member Variables
	#endregion

	#region Framework
	#endregion

	#region Public Methods
	#endregion

	#region Private Methods
	#endregion
}

[Serializable]
public class AnimationEfxLink
{
	public string Animation;
	public GameObject EfxPrefab;
}
