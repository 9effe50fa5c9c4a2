/*
 * Plays a hero's evolution. Init starts loading the current and the evolved hero prefabs side by
 * side, and records the evolution for achievements and the hero dex. Each load callback calls
 * CheckLoadCompleted, which acts only once both instances exist: it hides the main screen and
 * plays one of two cutscenes with both models. OnCutsceneFinished destroys the models, restores
 * the screen and tells the hero detail view the cutscene is done.
 */
using UnityEngine;
using Zallevex.Repository;
using Zallevex.Common;

public class UI_Hero_Evolve : MonoBehaviour {

	public UI_Hero_Detail HeroDetail;
	public CutsceneController Cutscene1To2;
	public CutsceneController Cutscene2To3;

	public GameObject outsideViewport;
	public GameObject RootMain;
	public GameObject BottomButtons;

	GameObject m1Instance;
	GameObject m2Instance;
	int mEvolveheroid;

	public void Init(int heroid, int evolveheroid)
	{
        mEvolveheroid = evolveheroid;

		string address1 = string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", heroid.ToString("0000"));
		MonoSingleton<AssetLoader>.Instance.LoadAsync<GameObject>(address1, (prefab) =>
		{
			m1Instance = Instantiate(prefab, new Vector3(100f, 0f, 100f), Quaternion.identity);
			m1Instance.SetLayerRecursively(LayerMask.NameToLayer("UI_Viewport"));
			CheckLoadCompleted();
		});

		string address2 = string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", evolveheroid.ToString("0000"));
		MonoSingleton<AssetLoader>.Instance.LoadAsync<GameObject>(address2, (prefab) =>
		{
			m2Instance = Instantiate(prefab, new Vector3(100f, 0f, 100f), Quaternion.identity);
			m2Instance.SetLayerRecursively(LayerMask.NameToLayer("UI_Viewport"));
			CheckLoadCompleted();
		});

		// Progress and dex entries are recorded when loading starts, not when the cutscene ends.
		AchievementController.AddProgress(AchievementType.Evolve, 1);
        //hero dex			
        bool sight = GameInfo.gHeroDex.AddSeen(evolveheroid);
        bool caught = GameInfo.gHeroDex.AddCaught(evolveheroid);
        // The refresh runs only when either dex call returns true.
        if (sight || caught)
            GameInfo.RefreshSightness();
    }

    void CheckLoadCompleted()
	{
		if (m1Instance != null && m2Instance != null)
		{
            outsideViewport.SetActive(false);
            gameObject.SetActive(true);
			RootMain.SetActive(false);
			BottomButtons.SetActive(false);

            var cur_hero_ref = HeroRepo.GetHeroById(mEvolveheroid);
            // The choice depends on the evolved hero's own evolvedheroid: empty picks
            // Cutscene2To3, otherwise Cutscene1To2 plays.
            if (string.IsNullOrEmpty(cur_hero_ref.evolvedheroid))
            {
                Cutscene1To2.gameObject.SetActive(false);
                Cutscene2To3.gameObject.SetActive(true);
                Cutscene2To3.PlayEvolutionCutscene(m1Instance, m2Instance, OnCutsceneFinished);
            }
            else
            {
                Cutscene1To2.gameObject.SetActive(true);
                Cutscene2To3.gameObject.SetActive(false);
                Cutscene1To2.PlayEvolutionCutscene(m1Instance, m2Instance, OnCutsceneFinished);
            }
		}
	}

	void OnCutsceneFinished()
	{
		Destroy(m1Instance);
		// Nulling the fields matters because CheckLoadCompleted tests them for null, so a later
		// Init waits for its own loads.
		m1Instance = null;
		Destroy(m2Instance);
		m2Instance = null;

        outsideViewport.SetActive(true);
        gameObject.SetActive(false);
        RootMain.SetActive(true);
		BottomButtons.SetActive(true);
        Cutscene1To2.gameObject.SetActive(false);
        Cutscene2To3.gameObject.SetActive(false);
        HeroDetail.OnCutSenceCompleted();
	}
}
