/// <summary>
/// Marks a method that CommandManager may run and holds its description texts.
/// </summary>
public class ConsoleCmdAttribute : System.Attribute
{
    public string mDesc;
    public string mDescExt;

    public ConsoleCmdAttribute(string desc, string descext = "")
    {
        mDesc = desc;
        mDescExt = descext;
    }
}
