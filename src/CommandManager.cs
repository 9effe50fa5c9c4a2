/*
 * Runs a public method of this object's runtime type, found by name with case ignored, but only if
 * it carries ConsoleCmdAttribute, and returns whether it ran.
 */
using System.Reflection;

public class CommandManager
{
    public CommandManager()
    {
        
    }
    
    public bool Execute(string methodname, string[] param, bool closeChatUI = false)
    {
        var method = GetType().GetMethod(methodname, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase);
        if (null != method)
        {
            ConsoleCmdAttribute[] attrArray = (ConsoleCmdAttribute[])method.GetCustomAttributes(typeof(ConsoleCmdAttribute), true);
            if (0 == attrArray.Length)
            {
                return false;
            }
            // The target must take exactly one string[] parameter, since the arguments are passed
            // as a single array.
            method.Invoke(this, new object[] { param });
            return true;
        }
        return false;
    }
}
