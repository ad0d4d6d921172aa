/*
 * Builds the report's AutoFitPrintData for one side from the speechmapping print record stored on
 * the clinical patient. Build copies the record's fields, takes the adjustment type from the
 * record's manual-trimming flag, and filters the record's REM feature list through the provider
 * passed to the base constructor. A missing record logs an error and yields null.
 */
using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal class AutoFitPrintDataSpeechmappingBuilder : AutoFitPrintDataBuilder, ILoggable
    {
        public ILogging Logging { get; private set; }

        public AutoFitPrintDataSpeechmappingBuilder(ILogging logging, IRemFeaturesProvider remFeaturesProvider)
            : base(remFeaturesProvider)
        {
            Logging = logging;
        }

        public override AutoFitPrintData Build(SessionData sessionData, StrictSide side)
        {
            ClinicalPatient patient = sessionData.ClientData.ClinicalPatient;
            // A null patient and a missing record for this side both end here with a null result.
            SpeechmappingPrintData printData = patient?.SpeechmappingPrintData?.Value(side);
            if (printData == null)
            {
                this.Log().Error(string.Format(CultureInfo.InvariantCulture,
                    "AutoFit print data is null for activitySide {0}", side));
                return null;
            }

            // Unlike the insertion-gain path, no REUG date or signal type is set, the rationale
            // object is taken as stored, and SII measurements are copied through PrintDataHelper.
            return new AutoFitPrintData()
            {
                AidedMeasurementDate = printData.AidedMeasurementDate,
                ReagMeasurementSignalType = printData.AidedSignalType,
                MeasurementSystemName = printData.MeasurementSystem,
                AdjustmentType = IsManualTrimmingDone(sessionData, side)
                    ? AutoFitAdjustmentType.Manual
                    : AutoFitAdjustmentType.Automatic,
                Rationale = printData.Rationale,
                Program = printData.Program,
                SerialNumber = printData.SerialNumber,
                ReceiverSerialNumber = printData.ReceiverSerialNumber,
                IsSmartSpeakerModuleSupported = printData.IsSmartSpeakerModuleSupported,
                FamilyName = printData.FamilyName,
                Style = printData.Style,
                FittingLevel = printData.FittingLevel,
                BatterySize = printData.BatterySize,
                RemFeatures = GetRemFeatures(printData),
                AutoFitRationale = printData.AutoFitRationale,
                AcousticOptions = CopyAcoustics(printData.AcousticOptions).ToArray(),
                WireLength = printData.WireLength,
                SiiMeasurements = PrintDataHelper.CopySiiMeasurements(printData.SiiMeasurements),
                IsCustom = printData.IsCustom,
                SupportedNoiseSuppression = printData.SupportedNoiseSuppression,
                IsDemoFlexInstrument = printData.IsDemoFlexInstrument
            };
        }

        /// <summary>
        /// Null-safe re-read of the same record's trimming flag; any missing link counts as
        /// automatic adjustment.
        /// </summary>
        private bool IsManualTrimmingDone(SessionData sessionData, StrictSide side)
        {
            return sessionData?.ClientData?.ClinicalPatient?.SpeechmappingPrintData?.Value(side)?.IsManualTrimmingDone ?? false;
        }

        private AutoFitReportRemFeature[] GetRemFeatures(SpeechmappingPrintData printData)
        {
            // Only features the provider reports as available are kept, so a non-empty list can
            // still yield an empty array.
            if (printData.AutoFitRemFeatures != null && printData.AutoFitRemFeatures.Length > 0)
            {
                return printData.AutoFitRemFeatures
                    .Where(x => remFeaturesProvider.IsRemFeatureAvailable(x.Name, x.Value))
                    .Select(f => new AutoFitReportRemFeature() { Id = f.Name, Value = f.Value })
                    .ToArray();
            }

            // With no feature list there is no fallback to separate settings, and an empty array
            // is returned, never null.
            this.Log().Warn(string.Format(CultureInfo.InvariantCulture,
                "AutoFitRemFeatures array is empty in SpeechmappingPrintData"));
            return Array.Empty<AutoFitReportRemFeature>();
        }
    }
}
