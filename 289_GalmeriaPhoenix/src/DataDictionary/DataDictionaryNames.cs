namespace Galmeria.Phoenix.DataDictionary;

/// <summary>
/// The values of <see cref="DataDictionaryAttribute.Type"/>: plain data or a logged event.
/// </summary>
public static class DataDictionaryPurpose
{
    public const string Data = "Data";
    public const string Event = "Event";
}

/// <summary>
/// The values of <see cref="DataDictionaryAttribute.Service"/>: the service the data is sent to.
/// </summary>
public static class ServiceType
{
    public const string Godzilla = "Godzilla";
}
