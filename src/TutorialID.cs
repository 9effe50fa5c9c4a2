/// <summary>
/// Tutorial ids of the Tutorial table, as named constants.
/// </summary>
public static class TutorialID
{
    public const int TUT_CANDYMAKER = 14;
}
