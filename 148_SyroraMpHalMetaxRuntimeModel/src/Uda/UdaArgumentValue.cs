namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Represents a runtime argument that is modifying the underlaying physical memory
/// </summary>
internal class UdaArgumentValue : UdaArgumentBase
{
    /// <summary>
    /// Gets or sets the argument value
    /// </summary>
    public object Value { get; set; }

    /// <inheritdoc />
    public override object GetValue(IDictionary<string, UdaParameter> inputs, IUdaContext context, string stepName)
    {
        // Returns the stored value unchanged; inputs, context and step name are ignored.
        return this.Value;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "Argument value, Inlet: '{0}', Value: '{1}'", this.Name, this.Value);
    }
}
