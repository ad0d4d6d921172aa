/*
 * Locates one GATT service by UUID among the discovered services and resolves three of its
 * characteristics by UUID into properties, all inside the constructor. Construction throws
 * InvalidOperationException if the service or any of the three characteristics is missing, because
 * a null service flows into the lookup, which then finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device;

public class DetectInfoCharacteristics : IDetectInfoCharacteristics
{
    public DetectInfoCharacteristics(IList<IGattService> servicesFound)
    {
        // SingleOrDefault throws if two services share the UUID; if none matches it yields null.
        var detectInfoService = servicesFound.SingleOrDefault(service =>
            string.Equals(service.Uuid, "4F6CF751-176C-4DE1-A25E-D218F1901CCF", StringComparison.OrdinalIgnoreCase));
        ExtractDetectInfoCharacteristics(detectInfoService);
    }

    public IGattCharacteristic DetectInfoVersionCharacteristic { get; private set; }

    public IGattCharacteristic DetectInfoDataReqCharacteristic { get; private set; }

    public IGattCharacteristic DetectInfoDataRespCharacteristic { get; private set; }

    private void ExtractDetectInfoCharacteristics(IGattService service)
    {
        DetectInfoVersionCharacteristic =
            FindCharacteristic(service, "C7E127D3-0215-43E6-BC26-3F331D3747A2");
        DetectInfoDataReqCharacteristic =
            FindCharacteristic(service, "19D82B8B-F66F-43DF-A843-8508E2DA564A");
        DetectInfoDataRespCharacteristic =
            FindCharacteristic(service, "6C9BB68D-1E4E-4073-944F-6B06D849446D");
    }

    private static IGattCharacteristic FindCharacteristic(IGattService gattService, string characteristicUuidFull,
        string characteristicUuid = null)
    {
        // Matches either UUID form, ignoring case; callers here pass only the full form. More than
        // one match makes SingleOrDefault throw.
        var characteristic =
            gattService?.Characteristics?.SingleOrDefault(c =>
                string.Equals(c.Uuid, characteristicUuid, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(c.Uuid, characteristicUuidFull, StringComparison.OrdinalIgnoreCase));
        return characteristic ??
               throw new InvalidOperationException(
                   FormattableString.Invariant($"Could not find characteristic {characteristicUuid ?? characteristicUuidFull}"));
    }
}
