namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;

/// <summary>Set up the version of HiConfiguration in the assembly_info.cs file</summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class HiConfigurationVersionAttribute : Attribute
{
    public HiConfigurationVersionAttribute(string value)
    {
        Value = value;
    }

    /// <summary>
    /// Read by HalVersionProvider and stored as the configuration version that triggers database
    /// recopying.
    /// </summary>
    public string Value { get; set; }
}
