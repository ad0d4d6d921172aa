namespace Syrora.MpHal.ChipService;

/// <summary>
/// The names the execution context keeps as its chip mode.
/// </summary>
internal static class ChipMode
{
    public const string Normal = "Normal";
    public const string DeviceUpdate = "DeviceUpdate";
    public const string Dfi = "Dfi";
}
