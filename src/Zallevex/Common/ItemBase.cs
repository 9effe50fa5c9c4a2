using Obsanex.JsonContracts;

namespace Zallevex.Common
{
    /// <summary>
    /// Base item class for all the item inside the game, include all the necessary data for item
    /// </summary>
    public abstract class ItemBase : IInventoryItem
    {
        /// <summary>
        /// These defaults hold until LoadJson overwrites them. ItemType stays Money0 for an item
        /// that is never loaded.
        /// </summary>
        public ItemBase()
        {
            Status1 = 0;
            ItemType = ItemType.Money0;
            Name = string.Empty;
            LocalizedName = string.Empty;
            Description = string.Empty;
            LongDescription = string.Empty;
            RequireLvl = 1;
            UseInBag = false;
            UseInCatch = false;
            UseInFightWorldBoss = false;
            Discardable = false;

            CountableInBag = false;
            // LoadJson never sets StackCount, so every loaded item starts at 1.
            StackCount = 1;
        }

        #region Getter and Setter
        public ushort ItemID { get; set; }
        public int Status1 { get; set; }
        public ItemType ItemType { get; set; }
        public string Name { get; set; }
        public string LocalizedName { get; set; }
        public string Description { get; set; }
        public string LongDescription { get; set; }
        public int RequireLvl { get; set; }

        public bool UseInBag { get; set; }
        public bool UseInCatch { get; set; }
        public bool UseInFightWorldBoss { get; set; }
        public bool Discardable { get; set; }
        
        /// <summary>
        /// If the item is countable inside the bag
        /// </summary>
        public bool CountableInBag { get; set; }
        /// <summary>
        /// the stack count of the item, means if there are more than 1.
        /// </summary>
        public virtual ushort StackCount { get; set; }
        #endregion
        
        /// <summary>
        /// Load the item data from json
        /// </summary>
        /// <param name="jsonobject"></param>
        public virtual void LoadJson(ItemJson jsonobject)
        {
            // An itemid above 65535 keeps only its low 16 bits in an unchecked cast, so 65537
            // becomes 1.
            ItemID = (ushort)jsonobject.itemid;
            Status1 = jsonobject.status1;
            ItemType = jsonobject.itemtype;
            Name = jsonobject.name;
            LocalizedName = jsonobject.localizedname;
            // Description takes the localized text, while Name keeps the raw name.
            Description = jsonobject.localizeddescription;
            LongDescription = jsonobject.longdescript;
            RequireLvl = jsonobject.reqlevel;

            UseInBag = jsonobject.bagusable;
            UseInCatch = jsonobject.catchusable;
            UseInFightWorldBoss = jsonobject.worldbossusable;
            Discardable = jsonobject.discardable;
            CountableInBag = jsonobject.bagcountable;
        }
    }
}
