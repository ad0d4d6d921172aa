/*
 * Request data setting an absolute new volume for one side, with an optional volume source.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;

namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;

public sealed record ChangeVolumeRequest(string ProgramId, WatchVolumeSourceType? VolumeSource, WatchSide Side, int NewVolume) : RequestData;
