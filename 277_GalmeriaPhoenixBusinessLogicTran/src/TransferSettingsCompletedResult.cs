using System.Collections.Generic;
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;

/// <summary>
/// The outcome of a settings transfer, sent with the transfer-completed event: whether it succeeded and,
/// per side, the information the fitter is shown about the transferred settings.
/// </summary>
[DataContract]
public class TransferSettingsCompletedResult
{
    [DataMember]
    public bool Success { get; set; }

    [DataMember]
    public Sideable<IEnumerable<TransferSettingsInfoStatus>> InfoStatuses { get; set; }
}
