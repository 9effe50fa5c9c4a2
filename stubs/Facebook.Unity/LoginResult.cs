// Stand-in for the Facebook SDK for Unity: the login result of the local test account (never an
// error, never cancelled).
namespace Facebook.Unity
{
    internal class LoginResult : ILoginResult
    {
        internal LoginResult(AccessToken accessToken, string rawResult)
        {
            AccessToken = accessToken;
            RawResult = rawResult;
        }

        public AccessToken AccessToken { get; private set; }

        public string Error
        {
            get { return null; }
        }

        public bool Cancelled
        {
            get { return false; }
        }

        public string RawResult { get; private set; }
    }
}
