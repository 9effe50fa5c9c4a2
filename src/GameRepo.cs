/*
 * Holds the shared item factory and uncommon repository, and loads game data by parsing one JSON
 * string into a GameDBRepo that is passed to each repository's Init in a fixed sequence.
 * SetItemFactory has to run before Init, because Init calls InitGameData on ItemFactory first.
 * IsLoaded reports whether the last Init got through every step, and ResetLoaded clears it. When
 * parsing fails, Parse checks the embedded schema hash to report a schema mismatch separately from
 * other errors.
 */
using UnityEngine;
using Zallevex.Repository;
using Obsanex.JsonContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zallevex.Common;
using System;

public static class GameRepo
{
  public static BaseItemFactory ItemFactory;
  public static IUnCommonRepo UnCommonRepo;
  private static bool _loaded;

  static GameRepo()
  {
  }

  public static bool IsLoaded { get { return _loaded; } }

  public static void ResetLoaded()
  {
    _loaded = false;
  }

  public static void Init(string strGameDB)
  {
    // Parse runs before any repository is touched, so if it throws, every repository keeps its
    // previous contents and _loaded is unchanged.
    GameDBRepo container = Parse(strGameDB);
    // ItemFactory is still null at this point unless SetItemFactory was called, in which case this
    // line throws.
    ItemFactory.InitGameData(container);
    GUILocalizationRepo.Init(container);
    HeroRepo.Init(container);
    PlayerLevelRepo.Init(container);
    AvatarRepo.Init(container);
    AchievementRepo.Init(container);
    CollectionRepo.Init(container);
    VulgaritiesRepo.Init(container);
    QuestRepo.Init(container);
    TutorialRepo.Init(container);
    TutorialController.Init();
    FBShareRepo.Init(container);
    FamilyRepo.Init(container);
    LuckypickRepo.Init(container);
    ShopRewardRepo.Init(container);
    WorldBossRepo.Init(container);
    LeaderboardRepo.Init(container);
    CommonRepo.Init(container);
    MasterGymRepo.Init(container);
    FollowerRepo.Init(container);

    // This is set only after every Init above returns, so an exception partway through leaves
    // IsLoaded false.
    _loaded = true;
  }

  /// <summary>
  /// Register concrete instance of IUnCommonRepo to prevent referencing client from common
  /// </summary>
  public static void SetUnCommonRepo(IUnCommonRepo repo)
  {
    UnCommonRepo = repo;
  }

  public static void SetItemFactory(BaseItemFactory itemfactory)
  {
    ItemFactory = itemfactory;
  }

  private static GameDBRepo Parse(string strGameDB)
  {
    try
    {
      return JsonConvert.DeserializeObject<GameDBRepo>(strGameDB);
    }
    catch (System.Exception ex)
    {
      // This is reached only when typed deserialization fails; the string is parsed loosely to
      // read the hash alone, and invalid JSON throws from here instead.
      JObject gameDBObject = JObject.Parse(strGameDB);
      // deserialize GameDBHash
      uint gameDBHash = (uint)gameDBObject["GameDBHash"];
      // trash the gamedata if hash cant match
      if (gameDBHash != GameDBRepo.GetSchemaHash())
      {
        // A hash that differs from the compiled schema hash means the data does not match the
        // contract types, and the original exception is kept as the inner exception.
        throw new System.Exception("!!! Mismatched GameDB Hash. Update jsoncontracts and gamedata again.", ex);
      }
      else
      {
        throw ex;
      }
    }
  }
}
