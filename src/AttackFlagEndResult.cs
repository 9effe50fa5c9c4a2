/// <summary>
/// Reply of guild/attackflagend.
/// </summary>
public class AttackFlagEndResult
{
    public int result;          // 1 - ok
    public int isremoveflag;    // 1 - the flag is destroyed
}
