/// <summary>
/// Hero list sort order, saved in the settings. The sort buttons' sprites follow this order.
/// Recent keeps the list as it is.
/// </summary>
public enum HeroSortSetting
{
    Recent,
    Catchtime,
    Favorite,
    Number,
    HP,
    CP,
    Name,
    IV
}
