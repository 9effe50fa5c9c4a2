namespace Zallevex.Common
{
    /// <summary>
    /// Item category. The Item table stores it as an int, so the values are the data's numbers.
    /// Currencies, candies, eggs, lures and lucky picks are Money0.
    /// </summary>
    public enum ItemType
    {
        Money0 = 0,
        Ball = 1,
        Potion = 2,
        MakeLove = 3,
        KillEgg = 4,
        FollowerHair = 5,
        FollowerFace = 6,
        FollowerBody = 7,
        FollowerBack = 8,
        FollowerEye = 9,
        FollowerEyeColor = 10,
        FollowerHairColor = 11,
        FollowerBodyColor = 12,
        FollowerBackground = 13
    }
}
