/// <summary>
/// Lasting host for coroutines started by plain classes, static code, or code whose own object
/// may go away before the coroutine ends.
/// </summary>
public class Coroutiner : MonoSingleton<Coroutiner>
{
}
