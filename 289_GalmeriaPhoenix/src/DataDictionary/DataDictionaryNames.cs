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
public static class DataInterfaceType
{
    public const string Data = DataDictionaryPurpose.Data;
    public const string Event = DataDictionaryPurpose.Event;
}

public static class ServiceType
{
    public const string Godzilla = "Godzilla";
}

/// <summary>
/// The same service names, as some callers call the holder.
/// </summary>
public static class Service
{
    public const string Godzilla = ServiceType.Godzilla;
}

/// <summary>
/// The same service names, as some callers call the holder.
/// </summary>
public static class ServiceName
{
    public const string Godzilla = ServiceType.Godzilla;
}

/// <summary>
/// The releases a data item is valid from or to (<see cref="DataDictionaryAttribute.ValidFrom"/>).
/// </summary>
public static class Release
{
    public const string Version_20_2 = "20.2";
    public const string Version_24_1 = "24.1";
}

/// <summary>
/// The values of <see cref="DataDictionaryAttribute.Type"/> under the name other callers use.
/// </summary>
public static class DataDictionaryTypes
{
    public const string Data = DataDictionaryPurpose.Data;
    public const string Event = DataDictionaryPurpose.Event;
    public const string Service = "Service";
}

/// <summary>
/// The same service names, as some callers call the holder.
/// </summary>
public static class DataDictionaryServices
{
    public const string Godzilla = ServiceType.Godzilla;
}

/// <summary>
/// Marks an enum as a table of the data dictionary.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Enum | System.AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class DataDictionaryTableAttribute : System.Attribute
{
    public string Type { get; set; }

    public string Service { get; set; } = ServiceType.Godzilla;
}

/// <summary>
/// The value a data dictionary table gives an enum member.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class EnumValueAttribute : System.Attribute
{
    public int Value { get; set; }
}

/// <summary>
/// The same type, service and sensitivity values, under the holder names the usage-logging events use.
/// </summary>
public static class DataDictionaryValues
{
    public static class DataDictionaryClasses
    {
        public const string Data = DataDictionaryPurpose.Data;
        public const string Event = DataDictionaryPurpose.Event;
    }

    public static class Services
    {
        public const string Godzilla = ServiceType.Godzilla;
    }

    public static class Sensitivity
    {
        public const global::Galmeria.Phoenix.DataDictionary.Sensitivity LOW = global::Galmeria.Phoenix.DataDictionary.Sensitivity.LOW;
    }
}

/// <summary>
/// The same service names, as some callers call the holder.
/// </summary>
public static class FpDataDictionaryServices
{
    public const string Godzilla = ServiceType.Godzilla;
}

/// <summary>
/// The values of <see cref="DataDictionaryAttribute.Type"/> under the name other callers use.
/// </summary>
public static class DataDictionaryCategory
{
    public const string Data = DataDictionaryPurpose.Data;
}

/// <summary>
/// The values of <see cref="DataDictionaryAttribute.Type"/> under the name other callers use.
/// </summary>
public static class TypeValues
{
    public const string Data = DataDictionaryPurpose.Data;
    public const string Event = DataDictionaryPurpose.Event;
}

/// <summary>
/// The same service names, as some callers call the holder.
/// </summary>
public static class DataValues
{
    public const string Godzilla = ServiceType.Godzilla;
}

/// <summary>
/// Marks a data-dictionary item as defined by the application's own development (not by an imported library).
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum, Inherited = true, AllowMultiple = false)]
public class PhoenixDevelopAttribute : System.Attribute
{
}

/// <summary>
/// The values of <see cref="DataDictionaryAttribute.Type"/> under the name other callers use.
/// </summary>
public static class FpDataDictionaryTypes
{
    public const string Event = DataDictionaryPurpose.Event;
}

/// <summary>
/// The releases a data item is valid from, under the name other callers use.
/// </summary>
public static class FpDataDictionaryValidFromDates
{
    public const string Version_21_2 = "21.2";
    public const string Version_24_2 = "24.2";
}
