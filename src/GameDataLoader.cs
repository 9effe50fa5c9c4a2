/*
 * Loads the game data JSON through the asset loader and, if its text is non-empty, sets the item
 * factory before initializing GameRepo.
 */
using System.Collections;
using UnityEngine;
using Zallevex.Common;

public class GameDataLoader {
	public IEnumerator LoadGameData() {
		yield return MonoSingleton<AssetLoader>.Instance.LoadAsyncCoroutine<TextAsset>("GameData_GameRepo/gamedata.json", delegate(TextAsset data)
		{
			if (!string.IsNullOrEmpty(data.text)) {
				GameRepo.SetItemFactory(new ClientItemFactory());
				GameRepo.Init(data.text);
			}
		});
	}
}
