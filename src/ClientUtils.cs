using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Zallevex.JsonContractor;

/// <summary>
/// Client helpers: server time and countdowns, icon and effect loading, layers and child
/// search, padded lists, random numbers, the reward popup and announcement parsing.
/// Timestamps are JavaScript ones: milliseconds since 1970-01-01 UTC.
/// </summary>
public static class ClientUtils
{
    // Reward item ids 3001-4000 stand for heroes: the hero id is the item id less 3000.
    const int HeroItemBase = 3000;
    const int HeroItemMax = 4000;

    #region Lists
    /// <summary>
    /// Pads the list with zeros up to index, then adds delta there.
    /// </summary>
    public static void AddToListAppendZero(List<int> list, int index, int delta)
    {
        while (list.Count <= index)
        {
            list.Add(0);
        }
        list[index] += delta;
    }

    /// <summary>
    /// Pads the list with zeros up to index, then sets value there.
    /// </summary>
    public static void UpdateListAppendZero(List<int> list, int index, int value)
    {
        while (list.Count <= index)
        {
            list.Add(0);
        }
        list[index] = value;
    }

    /// <summary>
    /// Puts the egg in the first empty slot, or at the end when none is empty.
    /// </summary>
    public static void UpdateListAppendZero(List<Egg> list, Egg egg)
    {
        int index = list.IndexOf(null);
        if (index >= 0)
        {
            list[index] = egg;
        }
        else
        {
            list.Add(egg);
        }
    }

    public static void Shuffle(List<int> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            int tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// Both bounds are included: RandomInt(0, 1) gives 0 or 1.
    /// </summary>
    public static int RandomInt(int min, int max)
    {
        return UnityEngine.Random.Range(min, max + 1);
    }
    #endregion

    #region Time
    static long NowMilliseconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static DateTime ConvertTimeJSToCSharp(long timestamp)
    {
        return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).LocalDateTime;
    }

    /// <summary>
    /// The server's local time; client and server keep the same clock.
    /// </summary>
    public static DateTime GetServerDT()
    {
        return DateTime.Now;
    }

    /// <summary>
    /// Milliseconds until the timestamp; zero once it has passed.
    /// </summary>
    public static long GetTimeLeft(long timestamp)
    {
        return Math.Max(0L, timestamp - NowMilliseconds());
    }

    /// <summary>
    /// Milliseconds since the timestamp.
    /// </summary>
    public static long GetTimePast(long timestamp)
    {
        return NowMilliseconds() - timestamp;
    }
    #endregion

    #region Text
    /// <summary>
    /// Replaces each "{key}" of the template with its value.
    /// </summary>
    public static string FormatString(string template, Dictionary<string, string> values)
    {
        foreach (KeyValuePair<string, string> pair in values)
        {
            template = template.Replace("{" + pair.Key + "}", pair.Value);
        }
        return template;
    }

    /// <summary>
    /// Reads "id|amount;id|amount"; an empty string gives an empty list.
    /// </summary>
    public static List<ItemIDAmount> GetItemIDAmountListFromFormatString(string s)
    {
        List<ItemIDAmount> list = new List<ItemIDAmount>();
        if (string.IsNullOrEmpty(s))
        {
            return list;
        }
        foreach (string entry in s.Split(';'))
        {
            string[] value = entry.Split('|');
            list.Add(new ItemIDAmount { id = int.Parse(value[0]), amount = int.Parse(value[1]) });
        }
        return list;
    }

    public static Announcement ParseAnnouncement(string text)
    {
        return JsonConvert.DeserializeObject<Announcement>(text);
    }

    /// <summary>
    /// The hero a reward item stands for, or 0 when it is no hero.
    /// </summary>
    public static int GetHeroIdByItemid(int itemid)
    {
        if (itemid > HeroItemBase && itemid <= HeroItemMax)
        {
            return itemid - HeroItemBase;
        }
        return 0;
    }
    #endregion

    #region Loading
    static Sprite LoadSprite(string path)
    {
        return MonoSingleton<AssetLoader>.Instance.Load<Sprite>(path);
    }

    public static Sprite LoadHeroIcon(int heroId)
    {
        return LoadSprite(string.Format("Textures_icons_hero/hero_{0:D4}", heroId));
    }

    public static Sprite LoadItemIcon(int itemId)
    {
        return LoadSprite(string.Format("Textures_icons_item/item_{0}", itemId));
    }

    public static Sprite LoadItemIcon(int itemId, string iconName)
    {
        return LoadSprite("Textures_icons_item/" + iconName);
    }

    public static Sprite LoadShopItemIcon(int itemId, int amount)
    {
        return LoadSprite(string.Format("Textures_icons_shop/shop_{0}_{1}", itemId, amount));
    }

    public static Sprite LoadFollowerIcon(int followerId)
    {
        return LoadSprite(string.Format("Textures_icons_follower/follower_{0}", followerId));
    }

    public static Sprite LoadFamilyIcon(string iconName)
    {
        return LoadSprite("Textures_icons_family/" + iconName);
    }

    public static Sprite LoadFamilyBossIcon(int bossId)
    {
        return LoadSprite(string.Format("Textures_icons_familyboss/boss_{0}", bossId));
    }

    public static Sprite LoadFamilyRankIcon(int rank)
    {
        return LoadSprite(string.Format("Textures_icons_rank/rank_{0}", rank));
    }

    public static Sprite LoadLeaderboardIcon(string iconName)
    {
        return LoadSprite("Textures_icons_leaderboard/" + iconName);
    }

    /// <summary>
    /// Returns the prefab itself; the caller instantiates it.
    /// </summary>
    public static GameObject LoadPCEffectPrefab(string name)
    {
        return MonoSingleton<AssetLoader>.Instance.Load<GameObject>("Effects_pc_prefabs/" + name + ".prefab");
    }

    /// <summary>
    /// Writes the picture as PNG under the data folder: in the album's folder when one is given,
    /// named by the time when no name is given.
    /// </summary>
    public static void SaveImage(Texture2D texture, string album, string fileName)
    {
        string folder = Path.Combine(Application.persistentDataPath, album);
        Directory.CreateDirectory(folder);
        if (string.IsNullOrEmpty(fileName))
        {
            fileName = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }
        File.WriteAllBytes(Path.Combine(folder, fileName + ".png"), texture.EncodeToPNG());
    }
    #endregion

    #region Objects
    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    /// <summary>
    /// Searches all descendants, nearest levels first.
    /// </summary>
    public static Transform FindDeepChild(Transform parent, string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(parent);
        while (queue.Count > 0)
        {
            Transform current = queue.Dequeue();
            Transform found = current.Find(name);
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in current)
            {
                queue.Enqueue(child);
            }
        }
        return null;
    }

    /// <summary>
    /// Shows the items in the reward dialog.
    /// </summary>
    public static void ShowReward(List<ItemInfo> items)
    {
        List<RewardItem> rewardItems = new List<RewardItem>();
        foreach (ItemInfo item in items)
        {
            rewardItems.Add(new RewardItem(item.id, item.amount));
        }
        UIManager.OpenDialog(WindowTypes.Dialog_Reward, (GameObject window) =>
        {
            window.GetComponent<UI_RewardDialog>().Init(rewardItems);
        });
    }
    #endregion
}
