namespace Syrora.OneApp.Lib.UI.VisualLayer;

/// <summary>
/// Keys of the app resources that code looks up by name.
/// </summary>
public static class ResourceKeys
{
    public const string CornerRadius_ContentArea = nameof(CornerRadius_ContentArea);
}
