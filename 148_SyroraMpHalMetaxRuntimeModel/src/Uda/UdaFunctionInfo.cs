namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Simple container class holding extra information about the function provided by the model.
/// </summary>
public class UdaFunctionInfo
{
    public UdaFunctionInfo(
        IReadOnlyDictionary<string, object> hiidProperties,
        FunctionType functionType,
        string name,
        string udaFunctionName)
    {
        // Values are stored as given; nothing here checks for null.
        HiidProperties = hiidProperties;
        FunctionType = functionType;
        UdaFunctionName = udaFunctionName;
        Name = name;
    }

    /// <summary>
    /// Gets the HIID properties of a function.
    /// </summary>
    public IReadOnlyDictionary<string, object> HiidProperties { get; }

    /// <summary>
    /// Gets the function type.
    /// </summary>
    public FunctionType FunctionType { get; }

    /// <summary>
    /// Gets the name of the function.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the name of the UDA function.
    /// </summary>
    public string UdaFunctionName { get; }
}
