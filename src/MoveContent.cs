/*
 * Slides a UI object sideways by its own rect width over timeMove seconds in a coroutine, then
 * calls an optional callback. Starting a new move while one is running snaps the object to the
 * previous destination and stops that move, so its callback is never called.
 */
using UnityEngine;
using System.Collections;
using System;

public class MoveContent : MonoBehaviour
{
	[SerializeField]
	private float timeMove = 2;

	float currTime;
	Vector3 dest;

	Coroutine coro;

	IEnumerator _Move(GameObject obj, bool isLeft, Action callback = null)
	{
		currTime = 0;
		var oldPos = obj.transform.localPosition;
		dest = obj.transform.localPosition + (isLeft ? Vector3.left : Vector3.right) * obj.GetComponent<RectTransform>().rect.width;

		while (currTime < timeMove)
		{
			yield return null;

			currTime += Time.deltaTime;
			obj.transform.localPosition = Vector3.Lerp(oldPos, dest, currTime / timeMove);
		}

		obj.transform.localPosition = dest;

		if (callback != null)
		{
			callback();
		}

		coro = null;
	}

	public void Move(GameObject obj, bool isLeft, Action callback = null)
	{
		if (coro != null)
		{
			obj.transform.localPosition = dest;
			// need to stop all, since Lerp not finish
			StopAllCoroutines();
		}

		coro = StartCoroutine(_Move(obj, isLeft, callback));
	}

}
