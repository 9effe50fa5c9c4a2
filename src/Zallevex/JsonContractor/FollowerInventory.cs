using System.Collections.Generic;
using Obsanex.JsonContracts;
using Zallevex.Common;
using Zallevex.Repository;

namespace Zallevex.JsonContractor
{
    /// <summary>
    /// The player's follower bag as the server sends it: followers by id, the shared wardrobe, the
    /// exp items and the follower shown in place of the avatar (replaceid, 0 for none).
    /// </summary>
    public class FollowerInventory
    {
        public Dictionary<int, FollowerInfo> followers;
        public FollowerShareWardrobeInfo wardrobe;
        public int expitem;
        public int replaceid;

        public FollowerInfo GetFollowerInfo(int followerid)
        {
            FollowerInfo info;
            return followers.TryGetValue(followerid, out info) ? info : null;
        }

        /// <summary>
        /// Null while the player shows the avatar.
        /// </summary>
        public FollowerInfo GetReplaceFollowerInfo()
        {
            return replaceid == 0 ? null : GetFollowerInfo(replaceid);
        }

        /// <summary>
        /// The follower shown in place of the avatar, else the lowest follower id.
        /// </summary>
        public FollowerInfo GetDefaultFollower()
        {
            FollowerInfo replace = GetReplaceFollowerInfo();
            if (replace != null)
            {
                return replace;
            }
            FollowerInfo first = null;
            foreach (var pair in followers)
            {
                if (first == null || pair.Key < first.id)
                {
                    first = pair.Value;
                }
            }
            return first;
        }

        /// <summary>
        /// Sum of one side effect over every follower, counted as the change-follower dialog counts
        /// it: the follower's own value grown per lvinterval levels, plus each collected suit's value.
        /// </summary>
        public float GetTotalSEByName(string sideEffectName)
        {
            FollowerSideEffectJson se = FollowerRepo.GetFollowerSEByName(sideEffectName);
            if (se == null)
            {
                return 0;
            }

            float total = 0;
            float value;
            foreach (var pair in followers)
            {
                var ses = FollowerRepo.ParseSideEffects(FollowerRepo.GetFollowerById(pair.Key).sideeffects);
                if (ses.TryGetValue(se.typeid, out value))
                {
                    total += value + pair.Value.lv / se.lvinterval * se.lvvalue;
                }
                foreach (FollowerSuitJson suit in pair.Value.GetCollectedSuits())
                {
                    if (FollowerRepo.ParseSideEffects(suit.sideeffects).TryGetValue(se.typeid, out value))
                    {
                        total += value;
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// add true adds the amount, false sets it, as PlayerInfo's item counts do. A wardrobe piece
        /// marks its wardrobe index owned (the follower's own for hair, face, body and back, or every
        /// follower's when the piece is common; the shared one for the rest); an item with no
        /// wardrobe detail is follower exp.
        /// </summary>
        public void AddItem(int itemId, int amount, bool add)
        {
            FollowerItemDetailJson detail = FollowerRepo.GetFollowerItemDetail(itemId);
            if (detail == null)
            {
                expitem = add ? expitem + amount : amount;
                return;
            }

            int owned = (add || amount > 0) ? 1 : 0;
            ItemType itemtype = GameRepo.ItemFactory.GetItemById(itemId).itemtype;
            switch (itemtype)
            {
                case ItemType.FollowerHair:
                case ItemType.FollowerFace:
                case ItemType.FollowerBody:
                case ItemType.FollowerBack:
                    foreach (var pair in followers)
                    {
                        if (detail.followerid <= 0 || detail.followerid == pair.Key)
                        {
                            SetOwned(FollowerWardrobe(pair.Value.wardrobe, itemtype), detail.wardrobeindex, owned);
                        }
                    }
                    break;
                case ItemType.FollowerEye:
                    SetOwned(wardrobe.eye ?? (wardrobe.eye = new List<int>()), detail.wardrobeindex, owned);
                    break;
                case ItemType.FollowerEyeColor:
                    SetOwned(wardrobe.eyecolor ?? (wardrobe.eyecolor = new List<int>()), detail.wardrobeindex, owned);
                    break;
                case ItemType.FollowerHairColor:
                    SetOwned(wardrobe.haircolor ?? (wardrobe.haircolor = new List<int>()), detail.wardrobeindex, owned);
                    break;
                case ItemType.FollowerBackground:
                    SetOwned(wardrobe.background ?? (wardrobe.background = new List<int>()), detail.wardrobeindex, owned);
                    break;
            }
        }

        private static List<int> FollowerWardrobe(FollowerWardrobeInfo followerWardrobe, ItemType itemtype)
        {
            switch (itemtype)
            {
                case ItemType.FollowerHair: return followerWardrobe.hair;
                case ItemType.FollowerFace: return followerWardrobe.face;
                case ItemType.FollowerBody: return followerWardrobe.body;
                default: return followerWardrobe.back;
            }
        }

        /// <summary>
        /// Pads the list with 0 up to the index; index -1 is always owned and is left alone.
        /// </summary>
        private static void SetOwned(List<int> list, int index, int owned)
        {
            if (index < 0)
            {
                return;
            }
            while (list.Count <= index)
            {
                list.Add(0);
            }
            list[index] = owned;
        }
    }
}
