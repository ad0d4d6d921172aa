/*
 * Builds a VolumeData from raw UTL output dictionaries, using the key names supplied by a
 * VolumeService, and returns null when any entry is missing or malformed.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Utl
{
    internal static class UtlVolumeCalculator
    {
        public static VolumeData? Calculate(
            IDictionary<string, object> volumeOutputDictionary,
            IDictionary<string, object> muteOutputDictionary,
            VolumeService service)
        {
            // Value, max and min are read through ToString and int.TryParse, so a boxed 7 and the
            // string "7" both work. The mute entry must be a boxed bool, so a string "true" makes
            // the whole result null.
            if (volumeOutputDictionary.TryGetValue(service.Value, out var volumeObj) &&
                int.TryParse(volumeObj.ToString(), out var volume) &&

                volumeOutputDictionary.TryGetValue(service.Max, out var maxObj) &&
                int.TryParse(maxObj.ToString(), out var max) &&

                volumeOutputDictionary.TryGetValue(service.Min, out var minObj) &&
                int.TryParse(minObj.ToString(), out var min) &&

                muteOutputDictionary.TryGetValue(service.Muted, out var isMuteObject) &&
                isMuteObject is bool isMuted)
            {
                return new(min, max, volume, isMuted);
            }

            return null;
        }
    }
}
