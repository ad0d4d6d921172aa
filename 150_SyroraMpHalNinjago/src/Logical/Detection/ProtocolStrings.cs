namespace Syrora.MpHal.Ninjago.Logical.Detection;

/// <summary>
/// Parameter names of the detection commands.
/// </summary>
internal static class ProtocolStrings
{
    /// <summary>
    /// Output parameter holding the raw detect-info bytes.
    /// </summary>
    public const string data = "data";
}

/// <summary>
/// Keys of the dictionary the programming protocols' IdentifyAsync returns.
/// </summary>
internal static class IdentifyResultKeyValues
{
    public const string NvramFileNumber = "NvramFileNumber";
}
