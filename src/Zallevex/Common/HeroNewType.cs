namespace Zallevex.Common
{
    /// <summary>
    /// Which "new" badge a hero shows; the byte value indexes the badge sprites. No value is
    /// named in the code.
    /// </summary>
    public enum HeroNewType : byte
    {
    }
}
