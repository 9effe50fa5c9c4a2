/// <summary>
/// Frame on the root of every dialog. It closes as a window does, so code that asks a dialog
/// for its UIWindow gets this frame.
/// </summary>
public class UIDialog : UIWindow
{
}
