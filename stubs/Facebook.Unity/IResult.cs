// Stand-in for the Facebook SDK for Unity: what every SDK callback result carries.
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }
}
