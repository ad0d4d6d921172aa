/*
 * Structural equality for the nested record types stored in session data. Each private
 * AreEqualCore overload compares two instances of one type member by member and returns true only
 * when every listed member matches. Each overload first settles nulls, then joins its comparisons
 * with &&, so the first mismatch ends the walk. Members that are themselves records, arrays or
 * side pairs go to the overload matching their declared type, so one call on a top-level record
 * descends through its whole object graph. Overloads are chosen at compile time from static
 * argument types, except in the three base-type overloads, which branch on the exact runtime type
 * and throw for types they do not list.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic;

public static partial class SessionDataComparison
{
    /// <summary>
    /// Compares two auto-fit print records across every member in the chain below. A member left
    /// out of the chain is ignored, so two records that differ only there still compare equal.
    /// Scalar members such as signal types, input levels, dates, flags and instrument identifiers
    /// use ==. Targets, measurements, calibration, unaided and adjustment data, manual data and
    /// acoustic options go through the overload for their own type. Because &amp;&amp; stops at the
    /// first false, a REAGSignalType mismatch returns false before any nested measurement is
    /// visited.
    /// </summary>
    private static bool AreEqualCore(AutoFitPrintData x, AutoFitPrintData y)
    {
        // ReferenceEquals on a pair with a null returns true only when both are null. So (null,
        // null) is equal and (null, record) is not, and the member reads below never dereference
        // null. Every other overload starts with the same guard.
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.REAGSignalType == y.REAGSignalType
            && x.REAGInputLevelLow == y.REAGInputLevelLow
            && x.REAGInputLevel == y.REAGInputLevel
            && x.REAGInputLevelHigh == y.REAGInputLevelHigh
            && x.REAGManualInputLevelLow == y.REAGManualInputLevelLow
            && x.REAGManualInputLevel == y.REAGManualInputLevel
            && x.REAGManualInputLevelHigh == y.REAGManualInputLevelHigh
            && x.MeasurementSystem == y.MeasurementSystem
            && AreEqualCore(x.REAGTarget, y.REAGTarget)
            && AreEqualCore(x.REAGTargetHigh, y.REAGTargetHigh)
            && AreEqualCore(x.REAGTargetLow, y.REAGTargetLow)
            && AreEqualCore(x.REAGMeasuredInput, y.REAGMeasuredInput)
            && AreEqualCore(x.REAGMeasuredOutput, y.REAGMeasuredOutput)
            && AreEqualCore(x.REAGMeasuredHighInput, y.REAGMeasuredHighInput)
            && AreEqualCore(x.REAGMeasuredHighOutput, y.REAGMeasuredHighOutput)
            && AreEqualCore(x.REAGMeasuredLowInput, y.REAGMeasuredLowInput)
            && AreEqualCore(x.REAGMeasuredLowOutput, y.REAGMeasuredLowOutput)
            && AreEqualCore(x.REAGManualMeasuredLowInput, y.REAGManualMeasuredLowInput)
            && AreEqualCore(x.REAGManualMeasuredLowOutput, y.REAGManualMeasuredLowOutput)
            && AreEqualCore(x.REAGManualMeasuredInput, y.REAGManualMeasuredInput)
            && AreEqualCore(x.REAGManualMeasuredOutput, y.REAGManualMeasuredOutput)
            && AreEqualCore(x.REAGManualMeasuredHighInput, y.REAGManualMeasuredHighInput)
            && AreEqualCore(x.REAGManualMeasuredHighOutput, y.REAGManualMeasuredHighOutput)
            && x.IsManualMeasurementSelected == y.IsManualMeasurementSelected
            && x.IsManualMeasurementDone == y.IsManualMeasurementDone
            && x.GraphResponseType == y.GraphResponseType
            && AreEqualCore(x.REAGTargetResponse, y.REAGTargetResponse)
            && AreEqualCore(x.REAGTargetResponseHigh, y.REAGTargetResponseHigh)
            && AreEqualCore(x.REAGTargetResponseLow, y.REAGTargetResponseLow)
            && x.Rationale == y.Rationale
            && x.Program == y.Program
            && x.RemSettingAntiFeedbackSystem == y.RemSettingAntiFeedbackSystem
            && x.RemSettingBeamFormerPattern == y.RemSettingBeamFormerPattern
            && x.RemSettingNoiseReductionSimple == y.RemSettingNoiseReductionSimple
            && x.RemSettingNoiseReductionComplex == y.RemSettingNoiseReductionComplex
            && AreEqualCore(x.AutoFitRemFeatures, y.AutoFitRemFeatures)
            && x.SerialNumber == y.SerialNumber
            && x.ReceiverSerialNumber == y.ReceiverSerialNumber
            && x.FamilyName == y.FamilyName
            && x.Style == y.Style
            && x.FittingLevel == y.FittingLevel
            && x.BatterySize == y.BatterySize
            && AreEqualCore(x.REUGMeasurement, y.REUGMeasurement)
            && x.REUGDate == y.REUGDate
            && x.ReugSignalType == y.ReugSignalType
            && AreEqualCore(x.TubeCalibration, y.TubeCalibration)
            && AreEqualCore(x.Unaided, y.Unaided)
            && AreEqualCore(x.BeforeAdjustment, y.BeforeAdjustment)
            && AreEqualCore(x.AfterAdjustment, y.AfterAdjustment)
            && AreEqualCore(x.Manual, y.Manual)
            && AreEqualCore(x.AcousticOptions, y.AcousticOptions)
            && x.WireLength == y.WireLength
            && x.IsSmartSpeakerModuleSupported == y.IsSmartSpeakerModuleSupported
            && x.IsCustom == y.IsCustom
            && x.SupportedNoiseSuppression == y.SupportedNoiseSuppression
            && x.IsDemoFlexInstrument == y.IsDemoFlexInstrument;
    }

    /// <summary>
    /// A side pair is equal only when its Left values match and then its Right values match; Right
    /// is not examined once Left differs. The per-side overload treats two null sides as equal, so
    /// pairs with matching empty sides compare equal.
    /// </summary>
    private static bool AreEqualCore(Sideable<Audiogram> x, Sideable<Audiogram> y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(x.Left, y.Left)
            && AreEqualCore(x.Right, y.Right);
    }

    private static bool AreEqualCore(Sideable<InstrumentPrintData> x, Sideable<InstrumentPrintData> y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(x.Left, y.Left)
            && AreEqualCore(x.Right, y.Right);
    }

    /// <summary>
    /// Same left-then-right rule as the other side pairs, with each side's array handed to the
    /// overload for that array type.
    /// </summary>
    private static bool AreEqualCore(Sideable<StringProperty[]> x, Sideable<StringProperty[]> y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(x.Left, y.Left)
            && AreEqualCore(x.Right, y.Right);
    }

    private static bool AreEqualCore(Sideable<PrintRemFeature[]> x, Sideable<PrintRemFeature[]> y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(x.Left, y.Left)
            && AreEqualCore(x.Right, y.Right);
    }

    private static bool AreEqualCore(Sideable<VerifitMeasurementSetup> x, Sideable<VerifitMeasurementSetup> y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(x.Left, y.Left)
            && AreEqualCore(x.Right, y.Right);
    }

    private static bool AreEqualCore(Sideable<VerifitRECD> x, Sideable<VerifitRECD> y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(x.Left, y.Left)
            && AreEqualCore(x.Right, y.Right);
    }

    /// <summary>
    /// Last of the side-pair overloads. Every one of them differs only in the element type passed
    /// down to the per-side comparison.
    /// </summary>
    private static bool AreEqualCore(Sideable<VerifitSpectrum[]> x, Sideable<VerifitSpectrum[]> y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(x.Left, y.Left)
            && AreEqualCore(x.Right, y.Right);
    }

    /// <summary>
    /// Compares speech-mapping print data member by member. It shares the instrument members
    /// (serial numbers, family, style, fitting level, battery, wire length) with the auto-fit
    /// record, and adds aided and SII measurements, the trimming flag and the auto-fit rationale.
    /// ToRemove takes part too, so two records that differ only in that flag are unequal.
    /// </summary>
    private static bool AreEqualCore(SpeechmappingPrintData x, SpeechmappingPrintData y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.IsManualTrimmingDone == y.IsManualTrimmingDone
            && x.MeasurementSystem == y.MeasurementSystem
            && x.GraphResponseType == y.GraphResponseType
            && x.Rationale == y.Rationale
            && x.Program == y.Program
            && AreEqualCore(x.AutoFitRemFeatures, y.AutoFitRemFeatures)
            && x.SerialNumber == y.SerialNumber
            && x.ReceiverSerialNumber == y.ReceiverSerialNumber
            && x.FamilyName == y.FamilyName
            && x.Style == y.Style
            && x.FittingLevel == y.FittingLevel
            && x.BatterySize == y.BatterySize
            && AreEqualCore(x.AidedMeasurements, y.AidedMeasurements)
            && x.AidedSignalType == y.AidedSignalType
            && x.AidedMeasurementDate == y.AidedMeasurementDate
            && x.ToRemove == y.ToRemove
            && AreEqualCore(x.AutoFitRationale, y.AutoFitRationale)
            && AreEqualCore(x.AcousticOptions, y.AcousticOptions)
            && x.WireLength == y.WireLength
            && x.IsSmartSpeakerModuleSupported == y.IsSmartSpeakerModuleSupported
            && x.IsCustom == y.IsCustom
            && AreEqualCore(x.SiiMeasurements, y.SiiMeasurements)
            && x.SupportedNoiseSuppression == y.SupportedNoiseSuppression
            && x.IsDemoFlexInstrument == y.IsDemoFlexInstrument;
    }

    /// <summary>
    /// Dispatches on the exact runtime type, so objects of different runtime types are never equal,
    /// even when their consent values match. A ConversationActivityConsent pair goes to its own
    /// overload. A pair whose runtime type is ClientConsentBase itself compares only ConsentGiven
    /// and ConsentChanged. Any other derived type throws ArgumentException, and the message names
    /// both types.
    /// </summary>
    private static bool AreEqualCore(ClientConsentBase x, ClientConsentBase y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        var xType = x.GetType();
        var yType = y.GetType();
        // Confirming that both sides share one runtime type before the casts below means both
        // casts always succeed.
        if (xType != yType) return false;
        if (xType == typeof(ConversationActivityConsent)) return AreEqualCore((ConversationActivityConsent)x, (ConversationActivityConsent)y);
        // typeof equality matches exact types only. A class derived from
        // ConversationActivityConsent therefore reaches this line and throws, rather than being
        // compared as its parent.
        if (xType != typeof(ClientConsentBase)) throw new ArgumentException($"Unsupported '{nameof(Galmeria)}.{nameof(Phoenix)}.{nameof(BusinessLogic)}.{nameof(ClientConsentBase)}' types for comparison.{nameof(x)} = '{xType}' and {nameof(y)} = '{yType}'", nameof(x));
        return x.ConsentGiven == y.ConsentGiven
            && x.ConsentChanged == y.ConsentChanged;
    }

    /// <summary>
    /// Elements holds nested questionnaire elements, so the comparison recurses down the whole
    /// element tree. Questions and Elements are compared through the overloads matching their
    /// declared types, after the scalar Id, Key and IsEnabled checks.
    /// </summary>
    private static bool AreEqualCore(QuestionnaireElement x, QuestionnaireElement y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Id == y.Id
            && x.Key == y.Key
            && x.IsEnabled == y.IsEnabled
            && AreEqualCore(x.Questions, y.Questions)
            && AreEqualCore(x.Elements, y.Elements);
    }

    /// <summary>
    /// Two replacement records are equal when date, side and both serial numbers match; no other
    /// member takes part.
    /// </summary>
    private static bool AreEqualCore(BatteryReplacement x, BatteryReplacement y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Date == y.Date
            && x.Side == y.Side
            && x.InstrumentSerialNumber == y.InstrumentSerialNumber
            && x.BatterySerialNumber == y.BatterySerialNumber;
    }

    /// <summary>
    /// Uses == rather than ReferenceEquals for the null test. If BlePairedDevice defines its own
    /// equality operator, that operator decides the null case; otherwise the result matches the
    /// other overloads.
    /// </summary>
    private static bool AreEqualCore(BlePairedDevice x, BlePairedDevice y)
    {
        if (x == null || y == null) return x == y;
        return x.DeviceType == y.DeviceType
            && x.BluetoothAddress == y.BluetoothAddress
            && x.Index == y.Index
            && x.Side == y.Side;
    }

    /// <summary>
    /// Compares the three averages directly with ==, and the two advice-id collections through the
    /// overload for their declared type.
    /// </summary>
    private static bool AreEqualCore(MemoryDataManager.Summary x, MemoryDataManager.Summary y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.AverageProgramUsageTime == y.AverageProgramUsageTime
            && AreEqualCore(x.ProgramUsageAdviceIds, y.ProgramUsageAdviceIds)
            && x.AverageVolumeControlUsage == y.AverageVolumeControlUsage
            && AreEqualCore(x.VolumeControlUsageAdviceIds, y.VolumeControlUsageAdviceIds)
            && x.AverageWearingTime == y.AverageWearingTime;
    }

    /// <summary>
    /// Both averages and the wear time use ==. The program, time and accessories distributions each
    /// go through the overload for their declared type.
    /// </summary>
    private static bool AreEqualCore(MemoryDataManager.UsageLogging x, MemoryDataManager.UsageLogging y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.AverageProgramUsageTime == y.AverageProgramUsageTime
            && x.AverageAccessoriesUsageTime == y.AverageAccessoriesUsageTime
            && AreEqualCore(x.ProgramUseDistribution, y.ProgramUseDistribution)
            && AreEqualCore(x.TimeUseDistribution, y.TimeUseDistribution)
            && AreEqualCore(x.AccessoriesUseDistribution, y.AccessoriesUseDistribution)
            && x.AverageWearTime == y.AverageWearTime;
    }

    /// <summary>
    /// All nine counters must match: environment, full-speech and speech-in-environment values for
    /// the simple, moderate and complex environments, three groups of three.
    /// </summary>
    private static bool AreEqualCore(MemoryDataManager.ConversationTracking x, MemoryDataManager.ConversationTracking y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.SimpleEnv == y.SimpleEnv
            && x.ModerateEnv == y.ModerateEnv
            && x.ComplexEnv == y.ComplexEnv
            && x.SimpleSpeechFull == y.SimpleSpeechFull
            && x.ModerateSpeechFull == y.ModerateSpeechFull
            && x.ComplexSpeechFull == y.ComplexSpeechFull
            && x.SimpleSpeechEnv == y.SimpleSpeechEnv
            && x.ModerateSpeechEnv == y.ModerateSpeechEnv
            && x.ComplexSpeechEnv == y.ComplexSpeechEnv;
    }

    /// <summary>
    /// Only the six directionality and noise-reduction preferences decide equality.
    /// </summary>
    private static bool AreEqualCore(PediatricGenerationDependentPreferences x, PediatricGenerationDependentPreferences y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Directionality == y.Directionality
            && x.DirectionalityLevel == y.DirectionalityLevel
            && x.DirectionalityOpenSoundNavigator == y.DirectionalityOpenSoundNavigator
            && x.NoiseReduction == y.NoiseReduction
            && x.NoiseReductionAtLowExternalSoundLevel == y.NoiseReductionAtLowExternalSoundLevel
            && x.NoiseReductionAtHighExternalSoundLevel == y.NoiseReductionAtHighExternalSoundLevel;
    }

    /// <summary>
    /// Uses the same exact-type dispatch as the consent overload, across the twelve concrete data
    /// object types listed below. Each branch casts both sides and calls that type's overload.
    /// Because the runtime types were checked to be identical first, a data object of one type
    /// never equals one of another type. A runtime type not in the list throws ArgumentException,
    /// so each new implementation needs a branch here before it can be compared.
    /// </summary>
    private static bool AreEqualCore(IGenericDataObject x, IGenericDataObject y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        var xType = x.GetType();
        var yType = y.GetType();
        if (xType != yType) return false;
        if (xType == typeof(AudibleContrastThresholdData)) return AreEqualCore((AudibleContrastThresholdData)x, (AudibleContrastThresholdData)y);
        if (xType == typeof(ConnectSession)) return AreEqualCore((ConnectSession)x, (ConnectSession)y);
        if (xType == typeof(ConversationTrackingDataObject)) return AreEqualCore((ConversationTrackingDataObject)x, (ConversationTrackingDataObject)y);
        if (xType == typeof(CoreDumpInstrumentInfo)) return AreEqualCore((CoreDumpInstrumentInfo)x, (CoreDumpInstrumentInfo)y);
        if (xType == typeof(CoreDumpReadingStatus)) return AreEqualCore((CoreDumpReadingStatus)x, (CoreDumpReadingStatus)y);
        if (xType == typeof(FeedbackLimitHIData)) return AreEqualCore((FeedbackLimitHIData)x, (FeedbackLimitHIData)y);
        if (xType == typeof(FeedbackLimitProgramData)) return AreEqualCore((FeedbackLimitProgramData)x, (FeedbackLimitProgramData)y);
        if (xType == typeof(FeedbackMeasurementHIData)) return AreEqualCore((FeedbackMeasurementHIData)x, (FeedbackMeasurementHIData)y);
        if (xType == typeof(PreviousSessionData)) return AreEqualCore((PreviousSessionData)x, (PreviousSessionData)y);
        if (xType == typeof(VerifitTemporaryData)) return AreEqualCore((VerifitTemporaryData)x, (VerifitTemporaryData)y);
        if (xType == typeof(AutoFitGraphData)) return AreEqualCore((AutoFitGraphData)x, (AutoFitGraphData)y);
        if (xType == typeof(SpokenNotificationSettingsData)) return AreEqualCore((SpokenNotificationSettingsData)x, (SpokenNotificationSettingsData)y);
        if (xType != typeof(IGenericDataObject)) throw new ArgumentException($"Unsupported '{nameof(Galmeria)}.{nameof(Phoenix)}.{nameof(BusinessLogic)}.{nameof(IGenericDataObject)}' types for comparison.{nameof(x)} = '{xType}' and {nameof(y)} = '{yType}'", nameof(x));
        return true;
    }

    /// <summary>
    /// The program must match, then GainsBlocked and Frequencies are each compared through their
    /// own overload.
    /// </summary>
    private static bool AreEqualCore(ProgramGainsBlocked x, ProgramGainsBlocked y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Program == y.Program
            && AreEqualCore(x.GainsBlocked, y.GainsBlocked)
            && AreEqualCore(x.Frequencies, y.Frequencies);
    }

    /// <summary>
    /// Key uses ==, and Value goes through the overload for its declared type.
    /// </summary>
    private static bool AreEqualCore(EusEntry x, EusEntry y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Key == y.Key
            && AreEqualCore(x.Value, y.Value);
    }

    /// <summary>
    /// Program and the availability flag use ==. Rationale, ProgramTemplate and Values go through
    /// the overloads for their declared types.
    /// </summary>
    private static bool AreEqualCore(SoundEqualizerData x, SoundEqualizerData y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Program == y.Program
            && AreEqualCore(x.Rationale, y.Rationale)
            && AreEqualCore(x.ProgramTemplate, y.ProgramTemplate)
            && AreEqualCore(x.Values, y.Values)
            && x.IsEqualizerAvailable == y.IsEqualizerAvailable;
    }

    /// <summary>
    /// The casts to Spectrum read Frequencies and Values as declared on Spectrum. That yields
    /// different members than Audiogram's own only if Audiogram hides them. MeasurementPointTags is
    /// then compared through its overload.
    /// </summary>
    private static bool AreEqualCore(Audiogram x, Audiogram y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(((Spectrum)x).Frequencies, ((Spectrum)y).Frequencies)
            && AreEqualCore(((Spectrum)x).Values, ((Spectrum)y).Values)
            && AreEqualCore(x.MeasurementPointTags, y.MeasurementPointTags);
    }

    private static bool AreEqualCore(AcousticsConfiguration x, AcousticsConfiguration y)
    {
        // Like the paired-device overload, this null test uses ==, so any equality operator
        // defined on AcousticsConfiguration decides the null case.
        if (x == null || y == null) return x == y;
        return AreEqualCore(x.AcousticOptions, y.AcousticOptions)
            && x.AcousticsVerified == y.AcousticsVerified;
    }

    /// <summary>
    /// Source, earpiece and RECD type are compared first, so the spectrum comparison runs only when
    /// all three match.
    /// </summary>
    private static bool AreEqualCore(VerifitRECD x, VerifitRECD y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Source == y.Source
            && x.Earpiece == y.Earpiece
            && x.RecdType == y.RecdType
            && AreEqualCore(x.Spectrum, y.Spectrum);
    }

    /// <summary>
    /// Thirteen instrument members decide equality, all compared with == and none through another
    /// overload.
    /// </summary>
    private static bool AreEqualCore(InstrumentPrintData x, InstrumentPrintData y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.SerialNumber == y.SerialNumber
            && x.IsSmartSpeakerModuleSupported == y.IsSmartSpeakerModuleSupported
            && x.ReceiverSerialNumber == y.ReceiverSerialNumber
            && x.BatterySize == y.BatterySize
            && x.WireLength == y.WireLength
            && x.FittingSoftwareRationale == y.FittingSoftwareRationale
            && x.Style == y.Style
            && x.FittingLevel == y.FittingLevel
            && x.FamilyName == y.FamilyName
            && x.ProgramTemplateName == y.ProgramTemplateName
            && x.IsCustom == y.IsCustom
            && x.SupportedNoiseSuppression == y.SupportedNoiseSuppression
            && x.IsDemoFlexInstrument == y.IsDemoFlexInstrument;
    }

    /// <summary>
    /// Input-level key, slot and side must match before the measurements are compared through their
    /// overload.
    /// </summary>
    private static bool AreEqualCore(VerifitMeasurementResult x, VerifitMeasurementResult y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.InputLevelKey == y.InputLevelKey
            && x.Slot == y.Slot
            && x.Side == y.Side
            && AreEqualCore(x.Measurements, y.Measurements);
    }

    /// <summary>
    /// Only the five setup members take part: date, signal, REM system rationale, measurement
    /// system and Verifit mode.
    /// </summary>
    private static bool AreEqualCore(VerifitMeasurementSetup x, VerifitMeasurementSetup y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.MeasurementDate == y.MeasurementDate
            && x.MeasurementSignal == y.MeasurementSignal
            && x.RemSystemRationale == y.RemSystemRationale
            && x.MeasurementSystem == y.MeasurementSystem
            && x.VerifitMode == y.VerifitMode;
    }

    /// <summary>
    /// An auto-fit rationale is identified by its name and source alone.
    /// </summary>
    private static bool AreEqualCore(AutoFitRationale x, AutoFitRationale y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Name == y.Name
            && x.Source == y.Source;
    }

    /// <summary>
    /// Index is part of equality, so the same need stored at another position compares unequal.
    /// </summary>
    private static bool AreEqualCore(WorksheetNeed x, WorksheetNeed y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Index == y.Index
            && x.Description == y.Description
            && x.Priority == y.Priority
            && x.Category == y.Category
            && x.Change == y.Change
            && x.Ability == y.Ability;
    }

    /// <summary>
    /// Dispatches on the exact runtime type to one of fourteen property overloads. Two properties
    /// of different kinds, such as a StringProperty and an IntProperty sharing one Name, are
    /// unequal. Only an instance whose runtime type is PropertyBase itself is compared by Name
    /// alone; any other unlisted type throws ArgumentException.
    /// </summary>
    private static bool AreEqualCore(PropertyBase x, PropertyBase y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        var xType = x.GetType();
        var yType = y.GetType();
        if (xType != yType) return false;
        if (xType == typeof(DictionaryProperty)) return AreEqualCore((DictionaryProperty)x, (DictionaryProperty)y);
        if (xType == typeof(StringProperty)) return AreEqualCore((StringProperty)x, (StringProperty)y);
        if (xType == typeof(BooleanProperty)) return AreEqualCore((BooleanProperty)x, (BooleanProperty)y);
        if (xType == typeof(DateTimeProperty)) return AreEqualCore((DateTimeProperty)x, (DateTimeProperty)y);
        if (xType == typeof(DoubleProperty)) return AreEqualCore((DoubleProperty)x, (DoubleProperty)y);
        if (xType == typeof(IntProperty)) return AreEqualCore((IntProperty)x, (IntProperty)y);
        if (xType == typeof(MatrixDoubleProperty)) return AreEqualCore((MatrixDoubleProperty)x, (MatrixDoubleProperty)y);
        if (xType == typeof(MatrixIntProperty)) return AreEqualCore((MatrixIntProperty)x, (MatrixIntProperty)y);
        if (xType == typeof(SpectrumProperty)) return AreEqualCore((SpectrumProperty)x, (SpectrumProperty)y);
        if (xType == typeof(UIntProperty)) return AreEqualCore((UIntProperty)x, (UIntProperty)y);
        if (xType == typeof(VectorDoubleProperty)) return AreEqualCore((VectorDoubleProperty)x, (VectorDoubleProperty)y);
        if (xType == typeof(VectorIntProperty)) return AreEqualCore((VectorIntProperty)x, (VectorIntProperty)y);
        if (xType == typeof(VectorStringProperty)) return AreEqualCore((VectorStringProperty)x, (VectorStringProperty)y);
        if (xType == typeof(VersionProperty)) return AreEqualCore((VersionProperty)x, (VersionProperty)y);
        if (xType != typeof(PropertyBase)) throw new ArgumentException($"Unsupported '{nameof(Galmeria)}.{nameof(Phoenix)}.{nameof(PropertyBase)}' types for comparison.{nameof(x)} = '{xType}' and {nameof(y)} = '{yType}'", nameof(x));
        return x.Name == y.Name;
    }

    /// <summary>
    /// Free-text fields such as the comment, the label and the client explanation take part, so
    /// editing only a comment makes two setups unequal.
    /// </summary>
    private static bool AreEqualCore(ProgramSetup x, ProgramSetup y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.ProgramComment == y.ProgramComment
            && x.ProgramId == y.ProgramId
            && x.ProgramLabel == y.ProgramLabel
            && x.IsProgramLabelDefault == y.IsProgramLabelDefault
            && x.ProgramTemplate == y.ProgramTemplate
            && x.RationaleName == y.RationaleName
            && x.ProgramAdditionalExplanationForClient == y.ProgramAdditionalExplanationForClient;
    }

    /// <summary>
    /// Slot, template and rationale name identify a logged program.
    /// </summary>
    private static bool AreEqualCore(MemoryDataManager.LoggingProgram x, MemoryDataManager.LoggingProgram y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.ProgramSlot == y.ProgramSlot
            && x.ProgramTemplate == y.ProgramTemplate
            && x.RationaleName == y.RationaleName;
    }

    /// <summary>
    /// Equality rests only on AverageVolumeControlSetting, compared through the overload for its
    /// declared type.
    /// </summary>
    private static bool AreEqualCore(MemoryDataManager.VolumeControlLogging x, MemoryDataManager.VolumeControlLogging y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(x.AverageVolumeControlSetting, y.AverageVolumeControlSetting);
    }

    /// <summary>
    /// The four ProdRegs overloads share one pattern. Name uses ==, Locator goes through its
    /// overload, and Value uses == for single values or an overload for vector and matrix values.
    /// </summary>
    private static bool AreEqualCore(DoubleProdRegs x, DoubleProdRegs y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Name == y.Name
            && AreEqualCore(x.Locator, y.Locator)
            && x.Value == y.Value;
    }

    private static bool AreEqualCore(MatrixDoubleProdRegs x, MatrixDoubleProdRegs y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Name == y.Name
            && AreEqualCore(x.Locator, y.Locator)
            && AreEqualCore(x.Value, y.Value);
    }

    private static bool AreEqualCore(StringProdRegs x, StringProdRegs y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Name == y.Name
            && AreEqualCore(x.Locator, y.Locator)
            && x.Value == y.Value;
    }

    private static bool AreEqualCore(VectorDoubleProdRegs x, VectorDoubleProdRegs y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Name == y.Name
            && AreEqualCore(x.Locator, y.Locator)
            && AreEqualCore(x.Value, y.Value);
    }

    /// <summary>
    /// Program id with ==, then the program units through their overload.
    /// </summary>
    private static bool AreEqualCore(ProgramProdRegs x, ProgramProdRegs y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.ProgramId == y.ProgramId
            && AreEqualCore(x.ProgramUnits, y.ProgramUnits);
    }

    /// <summary>
    /// Program id with ==, then the program values through their overload.
    /// </summary>
    private static bool AreEqualCore(GenericProgramData x, GenericProgramData y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.ProgramId == y.ProgramId
            && AreEqualCore(x.ProgramValues, y.ProgramValues);
    }

    /// <summary>
    /// IsSelectable is compared through the overload for its declared type rather than with ==.
    /// </summary>
    private static bool AreEqualCore(Rationale x, Rationale y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Name == y.Name
            && AreEqualCore(x.IsSelectable, y.IsSelectable);
    }

    /// <summary>
    /// A program template is identified by its name and its shadow flag.
    /// </summary>
    private static bool AreEqualCore(ProgramTemplate x, ProgramTemplate y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Name == y.Name
            && x.IsShadow == y.IsShadow;
    }

    /// <summary>
    /// A REM feature is equal when both name and value match.
    /// </summary>
    private static bool AreEqualCore(AutoFitRemFeature x, AutoFitRemFeature y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Name == y.Name
            && x.Value == y.Value;
    }

    /// <summary>
    /// Both Id and Spectrum are compared through the overloads for their declared types.
    /// </summary>
    private static bool AreEqualCore(AutoFitSpectrum x, AutoFitSpectrum y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return AreEqualCore(x.Id, y.Id)
            && AreEqualCore(x.Spectrum, y.Spectrum);
    }

    /// <summary>
    /// Name is read through a PropertyBase cast, so the base member is compared even if a derived
    /// type declares its own Name. Value is compared with ==. The other single-value property
    /// overloads below follow this pattern.
    /// </summary>
    private static bool AreEqualCore(StringProperty x, StringProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && x.Value == y.Value;
    }

    /// <summary>
    /// Static object.Equals treats two null values as equal and one null value as unequal;
    /// otherwise the first value's Equals decides. A null version therefore never throws here.
    /// </summary>
    private static bool AreEqualCore(VersionProperty x, VersionProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && Equals(x.Value, y.Value);
    }

    private static bool AreEqualCore(BooleanProperty x, BooleanProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && x.Value == y.Value;
    }

    private static bool AreEqualCore(DateTimeProperty x, DateTimeProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && x.Value == y.Value;
    }

    /// <summary>
    /// Uses Value.Equals rather than ==. For a double this counts NaN as equal to NaN, while NaN ==
    /// NaN is false, so two properties that both hold NaN compare equal here.
    /// </summary>
    private static bool AreEqualCore(DoubleProperty x, DoubleProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && x.Value.Equals(y.Value);
    }

    private static bool AreEqualCore(IntProperty x, IntProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && x.Value == y.Value;
    }

    private static bool AreEqualCore(UIntProperty x, UIntProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && x.Value == y.Value;
    }

    /// <summary>
    /// Matrix, spectrum and vector properties check Name first, then hand Value to the overload for
    /// that value's type.
    /// </summary>
    private static bool AreEqualCore(MatrixDoubleProperty x, MatrixDoubleProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && AreEqualCore(x.Value, y.Value);
    }

    private static bool AreEqualCore(MatrixIntProperty x, MatrixIntProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && AreEqualCore(x.Value, y.Value);
    }

    private static bool AreEqualCore(SpectrumProperty x, SpectrumProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && AreEqualCore(x.Value, y.Value);
    }

    private static bool AreEqualCore(VectorDoubleProperty x, VectorDoubleProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && AreEqualCore(x.Value, y.Value);
    }

    private static bool AreEqualCore(VectorIntProperty x, VectorIntProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && AreEqualCore(x.Value, y.Value);
    }

    private static bool AreEqualCore(VectorStringProperty x, VectorStringProperty y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return ((PropertyBase)x).Name == ((PropertyBase)y).Name
            && AreEqualCore(x.Value, y.Value);
    }

    /// <summary>
    /// Name and value decide equality, as for the auto-fit REM feature.
    /// </summary>
    private static bool AreEqualCore(PrintRemFeature x, PrintRemFeature y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Name == y.Name
            && x.Value == y.Value;
    }

    /// <summary>
    /// The spectrum type and the spectrum itself are compared before the aided and unaided SII
    /// values.
    /// </summary>
    private static bool AreEqualCore(VerifitSpectrum x, VerifitSpectrum y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.SpectrumType == y.SpectrumType
            && AreEqualCore(x.Spectrum, y.Spectrum)
            && x.AidedSii == y.AidedSii
            && x.UnaidedSii == y.UnaidedSii;
    }

    /// <summary>
    /// Side, level and the three SII results must all match.
    /// </summary>
    private static bool AreEqualCore(SiiMeasurement x, SiiMeasurement y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Side == y.Side
            && x.Level == y.Level
            && x.LevelValue == y.LevelValue
            && x.Unaided == y.Unaided
            && x.InitialAided == y.InitialAided
            && x.ValidationAided == y.ValidationAided;
    }

    /// <summary>
    /// Id, key and the multi-select flag use ==, and the answers go through the overload for their
    /// declared type.
    /// </summary>
    private static bool AreEqualCore(Question x, Question y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Id == y.Id
            && x.Key == y.Key
            && x.MultiSelect == y.MultiSelect
            && AreEqualCore(x.Answers, y.Answers);
    }

    /// <summary>
    /// A data point is equal when its Id and Value match, with no other member involved.
    /// </summary>
    private static bool AreEqualCore(MemoryDataManager.DataPoint x, MemoryDataManager.DataPoint y)
    {
        if (x is null || y is null) return ReferenceEquals(x, y);
        return x.Id == y.Id
            && x.Value == y.Value;
    }
}
