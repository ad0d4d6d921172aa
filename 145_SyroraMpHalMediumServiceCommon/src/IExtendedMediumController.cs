/*
 * Extends IMediumController with asynchronous programming-device detection, which returns a
 * collection of string dictionaries and takes an onlyFirstInstance flag and a token. It also adds
 * protocol-name mapping, medium upgrade, and an availability flag with an async setter.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common;

public interface IExtendedMediumController : IMediumController
{
    Task<ICollection<IDictionary<string, string>>> DetectProgrammingDeviceAsync(bool onlyFirstInstance,
        CancellationToken cancellationToken);

    string MediumHardwareProtocol(string mediumSoftwareProtocol);

    Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler, string mediumType);

    Task SetAvailabilityAsync(bool value);
    
    bool IsMediumAvailable { get; }
}
