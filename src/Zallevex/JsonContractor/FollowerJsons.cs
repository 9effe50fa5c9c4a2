/*
 * Holds plain field containers for follower data and for the result records of follower requests
 * such as bag, avatar change, exp items, search, incubation and gacha. FollowerInfo holds the main
 * logic. Its four wardrobe lists mark a collected piece with 1 at that piece's index.
 * GetCollectedSuits and IsCollected read those marks and resolve suits, item types and wardrobe
 * indexes through FollowerRepo and GameRepo.ItemFactory. FollowerShareWardrobeInfo applies the
 * same index test to its eye, eye color, hair color and background lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Obsanex.JsonContracts;
using Zallevex.Repository;
using Zallevex.Common;
namespace Zallevex.JsonContractor
{
    public class FollowerInfo
    {
        public int id = 1;
        public int lv = 1;
        public int exp;
        public FollowerActionInfo action;
        public FollowerAvatarInfo avatar;
        public FollowerWardrobeInfo wardrobe;

        /// <summary>
        /// Every nested object is created here, so action, avatar and wardrobe are not null after
        /// this constructor. The field initializers for id and lv are overwritten, with lv set to 1
        /// and exp to 0.
        /// </summary>
        public FollowerInfo(int id)
        {
            this.id = id;
            this.lv = 1;
            this.exp = 0;
            this.action = new FollowerActionInfo();
            this.avatar = new FollowerAvatarInfo();
            this.wardrobe = new FollowerWardrobeInfo();
        }

        public List<FollowerSuitJson> GetCollectedSuits()
        {
            List<FollowerSuitJson> suits = new List<FollowerSuitJson>();
            // Only indexes present in all four slot lists are checked: with counts 5, 3, 4 and 3,
            // indexes 0 to 2 are examined and the rest are ignored.
            int length = Mathf.Min(wardrobe.hair.Count, wardrobe.face.Count, wardrobe.body.Count, wardrobe.back.Count);
            for (int i = 0; i < length; i++)
            {
                // An index counts as a suit only when all four slot lists hold 1 there. With hair
                // [1,1], face [1,0], body [1,1] and back [1,1], index 0 qualifies and index 1 is
                // skipped because face[1] is 0.
                if (wardrobe.hair[i] == 1 && wardrobe.face[i] == 1 && wardrobe.body[i] == 1 && wardrobe.back[i] == 1)
                {
                    FollowerSuitJson suit = FollowerRepo.GetSuitByFollowerAndWardrobeIndex(this.id, i);
                    // Qualifying indexes with no suit in FollowerRepo are dropped, so the result
                    // can be shorter than the number of fully collected indexes, and it is empty
                    // when no index qualifies.
                    if (suit != null)
                    {
                        suits.Add(suit);
                    }
                }
            }

            return suits;
        }

        public bool IsCollected(ItemType itemtype, int wardrobeindex)
        {
            // A wardrobe index of -1 counts as collected without reading any list.
            if (wardrobeindex == -1)
            {
                return true;
            }

            List<int> wardrobe = GetWardrobe(itemtype);
            // Indexes past the end of the list read as not collected, and so do item types that
            // GetWardrobe maps to an empty list.
            return (wardrobeindex < wardrobe.Count) && (wardrobe[wardrobeindex] == 1);
        }

        public bool IsCollected(int itemid)
        {
            // Takes the item type from the item factory and the wardrobe index from the follower
            // item details, then defers to the typed overload, so a detail index of -1 also counts
            // as collected here.
            ItemJson itemdata = GameRepo.ItemFactory.GetItemById(itemid);
            FollowerItemDetailJson details = FollowerRepo.GetFollowerItemDetail(itemid);
            return IsCollected(itemdata.itemtype, details.wardrobeindex);
        }

        private List<int> GetWardrobe(ItemType itemtype)
        {
            switch (itemtype)
            {
                case ItemType.FollowerHair: return wardrobe.hair;
                case ItemType.FollowerFace: return wardrobe.face;
                case ItemType.FollowerBody: return wardrobe.body;
                case ItemType.FollowerBack: return wardrobe.back;
                // Types outside the four follower slots get a fresh empty list, so any
                // non-negative index fails the range check in IsCollected.
                default: return new List<int>();
            }
        }
    }

    public class FollowerActionInfo
    {
        public int type;
        public long time;
        public int data;

        public FollowerActionInfo() {}

        public void SetIdle()
        {
            // Only type and time change; data keeps its previous value.
            this.type = (int) ActionType.idle;
            this.time = 0;
        }
    }

    public class FollowerAvatarInfo
    {
        public int hair;
        public int face;
        public int body;
        public int back;
        public int eye;
        public int haircolor;
        public int eyecolor;
        public int bodycolor;
        public int background;

        public FollowerAvatarInfo() {}
    }

    public class FollowerWardrobeInfo
    {
        public List<int> hair;
        public List<int> face;
        public List<int> body;
        public List<int> back;

        /// <summary>
        /// Starting with empty lists lets the Count reads in GetCollectedSuits and IsCollected work
        /// on a new follower that has collected nothing.
        /// </summary>
        public FollowerWardrobeInfo()
        {
            hair = new List<int>();
            face = new List<int>();
            body = new List<int>();
            back = new List<int>();
        }
    }

    public class FollowerShareWardrobeInfo
    {
        public List<int> eye;
        public List<int> eyecolor;
        public List<int> haircolor;
        public List<int> background;

        /// <summary>
        /// Unlike FollowerWardrobeInfo, this constructor leaves all four lists null, so they must
        /// be filled, for example by deserialization, before IsCollected is asked about a matching
        /// type.
        /// </summary>
        public FollowerShareWardrobeInfo() {}

        /// <summary>
        /// Same rule as FollowerInfo.IsCollected: -1 is always collected; otherwise the slot list
        /// must reach the index and hold 1 there.
        /// </summary>
        public bool IsCollected(ItemType itemtype, int wardrobeindex)
        {
            if (wardrobeindex == -1)
            {
                return true;
            }

            List<int> wardrobe = GetWardrobe(itemtype);
            return (wardrobeindex < wardrobe.Count) && (wardrobe[wardrobeindex] == 1);
        }

        private List<int> GetWardrobe(ItemType itemtype)
        {
            switch (itemtype)
            {
                case ItemType.FollowerEye: return eye;
                case ItemType.FollowerEyeColor: return eyecolor;
                case ItemType.FollowerHairColor: return haircolor;
                case ItemType.FollowerBackground: return background;
                default: return new List<int>();
            }
        }
    }

    public class FollowerGachaCostInfo
    {
        public int onetimes;
        public int tentimes;

        public FollowerGachaCostInfo() {}
    }

    public class FollowerGacha
    {
        public int id;
        public int amount;
        public int realId;
        public int realAmount;

        public FollowerGacha() {}
    }

    public class FollowerGetBagResult
    {
        public int result;
        public FollowerInventory followerbg;
        public int searchinterval;
        public int searchmax;
        public float searchcostbase;

        public FollowerGetBagResult() {}
    }

    public class FollowerChangeAvatarResult
    {
        public int result;
        public int id; // | followerid
        public FollowerAvatarInfo avatar;

        public FollowerChangeAvatarResult() {}
    }

    public class FollowerUseExpItemResult
    {
        public int result;
        public int id; // | followerid
        public int exp;
        public int lv;
        public int expitem;

        public FollowerUseExpItemResult() {}
    }

    public class FollowerUpLevelResult
    {
        public int result;
        public int id;
        public int lv;

        public FollowerUpLevelResult() {}
    }

    public class FollowerIncubationResult
    {
        public int result;
        public int index;
        public Egg egg;
        public int id;
        public FollowerActionInfo action;

        public FollowerIncubationResult() {}
    }

    public class FollowerStartSearchResult
    {
        public int result;
        public int id;
        public FollowerActionInfo action;
        /// <summary>
        /// coin and diamond stay -1 unless the response sets them, which keeps an unset value
        /// distinct from a real zero.
        /// </summary>
        public int coin = -1;
        public int diamond = -1;

        public FollowerStartSearchResult() {}
    }

    public class FollowerEndSearchResult
    {
        public int result;
        public int id;
        public int exp;
        public List<ItemInfo> items;

        public FollowerEndSearchResult() {}
    }

    public class FollowerGetGachaInfoResult
    {
        public int result;
        public long freeStamp;
        public FollowerGachaCostInfo costInfo;

        public FollowerGetGachaInfoResult() {}
    }

    public class FollowerSingleGachaResult
    {
        public int result;
        /// <summary>
        /// freeStamp stays -1 unless the response sets it.
        /// </summary>
        public long freeStamp = -1;
        public FollowerGacha gacha;
        public int aftermoney;
        public int aftercoin;

        public FollowerSingleGachaResult() {}
    }

    public class FollowerTenTimesGachaResult
    {
        public int result;
        public List<FollowerGacha> gacha;
        public int aftermoney;
        public int aftercoin;

        public FollowerTenTimesGachaResult() {}
    }

    public class FollowerChangeIdResult
    {
        public int result;
        public int id;

        public FollowerChangeIdResult() {}
    }
}
