using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support.CommunicationDevices;

public static class CommunicationMediumDataUtils
{
    public enum ComparisonCriteria
    {
        MatchSerialNumberIfPresent,
        MatchSerialNumberAndWirelessProperties,
        // 179's DetectConnect selects the programming-device command by the medium alone
        Medium,
    }

    /// <summary>
    /// Returns if the two communication medium from parameter are the same communication device based on the parameter criteria.
    /// </summary>
    /// <param name="device">Tested device.</param>
    /// <param name="anotherDevice">Another tested device.</param>
    /// <param name="comparisonCriteria">Criteria used to determine if the devices are the same.</param>
    /// <returns>If the connected devices are the same.</returns>
    public static bool AreSameCommunicationDevices(this CommunicationMediumData device, CommunicationMediumData anotherDevice, ComparisonCriteria comparisonCriteria)
    {        
        // A null on either side or a different medium is never the same device, whatever the
        // criteria.
        if (device == null || anotherDevice == null || device.Medium != anotherDevice.Medium)
        {
            return false;
        }
        
        if (comparisonCriteria == ComparisonCriteria.Medium)
        {
            return true;
        }

        if (comparisonCriteria == ComparisonCriteria.MatchSerialNumberIfPresent)
        {
            // Lenient match: a missing serial on either device counts as equal, so two cable
            // devices without serials always match.
            return string.IsNullOrEmpty(device.SerialNumber) || string.IsNullOrEmpty(anotherDevice.SerialNumber) || device.SerialNumber == anotherDevice.SerialNumber;
        }
        
        // Strict match requires equal serial numbers too, where two null serials count as equal.
        return device.SupportsWiredConnection == anotherDevice.SupportsWiredConnection &&
            device.SupportsWirelessConnection == anotherDevice.SupportsWirelessConnection &&
            device.IsWireless == anotherDevice.IsWireless &&
            device.SerialNumber == anotherDevice.SerialNumber;
    }

    /// <summary>
    /// True when more than one entry shares the medium and the wireless flag, e.g. two wireless
    /// devices of one medium give true.
    /// </summary>
    public static bool HasMultipleDevicesOfSameKind(this IEnumerable<CommunicationMediumData> supportedMediums, CommunicationMediumData medium)
    {
        return supportedMediums.Count(s => s.Medium == medium.Medium && s.IsWireless == medium.IsWireless) > 1;
    }
}
