namespace Syrora.SoundStudio.UI.Controls
{
    /// <summary>
    /// The glyphs of the program's symbol font that the views name.
    /// </summary>
    public enum Symbol
    {
        AccountSecurity = 0xE83D,
        Face = 0xE8D4,
        Speaker = 0xE7F5,
    }
}
