/// <summary>
/// Turns chat input that starts with a backslash into a command name and arguments, then passes
/// them to one shared CommandManager; other input returns false.
/// </summary>
public static class CommandUtils
{
    static CommandManager mCmdManager = new CommandManager();
    static readonly int cmdHistoryLimit = 20;

    /// <returns>Return false if pass the command to server side</returns>
    public static bool ExecuteCommand(string cmd)
    {
        // For example, "\Heal  -c 5" gives the name "heal", the arguments ["5"] and the close flag
        // set, because repeated spaces are dropped and "-c" is not passed on.
        if (cmd.Length > 0 && cmd[0] == '\\')
        {
            string[] paramArr = cmd.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            string funcNm = paramArr[0].ToLower();
            funcNm = funcNm.Substring(1);
            bool mustCloseChatUI = false;
            var paramList = new System.Collections.Generic.List<string>();
            for (int i = 1; i < paramArr.Length; ++i)
            {
                if (paramArr[i] == "-c" || paramArr[i] == "-C")
                    mustCloseChatUI = true;
                else
                    paramList.Add(paramArr[i]);
            }
            return mCmdManager.Execute(funcNm, paramList.ToArray(), mustCloseChatUI);
        }

        return false;
    }
}
