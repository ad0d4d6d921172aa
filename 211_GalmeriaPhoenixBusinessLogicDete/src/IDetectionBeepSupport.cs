/*
 * Supplies durations for spotting beeps and event delays, and maps a volume to an index.
 */
using System.Collections.Concurrent;

// ReSharper disable once CheckNamespace
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

internal interface IDetectionBeepSupport
{
    int GetSpottingDuration();
    int GetEventDelayDuration();
    int VolumeToIndex(int volume);
}
