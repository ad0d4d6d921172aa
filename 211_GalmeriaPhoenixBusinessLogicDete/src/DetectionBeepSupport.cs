/*
 * Supplies fixed beep timings, 7500 ms for spotting and 500 ms for event delays, and maps a volume
 * to the highest threshold index reached, e.g. 12 gives 2, below 0 gives 0.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

[Export(typeof(IDetectionBeepSupport), IsSingleton = true)]
public class DetectionBeepSupport : IDetectionBeepSupport
{
    public int GetSpottingDuration()
    {
        return 7500;
    }

    public int GetEventDelayDuration()
    {
        return 500;
    }

    public int VolumeToIndex(int volume)
    {
        int[] volumeLevels = { 0, 5, 10, 15, 20 };
        for (int i = volumeLevels.Length - 1; i >= 0; i--)
        {
            if (volume >= volumeLevels[i])
            {
                return i;
            }
        }

        return 0;
    }
}
