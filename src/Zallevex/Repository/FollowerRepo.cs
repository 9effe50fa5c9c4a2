/*
 * Builds static lookup tables for follower data from a GameDBRepo, keyed by ids taken from the
 * values rather than from the source dictionaries. Init clears every map before filling it, so
 * calling it again replaces the data instead of merging. The getters return null, 0 or an empty
 * list for unknown keys rather than throwing. The level helpers read the level-to-exp table, item
 * details are filtered against the items from GameRepo.ItemFactory, and side-effect strings are
 * parsed into type/value maps that SetSEText formats into UI text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obsanex.JsonContracts;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Common;

namespace Zallevex.Repository
{
  public static class FollowerRepo
  {
    public static Dictionary<int, FollowerJson> mFollowerMap = new Dictionary<int, FollowerJson>();
    public static Dictionary<int, FollowerSuitJson> mFollowerSuitMap = new Dictionary<int, FollowerSuitJson>();
    /// <summary>
    /// Maps followerid to a map of wardrobeindex to suit, so a follower's suits can be read per
    /// slot.
    /// </summary>
    public static Dictionary<int, Dictionary<int, FollowerSuitJson>> mSuitByFollower = new Dictionary<int, Dictionary<int, FollowerSuitJson>>();
    public static Dictionary<int, FollowerSideEffectJson> mFollowerSEMap = new Dictionary<int, FollowerSideEffectJson>();
    public static Dictionary<int, FollowerItemDetailJson> mFollowerItemDetailMap = new Dictionary<int, FollowerItemDetailJson>();
    public static Dictionary<int, FollowerBGLightJson> mFollowerBGLightMap = new Dictionary<int, FollowerBGLightJson>();
    /// <summary>
    /// Maps level to exp; GetMaxExp and GetLevelByExp read this table.
    /// </summary>
    public static Dictionary<int, int> mFollowerExpMap = new Dictionary<int, int>();

    public static void Init(GameDBRepo gameData)
    {
      mFollowerMap.Clear();
      mFollowerSuitMap.Clear();
      mSuitByFollower.Clear();
      mFollowerSEMap.Clear();
      mFollowerItemDetailMap.Clear();
      mFollowerBGLightMap.Clear();
      mFollowerExpMap.Clear();
      // When two entries share the same id field, the one enumerated last overwrites the earlier
      // one.
      foreach (var item in gameData.Follower)
        mFollowerMap[item.Value.followerid] = item.Value;
      foreach (var item in gameData.FollowerSuit)
      {
        mFollowerSuitMap[item.Value.suitid] = item.Value;
        // The inner map is created on the first suit seen for each follower.
        if (!mSuitByFollower.ContainsKey(item.Value.followerid))
          mSuitByFollower[item.Value.followerid] = new Dictionary<int, FollowerSuitJson>();
        mSuitByFollower[item.Value.followerid][item.Value.wardrobeindex] = item.Value;
      }
      foreach (var item in gameData.FollowerSideEffect)
        mFollowerSEMap[item.Value.typeid] = item.Value;
      foreach (var item in gameData.FollowerItemDetail)
        mFollowerItemDetailMap[item.Value.itemid] = item.Value;
      foreach (var item in gameData.FollowerBGLight)
        mFollowerBGLightMap[item.Value.itemid] = item.Value;
      foreach (var item in gameData.FollowerExp)
        mFollowerExpMap[item.Value.lv] = item.Value.exp;
    }

    public static FollowerJson GetFollowerById(int followerid)
    {
      if (mFollowerMap.ContainsKey(followerid))
        return mFollowerMap[followerid];
      return null;
    }

    public static FollowerSuitJson GetFollowerSuitById(int suitid)
    {
      if (mFollowerSuitMap.ContainsKey(suitid))
        return mFollowerSuitMap[suitid];
      return null;
    }

    public static FollowerSideEffectJson GetFollowerSEByType(int typeid)
    {
      if (mFollowerSEMap.ContainsKey(typeid))
        return mFollowerSEMap[typeid];
      return null;
    }

    public static FollowerSideEffectJson GetFollowerSEByName(string name)
    {
      // This scans the values linearly and returns the first match in enumeration order, or null
      // if nothing matches.
      return mFollowerSEMap.Values.Where(x => x.name == name).FirstOrDefault();
    }

    public static FollowerItemDetailJson GetFollowerItemDetail(int itemid)
    {
      if (mFollowerItemDetailMap.ContainsKey(itemid))
        return mFollowerItemDetailMap[itemid];
      return null;
    }

    public static FollowerBGLightJson GetFollowerBGLight(int itemid)
    {
      if (mFollowerBGLightMap.ContainsKey(itemid))
        return mFollowerBGLightMap[itemid];
      return null;
    }

    public static int GetExpByLv(int lv)
    {
      if (mFollowerExpMap.ContainsKey(lv))
        return mFollowerExpMap[lv];
      return 0;
    }

    public static int GetMaxExp()
    {
      // Count - 1 is used as the top key: with five entries keyed 0 to 4 this returns the exp for
      // key 4, and a missing key yields 0.
      int count = mFollowerExpMap.Count;
      return GetExpByLv(count - 1);
    }

    public static int GetLevelByExp(int exp)
    {
      // The result is one more than the highest key whose exp is positive and no greater than exp;
      // for example, with {1:0, 2:100, 3:250} and exp 120, key 2 qualifies and the result is 3,
      // while entries with exp 0 never count, so the minimum is 1.
      int level = 1;
      foreach (var item in mFollowerExpMap)
        if (item.Value > 0 && item.Value <= exp)
          if (item.Key >= level)
            level = item.Key + 1;
      return level;
    }

    public static List<FollowerSuitJson> GetSuitByFollower(int followerid)
    {
      if (mSuitByFollower.ContainsKey(followerid))
        return mSuitByFollower[followerid].Values.OrderBy(x => x.wardrobeindex).ToList();
      return new List<FollowerSuitJson>();
    }

    public static FollowerSuitJson GetSuitByFollowerAndWardrobeIndex(int followerid, int wardrobeindex)
    {
      if (mSuitByFollower.ContainsKey(followerid))
      {
        if (mSuitByFollower[followerid].ContainsKey(wardrobeindex))
          return mSuitByFollower[followerid][wardrobeindex];
      }
      return null;
    }

    public static List<FollowerItemDetailJson> GetItemDetailsByType(int followerid, ItemType itemtype)
    {
      List<FollowerItemDetailJson> lst = new List<FollowerItemDetailJson>();
      // commonfollower can use all items
      List<ItemJson> itemlst = GameRepo.ItemFactory.GetItemsByItemType(itemtype);
      if (itemlst != null)
      {
        for (int i = 0; i < itemlst.Count; i++)
        {
          FollowerItemDetailJson json = GetFollowerItemDetail(itemlst[i].itemid);
          if (json != null)
          {
            // Details with followerid zero or below are kept for any follower, and items with no
            // detail entry are dropped.
            if (json.followerid == followerid || json.followerid <= 0)
            {
              lst.Add(json);
            }
          }
        }
      }
      return lst;
    }

    public static Dictionary<int, float> ParseSideEffects(string sideeffects)
    {
      Dictionary<int, float> map = new Dictionary<int, float>();
      if (!string.IsNullOrEmpty(sideeffects))
      {
        // The expected format is typeid|value pairs separated by ';', so "3|12.5;7|200" gives
        // {3:12.5, 7:200}; segments without exactly one '|' are skipped, a repeated typeid keeps
        // the last value, and non-numeric parts make Parse throw.
        string[] ses = sideeffects.Split(';');
        for (int i = 0; i < ses.Length; i++)
        {
          string[] pair = ses[i].Split('|');
          if (pair.Length == 2)
          {
            int typeid = int.Parse(pair[0]);
            // InvariantCulture makes '.' the decimal separator regardless of the device locale.
            float value = float.Parse(pair[1], CultureInfo.InvariantCulture);
            map[typeid] = value;
          }
        }
      }
      return map;
    }

    public static void SetSEText(Text textComp, int seid, float value)
    {
      FollowerSideEffectJson se = FollowerRepo.GetFollowerSEByType(seid);
      switch (se.unit) {
      // Unit 2 divides by 100 and floors, so 1250 shows as 12; unit 3 floors, so 7.9 shows as 7;
      // any other unit uses the raw float formatted with the current culture.
      case 2:
        textComp.text = se.description.Replace("{value}", Mathf.FloorToInt(value / 100f).ToString());
        break;
      case 3:
        textComp.text = se.description.Replace("{value}", Mathf.FloorToInt(value).ToString());
        break;
      default:
        textComp.text = se.description.Replace("{value}", value.ToString());
        break;
    }
    }
  }
}
