namespace Zallevex.Common
{
    /// <summary>
    /// Avatar parts. The value is the index of the part's colour in the player's colour list.
    /// </summary>
    public enum PartType
    {
        Skin = 0,
        Hair = 1,
        Earphone = 2,
        Gloves = 3,
        Upper = 4,
        Lower = 5,
        Shoe = 6,
        Bag = 7,
        Glasses = 8
    }
}
