using System.Collections;

/// <summary>
/// Checks the patch files and names a download error for the retry dialog. Assets are read from
/// Resources in this build, so no patch file is ever missing.
/// </summary>
public class PatchManager
{
    public enum ErrorCode
    {
        None,
        NoConnection,
        Timeout,
        NotFound,
        Unknown,
    }

    public IEnumerator StartPatch()
    {
        yield break;
    }

    public ErrorCode GetErrorCode(string downloadError)
    {
        if (string.IsNullOrEmpty(downloadError))
        {
            return ErrorCode.None;
        }
        if (downloadError.Contains("Cannot connect"))
        {
            return ErrorCode.NoConnection;
        }
        if (downloadError.Contains("timeout"))
        {
            return ErrorCode.Timeout;
        }
        if (downloadError.Contains("404"))
        {
            return ErrorCode.NotFound;
        }
        return ErrorCode.Unknown;
    }
}
