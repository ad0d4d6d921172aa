namespace Syrora.MpConfig
{
    /// <summary>
    /// Names and formats of HIPC entities and properties ("HIPC.&lt;entity type&gt;.&lt;id&gt;").
    /// </summary>
    internal static class HipcConfigurationManager
    {
        internal const string InternalInstrumentModelProperty = "HIPC.InternalInstrumentModel";
        internal const string HipcEntityNameFormat = "HIPC.<EntityTypeId>.<EntityId>";
        internal const string HipcPropertyNameFormat = "HIPC.<EntityTypeId>.<PropertyName>";
    }

    /// <summary>
    /// Positions of the dot-separated parts of a HIPC entity or property name.
    /// </summary>
    internal enum HipcEntityParts
    {
        Prefix = 0,
        EntityTypeId = 1,
        EntityId = 2
    }
}
