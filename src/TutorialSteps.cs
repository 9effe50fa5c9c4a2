/// <summary>
/// Tutorial step numbers, as named constants; each is one bit of the player's step value.
/// </summary>
public static class TutorialSteps
{
    public static class StepID
    {
        public const int Guild_Candy_Toggle = 12;
    }
}
