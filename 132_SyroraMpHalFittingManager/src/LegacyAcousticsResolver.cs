using System;
using System.Collections.Generic;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HardwareAbstractionInterfaces;


namespace Syrora.MpHal.FittingManager
{
    /**
     * Currently, we will read in legacy acoustics as exactly what the user chose in Fitting App
     * Meaning either Vent (used by Cathi, Sid) or Tubing (used by Mia, Liv)
     * Sidney 2.7: Vent. The FA2.7 doesn't provide the option to select tubing.
     * Sidney 2.6: Undefined, always inferred from the detection of the Vent acoustics.
     * Cathi 2.2:  Undefined always inferred from the HIPC read/written
     * Cathi 2.3:  Vent.
     * Mia 3.1:    Tubing, To Be inferred from the detection of tubing (not supported by detection)
     * Liv 1.3:    Tubing, To Be inferred from the detection of tubing (not supported by detection)
     */
    internal interface ILegacyAcousticsResolver
    {
        IReadOnlyDictionary<string, object> ResolveLegacyAcousticsReadFromChip(
            IReadOnlyDictionary<string, object> hipcConfiguration,
            InstrumentDetails detectedInstrument);

        IReadOnlyDictionary<string, object> ResolveLegacyAcousticsToWriteToChip(
            IReadOnlyDictionary<string, object> hipcConfiguration,
            InstrumentDetails hiidVersion,
            Guid deviceDataFittingId);
    }

    /// <summary>
    /// Converts between the chip's Undefined markers and the None values used in memory; reading
    /// and writing must stay inverse for round trips.
    /// </summary>
    internal class LegacyAcousticsResolver : ILegacyAcousticsResolver
    {
        private readonly ITransformationModelProvider transformationModelProvider;
        private const string VentKey = "HIPC.Vent";
        private const string TubingKey = "HIPC.Tubing";
        private const string VentUndefined = "HIPC.Vent.Undefined";
        private const string VentNone = "HIPC.Vent.None";
        private const string TubingNone = "HIPC.Tubing.None";
        private const string TubingUndefined = "HIPC.Tubing.Undefined";

        public LegacyAcousticsResolver(ITransformationModelProvider transformationModelProvider)
        {
            this.transformationModelProvider = transformationModelProvider;
        }

        public IReadOnlyDictionary<string, object> ResolveLegacyAcousticsReadFromChip(
            IReadOnlyDictionary<string, object> hipcConfiguration,
            InstrumentDetails detectedInstrument)
        {
            // Works on a copy so the caller's configuration is never changed.
            var readFromChip = new Dictionary<string, object>(hipcConfiguration);
            readFromChip.TryGetValue(VentKey, out var vent);

            if (vent?.ToString() == VentUndefined)
            {
                // SID (2.6) doesn't support HiipExportInfo2 so inference of vent type cannot use the HIPC keys of vent and tubing
                // However, hiid keys vent accoustics are available
                // since this is only for SID, we can derive favourable logic for SID here --> Vent .None if there is none available in Runtime Model
                // Also to make it more general, apply the logic to only Vent (until Podium4Cochlear) 
                if (detectedInstrument.GetFittingApplicationVersion() < new Version(4,0))
                {
                    var availableVents = transformationModelProvider.GetAvailableVents(readFromChip);
                    if (availableVents.Length == 1)
                    {
                        readFromChip[VentKey] = availableVents[0];
                    }
                    else
                    {
                        readFromChip[VentKey] = VentNone;
                    }
                }
                else
                {
                    readFromChip[VentKey] = VentNone;
                }
            }

            readFromChip.TryGetValue(TubingKey, out var tubing);

            // Tubing has no inference; Undefined on the chip always reads as None.
            if (tubing?.ToString() == TubingUndefined)
            {
                readFromChip[TubingKey] = TubingNone;
            }

            return readFromChip;
        }

        public IReadOnlyDictionary<string, object> ResolveLegacyAcousticsToWriteToChip(
            IReadOnlyDictionary<string, object> hipcConfiguration,
            InstrumentDetails detectedInstrument,
            Guid deviceDataFittingId)
        {
            var toWriteInChip = new Dictionary<string, object>(hipcConfiguration);
            toWriteInChip.TryGetValue(VentKey, out var vent);

            // None is stored on the chip as Undefined, mirroring the read path.
            if (vent?.ToString() == VentNone)
            {
                toWriteInChip[VentKey] = VentUndefined;
            }
            else if (detectedInstrument.GetFittingApplicationVersion() < new Version(4, 0) && detectedInstrument.GetFittingId() == deviceDataFittingId)
            {
                // SID (2.6) doesn't support HiipExportInfo2 so inference of vent type cannot use the HIPC keys of vent and tubing
                // However, hiid keys vent accoustics are available
                // since this is only for SID, we can derive favourable logic for SID here --> Vent .None if there is none available in Runtime Model
                // Also to make it more general, apply the logic to only Vent (until Podium4Cochlear) 

                var availableVents = transformationModelProvider.GetAvailableVents(toWriteInChip);
                if (availableVents.Length == 1)
                {
                    toWriteInChip[VentKey] = VentUndefined;
                }
            }

            toWriteInChip.TryGetValue(TubingKey, out var tubing);

            // Tubing None is written as Undefined so a read maps it back to None.
            if (tubing?.ToString() == TubingNone)
            {
                toWriteInChip[TubingKey] = TubingUndefined;
            }

            return toWriteInChip;
        }
    }
}
