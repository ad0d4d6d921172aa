namespace Syrora.SoundStudio.UI.Enums
{
    /// <summary>
    /// The corner of a help bubble its pointer sits at.
    /// </summary>
    public enum HelpTextBorderPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}
