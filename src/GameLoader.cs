/*
 * Drives the game's start-up loading sequence as a coroutine and reports its percentage to the
 * loading scene. A caller passes a list of phases to LoadAssets, which stops any earlier run and
 * starts StartLoading. That routine switches to the loading scene, waits until LoadingScene is
 * assigned, sorts the phases into enum order and runs each in turn. The patch phase sets the asset
 * bundle cache size, fetches the manifest through InitializeManifest and runs PatchManager. The
 * other phases load game data, preload assets, fetch player data from server endpoints whose
 * handlers fill GameInfo, load the game scene and finish start-up, each advancing progress. The
 * optional callback runs once every phase has ended.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using Newtonsoft.Json.Linq;

using Zallevex.JsonContractor;

public class GameLoader : MonoSingleton<GameLoader>
{
    const string streamingAssetsBundlePath = "/AssetBundles/";

    /// <summary>
    /// Declared in run order: StartLoading sorts the requested list by these values, so Patch runs
    /// before every other phase and SceneInit after every other phase, whatever order the caller
    /// gives.
    /// </summary>
    public enum TypeOfLoading
    {
        Patch,
        GameDB,
        Asset,
        RetrieveDataFromServer,
        Scene,
        SceneInit,
        Num
    }

    float _progress;
    public float progress
    {
        get
        {
            return _progress;
        }
        // Setting progress also pushes the value to the loading scene when one is registered. The
        // bar gets the float, and the status text gets the whole-number part after the loading
        // text, so 66.67 shows as 66 %. Without a scene only the stored value changes.
        private set
        {
            if (LoadingScene != null)
            {
                LoadingScene.SetBar(value);
                LoadingScene.SetProgressStatusText(string.Format("{0} {1} %", LoadingScene.loadingText, (int)value));
            }
            _progress = value;
        }
    }

    public System.Action<float> onProgressChanged;

    GameDataLoader GameDataLoader;
    PatchManager PatchManager;

    public LoadingScene LoadingScene;

    /// <summary>
    /// Creates the data loader and patch manager only if they are missing, then initialises the
    /// asset bundle manager. These must exist before StartLoading reaches its Patch or GameDB
    /// phase.
    /// </summary>
    private void Awake()
    {
        if (GameDataLoader == null)
        {
            GameDataLoader = new GameDataLoader();
        }

        if (PatchManager == null)
        {
            PatchManager = new PatchManager();
        }
        AssetBundles.AssetBundleManager.Initialize();
    }

    /// <summary>
    /// Points the asset bundle manager at the patch server folder chosen by usingVersion, then
    /// keeps requesting the manifest until one downloads without error. Version 0 uses the server's
    /// bundle version and 1 and 2 use fixed test folders. Any other value leaves the source URL as
    /// it was.
    /// </summary>
    protected IEnumerator InitializeManifest()
    {
        string serverBundleVersion = GameInfo.GameVersion.ServerAssetbundleVersion;
        var usingVersion = GameInfo.GameVersion.usingVersion;
        if (usingVersion == 0)
        {
            AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(NetworkHandler.PatchServerIp, serverBundleVersion);
        }

        if (usingVersion == 1)
        {
            AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(NetworkHandler.PatchServerIp, "Test1");
        }

        if (usingVersion == 2)
        {
            AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(NetworkHandler.PatchServerIp, "Test2");
        }

        bool downloadedManifest = false;
        while (!downloadedManifest)
        {
            var request = AssetBundles.AssetBundleManager.LoadManifest();
            if (request != null)
            {
                yield return StartCoroutine(request);

                // On a download error the resume dialog is shown with the error code PatchManager
                // maps from the error text. It is shown again each frame until its callback clears
                // the flag, and then the outer loop asks for the manifest again.
                if (request.HasDownloadError())
                {
                    //show retry
                    bool waitForResume = true;
                    while (waitForResume)
                    {
                        var patchError = request.GetError();
                        var errorCode = PatchManager.GetErrorCode(patchError);
                        LoadingScene.ShowResumePatchDialog(true, (int)errorCode, () =>
                        {
                            waitForResume = false;
                        });
                        yield return null;
                    }
                }
                else
                {
                    downloadedManifest = true;
                }
            }
        }
    }

    public Coroutine loadingCoroutine
    {
        get; private set;
    }

    //List of all loading process
    public void LoadAssets(List<TypeOfLoading> listOfLoading, System.Action callbackAfterLoading = null)
    {
        if(loadingCoroutine != null)
            StopCoroutine(loadingCoroutine);
        loadingCoroutine = StartCoroutine(StartLoading(listOfLoading, callbackAfterLoading));
    }

    /// <summary>
    /// Each phase that counts (all but Patch) adds 100 / totalPhases percent. For example, with
    /// Patch, GameDB, Asset and RetrieveDataFromServer, totalPhases is 3 and each phase adds about
    /// 33.3 %.
    /// </summary>
    IEnumerator StartLoading(List<TypeOfLoading> list_typeofLoading, System.Action callbackAfterLoading)
    {
        //Reset most progress value of the game loading bar start from 0 to 100
        progress = 0;
        //Add phase counter


        int currPhase = 0;
        //Go to Loading Scence First
        MonoSingleton<SceneLoader>.Instance.GoToSceneType(SceneLoader.SceneType.Loading);

        //Total Phases
        int totalPhases = list_typeofLoading.Count(type => type != TypeOfLoading.Patch);

        //Sort by enum order
        list_typeofLoading.Sort();

        //Wait until Loading Scene get initialized
        while (LoadingScene == null)
        {
            // Every phase uses LoadingScene directly, so this polls once per frame until it is
            // assigned; there is no timeout.
            yield return null;
        }

        // Duplicate entries survive the sort and run their phase again, each adding another share
        // to progress.
        foreach (var type in list_typeofLoading)
        {
            switch (type)
            {
                // Patch adds no share to progress, which is why totalPhases leaves it out; the bar
                // stays at its reset value of 0 while patching.
                case TypeOfLoading.Patch:
                    LoadingScene.SetProgressStatusText(LoadingScene.downloadText);
                    //Wait until the the cache system is ready.
                    while (!Caching.ready)
                    {
                        yield return null;
                    }

                    //Set cache size of asset bundle from server
                    GameVersion gVersion = Resources.Load<GameVersion>("GameVersion");
                    if (gVersion == null)
                    {
                        Debug.LogError("gVersion is null in gameloader");
                    } else {
                        // GameVersion gives the size in megabytes; for example, 200 becomes
                        // 209,715,200 bytes. If the asset is missing, the error is logged and
                        // Unity's current limit stays.
                        Caching.maximumAvailableDiskSpace = ConvertMegabytesToBytes(gVersion.GetAssetCachingSize());
                    }

                    //Reset asset bundle manifest
                    AssetBundles.AssetBundleManager.AssetBundleManifestObject = null;
                    // The manifest must be in place before PatchManager.StartPatch runs, and it is
                    // unloaded once patching ends.
                    yield return StartCoroutine(InitializeManifest());

                    //Check patch files
                    yield return PatchManager.StartPatch();

                    AssetBundles.AssetBundleManager.UnloadAssetBundleManifest();
                    yield return null;
                    break;

                case TypeOfLoading.GameDB:
                    LoadingScene.SetProgressStatusText(LoadingScene.loadingText);
                    yield return StartCoroutine(GameDataLoader.LoadGameData());
                    // After game data finishes, the phase's full share is added; with three
                    // counting phases, progress moves to about 33.3.
                    currPhase += 1;
                    progress = (currPhase * 100f / totalPhases);
                    break;

                case TypeOfLoading.Asset:
                    // The preload callback maps the loader's value onto this phase's slice. With
                    // totalPhases 3 and currPhase 1, a value of 0.5 gives (0.5 + 1) * 100 / 3 =
                    // 50. The lambda reads currPhase when it runs, so currPhase is increased only
                    // after the preload ends.
                    yield return StartCoroutine(MonoSingleton<AssetLoader>.Instance.Preload((float progressValue) =>
                    {
                        progress = (progressValue + currPhase) * 100f / totalPhases;
                    }));
                    currPhase += 1;
                    progress = (currPhase * 100f / totalPhases);
                    break;

                case TypeOfLoading.RetrieveDataFromServer:
                    // Each of the eight requests moves the bar on by an eighth of the phase.
                    int total = 8;
                    // The eight requests run one after another in this order, and each waits for
                    // the previous one to finish. With currPhase 2 and totalPhases 3, the first
                    // step sets (2 + 0.125) * 100 / 3 ≈ 70.8.
                    yield return StartCoroutine(NetworkHandler.SendWebRequest("users/collect", OnGetHeroDexCB));
                    progress = (currPhase + (1/(float)total)) * 100 / totalPhases;
                    yield return StartCoroutine(NetworkHandler.SendWebRequest("users/getinvokeinfo", OnGetInvokeHeroesCB));
                    progress = (currPhase + (2/(float)total)) * 100 / totalPhases;
                    yield return StartCoroutine(NetworkHandler.SendWebRequest("users/userhero", OnGetHeroesCB));
                    progress = (currPhase + (3/(float)total)) * 100 / totalPhases;
                    yield return StartCoroutine(NetworkHandler.SendWebRequest("users/getachievement", OnGetAchievementCB));
                    progress = (currPhase + (4/(float)total)) * 100 / totalPhases;
                    yield return StartCoroutine(NetworkHandler.SendWebRequest("users/getcollection", OnGetCollectionCB));
                    progress = (currPhase + (5/(float)total)) * 100 / totalPhases;
                    yield return StartCoroutine(NetworkHandler.SendWebRequest("users/ahgetmysela", OnGetMyTradingCB));
                    progress = (currPhase + (6/(float)total)) * 100 / totalPhases;
                    yield return StartCoroutine(NetworkHandler.SendWebRequest("users/getluckypicks", OnGetLuckyPicksCB));
                    progress = (currPhase + (7/(float)total)) * 100 / totalPhases;
                    yield return StartCoroutine(NetworkHandler.SendWebRequest("follower/getbg", OnGetFollowerBagCB));
                    progress = (currPhase + (8/(float)total)) * 100 / totalPhases;

                    // The eighth step already reached the end of the phase's slice, so this only
                    // counts the phase and sets the same value again.
                    currPhase += 1;
                    progress = (currPhase * 100f / totalPhases);
                    break;

                case TypeOfLoading.Scene:
                    // Scene loading maps its reported value onto this phase's slice in the same
                    // way as the asset preload.
                    yield return StartCoroutine(MonoSingleton<SceneLoader>.Instance.StartLoadingGame((float progressValue) =>
                    {
                        progress = (progressValue + currPhase) * 100f / totalPhases;
                    }));
                    currPhase += 1;
                    progress = (currPhase * 100f / totalPhases);
                    break;

                case TypeOfLoading.SceneInit:
                    // SceneInit counts its share before doing its work. It then hands the player's
                    // nickname to the purchase code, setting the receipt owner before receipts are
                    // verified for that same name.
                    currPhase += 1;
                    progress = (currPhase * 100f / totalPhases);

                    string nickname = GameInfo.gPlayerInfo.nickname;
                    SIS.DBManager.mReceiptOwner = nickname;
                    SIS.IAPManager.GetInstance().VerifyReceiptsOnEnterGame(nickname);
                    break;

                    
            }
        }

        // Forces 100 whatever the shares added up to, including a list with only Patch, and holds
        // the bar for half a second before the callback runs.
        progress = 100;
        yield return new WaitForSeconds(0.5f);

        if (callbackAfterLoading != null)
            callbackAfterLoading();
    }

    /// <summary>
    /// Every server handler casts res to JObject, so the cast throws for any other type; this one
    /// replaces GameInfo's trading data with a new object built from the whole response.
    /// </summary>
    void OnGetMyTradingCB(object res)
    {
        GameInfo.gTradingHeroInfo = ((JObject)res).ToObject<TradingInfo_MyHero>();
    }

    void OnGetAchievementCB(object res)
    {
        var response = ((JObject)res).ToObject<AchievementList>();
        AchievementController.InitInventory(response.list);
    }

    void OnGetCollectionCB(object res)
    {
        CollectionInfo response = ((JObject)res).ToObject<CollectionInfo>();
        if (response.collection != null)
            CollectionController.InitInventory(response.collection);
    }

    void OnGetHeroDexCB(object res)
    {
        JObject jobj = (JObject)res;
        GameInfo.gHeroDex = HeroDex.Deserialize(jobj);
    }

    void OnGetInvokeHeroesCB(object res)
    {
        var response = ((JObject)res).ToObject<GetInvokeInfo>();
        // Only a result of 1 updates the invoke list; any other value leaves the previous list in
        // place.
        if (response.result == 1)
        {
            GameInfo.gPlayerInfo.invokeheros = response.heros;
        }
    }

    /// <summary>
    /// Expects both the heroes and invokecount keys. Their values are written into the shared
    /// PlayerInfo, and then CorrectParse runs before UpdateHero on the filled data.
    /// </summary>
    void OnGetHeroesCB(object res)
    {
		JObject jobj = (JObject)res;

        PlayerInfo info = GameInfo.gPlayerInfo;
        info.heros = jobj["heroes"].ToObject<List<HeroStats>>();
        info.invokecount = (int)jobj["invokecount"];
        info.CorrectParse();
        info.UpdateHero();
    }

    void OnGetLuckyPicksCB(object res)
    {
        JObject jobj = (JObject)res;

        PlayerInfo info = GameInfo.gPlayerInfo;
        info.luckypicks = jobj["luckypicks"].ToObject<List<int>>();
    }

    void OnGetFollowerBagCB(object res)
    {
        var response = ((JObject)res).ToObject<FollowerGetBagResult>();
        // Only a result of 1 copies the bag and search values into PlayerInfo; any other value
        // leaves all four unchanged.
        if (response.result == 1)
        {
            PlayerInfo info = GameInfo.gPlayerInfo;
            info.followerInventory = response.followerbg;
            info.searchinterval = response.searchinterval;
            info.searchmax = response.searchmax;
            info.searchcostbase = response.searchcostbase;
        }
    }


    /// <summary>
    /// Stops the current sequence wherever it is. Phases already finished keep their effects, and
    /// the callback passed to LoadAssets does not run.
    /// </summary>
    public void StopLoading()
    {
        if (loadingCoroutine != null)
        {
            StopCoroutine(loadingCoroutine);
        }
        loadingCoroutine = null;
    }

    /// <summary>
    /// Works in long, so multiplying by 1,048,576 does not overflow int for sizes of 2048 MB and
    /// above.
    /// </summary>
    long ConvertMegabytesToBytes(long megabytes)
    {
        return (megabytes * 1024 * 1024);
    }

}
