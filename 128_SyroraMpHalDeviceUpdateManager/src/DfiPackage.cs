using System.Collections.Generic;
using System.Runtime.Serialization;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
/// Contains information of the package to be written to the HI
/// </summary>
[DataContract]
public class DfiPackage
{
    /// <summary>
    /// Gets or sets the target HIID.
    /// </summary>
    /// <value>The target HIID.</value>
    [DataMember]
    public HiidData TargetHiid { get; set; }

    /// <summary>
    /// Gets or Sets the image data.
    /// </summary>
    /// <value>The content of the image data.</value>
    [DataMember]
    public IDictionary<string, object> ImageData{ get; set; }

    /// <summary>
    /// Gets or Sets the flow delays.
    /// </summary>
    /// <value>The content of the flowdelays.</value>
    [DataMember]
    public IDictionary<string, int> FlowDelays { get; set; }

    /// <summary>
    /// Gets or Sets the branding data.
    /// </summary>
    /// <value>The content of the branding data.</value>
    [DataMember]
    public IDictionary<string, object> Branding { get; set; }
}
