/// <summary>
/// One requirement of a type collection: the hero or item id, how many are had and how many are
/// needed.
/// </summary>
public class TargetData
{
    public int id;
    public int current;
    public int required;

    public TargetData(int id, int current, int required)
    {
        this.id = id;
        this.current = current;
        this.required = required;
    }
}
