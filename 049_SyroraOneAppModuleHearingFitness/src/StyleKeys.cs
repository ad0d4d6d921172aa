namespace Syrora.OneApp.Module.HearingFitness.UI;

/// <summary>
/// Keys of the app styles the module's code-built controls read from the application resources.
/// </summary>
internal static class StyleKeys
{
    public const string Text_Label_Strong = "Text_Label_Strong";
}
