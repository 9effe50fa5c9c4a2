namespace Zallevex.Common
{
    /// <summary>
    /// One item in the inventory, as ItemBase implements it.
    /// </summary>
    public interface IInventoryItem
    {
        ushort ItemID { get; set; }
        ItemType ItemType { get; }
        string LocalizedName { get; }
        ushort StackCount { get; set; }
    }
}
