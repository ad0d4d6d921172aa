using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

// ReSharper disable once CheckNamespace
namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// Audible contrast threshold value data transfer object.
/// </summary>
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = ServiceName.Godzilla)]
[SessionDataContract]
[DataContract]
public class AudibleContrastThresholdData : IGenericDataObject
{
    /// <summary>
    /// Gets or sets the audible contrast threshold act value.
    /// </summary>
    [DataMember(Order = 10)]
    [DataDictionary(ValidFrom = Release.Version_24_1)]
    public double? ActValue { get; set; }

    /// <summary>
    /// Gets or sets the timestamp for the date and time of the last best values calculation.
    /// </summary>
    [DataMember(Order = 30)]
    [DataDictionary(ValidFrom = Release.Version_24_1)]
    public DateTime ModificationDate { get; set; }

    /// <summary>
    /// Copies this instance.
    /// </summary>
    /// <returns><see cref="AudibleContrastThresholdData"/>.</returns>
    public AudibleContrastThresholdData Copy()
    => new()
    {
        ModificationDate = ModificationDate,
        ActValue = ActValue,
    };

    /// <inheritdoc/>
    IGenericDataObject IGenericDataObject.Copy()
    => Copy();
}
