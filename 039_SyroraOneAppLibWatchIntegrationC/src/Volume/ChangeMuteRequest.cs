/*
 * Request data for muting or unmuting one side of a program, with an optional volume source.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;

namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;

public sealed record ChangeMuteRequest(string ProgramId, WatchVolumeSourceType? VolumeSource, WatchSide Side, bool IsMuted, RequestSource RequestSource) : RequestData;
