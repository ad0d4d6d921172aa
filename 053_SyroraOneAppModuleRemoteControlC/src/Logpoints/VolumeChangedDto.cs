/*
 * Mutable carrier of one volume-change log event, filled by VolumeChangedLogpointProxy and
 * unpacked by RemoteControlAnalyticsLogger.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using LogTriggerSource = Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.TriggerSource;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints;

public class VolumeChangedDto
{
    public int? ProgramId { get; set; }
    public int? VolumeLevel { get; set; }
    /// <summary>
    /// Holds "True", "False" or "OneHi"; the empty default makes the logger send the same flags as
    /// "True".
    /// </summary>
    public string IsMerged { get; set; } = "";
    public bool IsStreamingActive { get; set; }
    public VolumeType? VolumeType { get; set; }
    public LogTriggerSource TriggerSource { get; set; }
    public Side? Side { get; set; }
}
