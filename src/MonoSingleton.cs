using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T: MonoBehaviour {
	/// <summary>
	/// Static per closed type, so each T keeps its own instance.
	/// </summary>
	private static T _instance;

	public static T Instance {
		get {
			// Unity's null check also treats a destroyed instance as null, so a new one is looked
			// up.
			if (_instance == null) {
				var type = typeof(T);

				T[] objs = FindObjectsOfType<T>();
				if (objs.Length > 0) {
					// An instance found in the scene is not marked DontDestroyOnLoad; only a newly
					// created one is.
					_instance = objs[0];

					if (objs.Length > 1) {
						Debug.LogWarning("There is more than one instance of Singleton of type \"" + type + "\". Keeping the first. Destroying the others.");
						// Destroy duplicates.
						for (int i = 1; i < objs.Length; i++) {
							// Removes the whole GameObject of each extra, not just the component.
							DestroyImmediate(objs[i].gameObject);
						}
					}

					return _instance;
				}

				// If it is still null, create a new instance
				var go = new GameObject();
				go.name = type.ToString();
				Debug.LogWarning("Create Instance " + go.name);
				_instance = go.AddComponent<T>();

				DontDestroyOnLoad(go);
			}

			return _instance;
		}
	}

	protected MonoSingleton() {}

	/// <summary>
	/// Destroying the kept instance clears the reference, so the next access finds or creates a
	/// fresh one; a destroyed duplicate leaves it. Overrides must call this base method.
	/// </summary>
	protected virtual void OnDestroy() {
		if (_instance == this)
			_instance = null;
	}
}
