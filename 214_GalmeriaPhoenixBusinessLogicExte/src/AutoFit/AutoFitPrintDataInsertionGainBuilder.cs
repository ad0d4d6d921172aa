/*
 * Turns the insertion-gain print data stored on the clinical patient for one side into the
 * AutoFitPrintData used by the report. Build reads that side's stored record and copies its fields
 * across. It fills two derived values: the adjustment type, from the manual-measurement flag on
 * the same record, and the REM features, through GetRemFeatures. GetRemFeatures prefers the
 * record's feature list, filtered by the REM features provider passed to the base constructor, and
 * otherwise falls back to four separate REM setting strings. Missing data is logged rather than
 * thrown, with a warning for each absent setting and an error when nothing usable is found.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal class AutoFitPrintDataInsertionGainBuilder : AutoFitPrintDataBuilder, ILoggable
    {
        /// <summary>
        /// Set once in the constructor; the error and warning messages below are written through
        /// this.Log().
        /// </summary>
        public ILogging Logging { get; private set; }

        public AutoFitPrintDataInsertionGainBuilder(ILogging logging, IRemFeaturesProvider remFeaturesProvider)
            : base(remFeaturesProvider)
        {
            Logging = logging;
        }

        public override AutoFitPrintData Build(SessionData sessionData, StrictSide side)
        {
            ClinicalPatient patient = sessionData.ClientData.ClinicalPatient;
            // A null patient and a missing print record for this side both end the build with an
            // error log and a null result, so callers must handle null.
            BusinessLogic.AutoFitPrintData printData = patient?.AutoFitPrintData?.Value(side);
            if (printData == null)
            {
                this.Log().Error(string.Format(CultureInfo.InvariantCulture,
                    "AutoFit print data is null for activitySide {0}", side));
                return null;
            }

            // The aided measurement date comes from the patient's real-ear data rather than from
            // the print record, and stays null when that side has none. The rationale name is also
            // wrapped in an AutoFitRationale marked as bundled, and the copied acoustic options
            // are materialized to an array.
            AutoFitPrintData autoFitPrintData = new AutoFitPrintData()
            {
                ReugMeasurementDate = printData.REUGDate,
                AidedMeasurementDate = patient?.RealEarData?.Value(side)?.REAGModificationDate,
                ReugMeasurementSignalType = printData.ReugSignalType,
                ReagMeasurementSignalType = printData.REAGSignalType,
                MeasurementSystemName = printData.MeasurementSystem,
                AdjustmentType = IsManualMeasurementSelected(sessionData, side)
                    ? AutoFitAdjustmentType.Manual
                    : AutoFitAdjustmentType.Automatic,
                Rationale = printData.Rationale,
                Program = printData.Program,
                SerialNumber = printData.SerialNumber,
                IsSmartSpeakerModuleSupported = printData.IsSmartSpeakerModuleSupported,
                ReceiverSerialNumber = printData.ReceiverSerialNumber,
                FamilyName = printData.FamilyName,
                Style = printData.Style,
                FittingLevel = printData.FittingLevel,
                BatterySize = printData.BatterySize,
                RemFeatures = GetRemFeatures(printData),
                AutoFitRationale = new AutoFitRationale()
                {
                    Name = printData.Rationale,
                    Source = AutoFitTargetSource.Bundled
                },
                AcousticOptions = CopyAcoustics(printData.AcousticOptions).ToArray(),
                WireLength = printData.WireLength,
                IsCustom = printData.IsCustom,
                SupportedNoiseSuppression = printData.SupportedNoiseSuppression,
                IsDemoFlexInstrument = printData.IsDemoFlexInstrument
            };
            return autoFitPrintData;
        }

        /// <summary>
        /// Re-reads the same side's print record through a null-safe chain, so any missing link
        /// gives false and the adjustment type becomes Automatic.
        /// </summary>
        private bool IsManualMeasurementSelected(SessionData sessionData, StrictSide side)
        {
            return sessionData?.ClientData?.ClinicalPatient?.AutoFitPrintData?.Value(side)?.IsManualMeasurementSelected ?? false;
        }

        /// <summary>
        /// Returns the features to print, or null when the record carries none in either form.
        /// Example: with an empty feature list and only the simple noise reduction and beam former
        /// settings filled, the result has two entries and warnings are logged for the complex
        /// noise reduction and anti-feedback settings.
        /// </summary>
        private AutoFitReportRemFeature[] GetRemFeatures(BusinessLogic.AutoFitPrintData printData)
        {
            // A non-empty feature list wins and the separate settings are ignored; entries the
            // provider reports as unavailable are dropped, so the result can be an empty array
            // rather than null.
            if (printData.AutoFitRemFeatures != null && printData.AutoFitRemFeatures.Length > 0)
            {
                return printData.AutoFitRemFeatures
                    .Where(x => remFeaturesProvider.IsRemFeatureAvailable(x.Name, x.Value))
                    .Select(f => new AutoFitReportRemFeature() { Id = f.Name, Value = f.Value })
                    .ToArray();
            }

            this.Log().Warn(string.Format(CultureInfo.InvariantCulture,
                                     "AutoFitRemFeatures array is empty in AutoFitPrintData"));

            // Fallback: each non-empty setting adds one feature under a fixed id, in this order,
            // while an empty or null setting only logs a warning.
            var remFeaturesInfo = new List<AutoFitReportRemFeature>();
            if (!string.IsNullOrEmpty(printData.RemSettingNoiseReductionSimple))
            {
                remFeaturesInfo.Add(new AutoFitReportRemFeature
                {
                    Id = "RemNoiseReductionAttenuationInSimple",
                    Value = printData.RemSettingNoiseReductionSimple
                });
            }
            else this.Log().Warn(string.Format(CultureInfo.InvariantCulture, "NoiseReductionSimple is missed in AutoFitPrintData"));

            if (!string.IsNullOrEmpty(printData.RemSettingNoiseReductionComplex))
            {
                remFeaturesInfo.Add(new AutoFitReportRemFeature
                {
                    Id = "RemNoiseReductionAttenuationInComplex",
                    Value = printData.RemSettingNoiseReductionComplex
                });
            }
            else this.Log().Warn(string.Format(CultureInfo.InvariantCulture, "NoiseReductionComplex is missed in AutoFitPrintData"));

            if (!string.IsNullOrEmpty(printData.RemSettingBeamFormerPattern))
            {
                remFeaturesInfo.Add(new AutoFitReportRemFeature
                {
                    Id = "RemBeamFormerPattern",
                    Value = printData.RemSettingBeamFormerPattern
                });
            }
            else this.Log().Warn(string.Format(CultureInfo.InvariantCulture, "BeamFormerPattern is missed in AutoFitPrintData"));

            if (!string.IsNullOrEmpty(printData.RemSettingAntiFeedbackSystem))
            {
                remFeaturesInfo.Add(new AutoFitReportRemFeature
                {
                    Id = "REMAntiFeedbackOn",
                    Value = printData.RemSettingAntiFeedbackSystem
                });
            }
            else this.Log().Warn(string.Format(CultureInfo.InvariantCulture, "AntiFeedbackSystem is missed in AutoFitPrintData"));

            // Null, not an empty array, signals that no REM feature information exists at all.
            if (remFeaturesInfo.Count > 0)
                return remFeaturesInfo.ToArray();

            this.Log().Error(string.Format(CultureInfo.InvariantCulture,
                "Information about REM features state is missed in AutoFitPrintData"));
            return null;
        }
    }
}
