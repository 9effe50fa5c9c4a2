// Stand-in for the Facebook SDK for Unity: the result handed to a login callback.
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
