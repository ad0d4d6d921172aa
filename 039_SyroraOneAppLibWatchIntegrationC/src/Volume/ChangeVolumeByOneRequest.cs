/*
 * Request data for stepping the volume of one side of a program, with a required volume source.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;

namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;

public sealed record ChangeVolumeByOneRequest(string ProgramId, WatchVolumeSourceType VolumeSource, WatchSide Side, ChangeVolumeType ChangeVolumeType) : RequestData;
