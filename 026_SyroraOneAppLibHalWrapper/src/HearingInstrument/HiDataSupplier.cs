/*
 * Enriches a hearing instrument with a firmware revision string and a correlation id read from the
 * device through the fitting manager. The read happens only when the instrument is not flagged as
 * an incomplete fitting session and its HD generation version passes the IsNullOrLowerThan check
 * against 5.3. Both HIID properties are then fetched in one call, parsed, and wrapped into a new
 * DetectedHearingInstrument. When the check fails or anything throws, the original instrument is
 * returned unchanged.
 */
using Syrora.MpHal.FittingManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Model;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

public sealed class HiDataSupplier : IHiDataSupplier
{
    /// <summary>
    /// Threshold passed to IsNullOrLowerThan; instruments that fail that check are returned without
    /// a device read.
    /// </summary>
    private static readonly Version _minimalHdGenerationForCorrelationId = new Version(5, 3);
    private IFittingManager _fittingManager;
    private IAppLogger<HiDataSupplier> _logs;
    
    private sealed record SuppliedData(Guid? CorrelationId, string FirmwareRevisionString);

    public HiDataSupplier(IFittingManager fittingManager, IAppLogger<HiDataSupplier> logger)
    {
        _fittingManager = fittingManager;
        _logs = logger;
    }

    /// <summary>
    /// Exceptions from the check, the device read or the rebuild are logged with their message, and
    /// the input instrument is returned. The skip path logs the start but neither success nor
    /// failure.
    /// </summary>
    public async Task<IHearingInstrument> SupplyDataForHi(string sessionId, IHearingInstrument hi)
    {
        try
        {
            _logs.LogOperationStarted();

            if (SupportsReadingHiidData(hi))
            {
                var data = await ObtainHiData(sessionId, hi);
                _logs.LogOperationSucceeded();

                return SupplyHiWithData(hi, data);
            }
        }
        catch (Exception exception)
        {
            _logs.LogOperationFailed($"Failed to supply HI data, reason: {exception.Message}");
        }

        return hi;
    }

    private static bool SupportsReadingHiidData(IHearingInstrument hi)
    {
        return !hi.IsIncompleteFittingSession() && !hi.FirmwareData.HdGenerationVersion.IsNullOrLowerThan(_minimalHdGenerationForCorrelationId);
    }

    private async Task<SuppliedData> ObtainHiData(string sessionId, IHearingInstrument hi)
    {
        // Both keys are requested in a single round trip. The same literals are used for lookup in
        // the two readers below, so all three places must stay in sync.
        List<string> hiidProperties = new()
        {
            "HIID.Wireless.firmware_revision_string",
            "HIID.ApplicationStagingInfo.HiCorrelationId"
        };
        
        HiidData hiid = await _fittingManager.GetHiidDataAsync(sessionId,hi.Port, hiidProperties);
        return new SuppliedData(ReadCorrelationIdFromHiid(hiid), ReadFirmwareRevisionFromHiid(hiid));
    }

    private static Guid? ReadCorrelationIdFromHiid(HiidData hiid)
    {
        // The id must arrive as an int array. Each element is narrowed with Convert.ToByte, which
        // throws OverflowException outside 0 to 255. Guid(byte[]) needs exactly 16 bytes or throws
        // ArgumentException. Either exception reaches the catch in SupplyDataForHi. A missing key,
        // a null property map or any other value type yields null.
        if (hiid.Properties != null && hiid.Properties.TryGetValue("HIID.ApplicationStagingInfo.HiCorrelationId", out var firmwareCorrelationId)
            && firmwareCorrelationId is int[] asInt32Array)
        {
            return new Guid(asInt32Array.Select(Convert.ToByte).ToArray());
        }

        return null;
    }
    
    private string ReadFirmwareRevisionFromHiid(HiidData hiid)
    {
        // Returns null when the property is absent or not a string. That null then overwrites any
        // revision string the instrument already had.
        if (hiid.Properties != null && hiid.Properties.TryGetValue("HIID.Wireless.firmware_revision_string", out var firmwareRevisionString)
                                    && firmwareRevisionString is string asString)
        {
            return asString;
        }

        return null;
    }

    /// <summary>
    /// Both values replace the previous instrument's values even when they are null; all other
    /// instrument and firmware fields are carried over.
    /// </summary>
    private static IHearingInstrument SupplyHiWithData(IHearingInstrument previousInstrument, SuppliedData hiData)
    {
        var detectedFirmware = new DetectedFirmwareData(previousInstrument.FirmwareData, hiData.FirmwareRevisionString);
        return new DetectedHearingInstrument(previousInstrument, detectedFirmware, hiData.CorrelationId);
    }
    
}
