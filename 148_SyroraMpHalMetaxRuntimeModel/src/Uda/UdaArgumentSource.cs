namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Represents an argument that is passed through a slot from a step
/// </summary>
public class UdaArgumentSource : UdaArgumentBase
{
    /// <summary>
    /// Gets or sets the source slot
    /// </summary>
    public string SourceSlot { get; set; }

    /// <inheritdoc />
    public override object GetValue(IDictionary<string, UdaParameter> inputs, IUdaContext context, string stepName)
    {
        // A missing slot throws with the step name so the failing step can be found.
        if (!inputs.TryGetValue(this.SourceSlot, out var value))
        {
            throw new InvalidOperationException($"Argument source does not exists - step: {stepName}.");
        }

        // The default is converted to the parameter type and written back into the slot, so later
        // reads see it.
        if(value.Value == null && value.DefaultValue != null)
        {
            value.Value = Convert.ChangeType(value.DefaultValue, value.ParameterType);
        }

        return value.Value;

    }

    /// <inheritdoc />
    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "Argument source, Inlet: '{0}', SourceSlot: '{1}'", this.Name, this.SourceSlot);
    }
}
