/*
 * Decides whether two session data graphs hold the same values by walking them member by member,
 * and offers hash-code helpers meant to pair with that equality. Each public method forwards to a
 * private AreEqualCore or GetHashCodeCore overload that the compiler picks from the argument type.
 * Each AreEqualCore overload below first settles the null cases, then joins its member checks with
 * && so the first difference ends the walk. Nested objects recurse into the overload for their
 * declared type, and scalar members are compared with ==. For Spectrum and PersonalizationRule
 * members the exact runtime type picks the overload, and a runtime type with no branch raises
 * ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Contains extension functions for certain comparisons between certain PBL types.
    ///  The purpose of these functions is mostly to compare sessions.
    /// </summary>
    public static partial class SessionDataComparison
    {
        #region Comparison
        /// <summary>
        /// Checks whether the two given data objects are equals.
        /// </summary>
        /// <param name="x">First session object</param>
        /// <param name="y">Second session object</param>
        public static bool AreSessionsEqual(SessionData x, SessionData y)
        {
            // Overload resolution binds this call to the SessionData overload, which starts the
            // full recursive walk. There is no reference shortcut, so passing the same session
            // object twice still visits every member before returning true.
            return AreEqualCore(x, y);
        }

        /// <summary>
        /// Provides a hash code for a given session.
        /// </summary>
        /// <param name="x">The session</param>
        public static int GetSessionHashCode(SessionData x)
        {
            // For this method and AreSessionsEqual to work together as a comparer in a dictionary
            // or hash set, GetHashCodeCore must return the same code for any two sessions that
            // AreSessionsEqual reports as equal.
            return GetHashCodeCore(x);
        }

        /// <summary>
        /// Checks whether the two given data objects are equals.
        /// </summary>
        /// <param name="x">First client data object</param>
        /// <param name="y">Second client data object</param>
        public static bool AreClientsEqual(ClientData x, ClientData y)
        {
            // Client equality compares only the clinical, social and technical parts, through the
            // ClientData overload further down.
            return AreEqualCore(x, y);
        }

        /// <summary>
        /// Provides a hash code for a given client data object.
        /// </summary>
        /// <param name="x">The client data object</param>
        public static int GetClientHashCode(ClientData x)
        {
            return GetHashCodeCore(x);
        }

        /// <summary>
        /// Checks whether the two given data objects are equals.
        /// </summary>
        /// <param name="x">First instrument selection</param>
        /// <param name="y">Second instrument selection</param>
        public static bool AreSelectionsEqual(Sideable<InstrumentSelectionData> x, Sideable<InstrumentSelectionData> y)
        {
            // The left and right selections are compared independently. A selection that is
            // present on one side and null on the same side of the other pair makes the two pairs
            // unequal.
            return AreEqualCore(x, y);
        }

        /// <summary>
        /// Checks whether the two given product regs objects are equals.
        /// </summary>
        /// <param name="x">First product regs object</param>
        /// <param name="y">Second product regs object</param>
        public static bool AreProdRegsEqual(SystemProdRegs x, SystemProdRegs y)
        {
            // The binaural units are compared first and then the per-side instrument regs, so a
            // binaural difference ends the check before either side is visited.
            return AreEqualCore(x, y);
        }

        /// <summary>
        /// Provides a hash code for a given instrument selection.
        /// </summary>
        /// <param name="x">The instrument selection</param>
        public static int GetSelectionHashCode(Sideable<InstrumentSelectionData> x)
        {
            return GetHashCodeCore(x);
        }

        /// <summary>
        /// Checks whether the two given preferences are equal.
        /// </summary>
        /// <param name="x">First preferences</param>
        /// <param name="y">Second preferences</param>
        public static bool ArePreferencesEqual(HcpPreferenceData x, HcpPreferenceData y)
        {
            // Besides the scalar preference fields, this also recurses into the pediatric age
            // group and the ABR corrections.
            return AreEqualCore(x, y);
        }

        /// <summary>
        /// Provides a hash code for the given preferences.
        /// </summary>
        /// <param name="x">The preferences</param>
        public static int GetPreferencesHashCode(HcpPreferenceData x)
        {
            return GetHashCodeCore(x);
        }

        /// <summary>
        /// Checks whether the two given data objects are equal.
        /// </summary>
        /// <param name="x">First paired devices</param>
        /// <param name="y">Second paired devices</param>
        public static bool AreBlePairedDevicesEqual(BlePairedDevice[] x, BlePairedDevice[] y)
        {
            // Equality takes arrays, while the hash helper below accepts any sequence of paired
            // devices. The two halves of the comparer therefore have different parameter types.
            return AreEqualCore(x, y);
        }

        /// <summary>
        /// Provides a hash code for the given paired devices.
        /// </summary>
        /// <param name="x">The paired devices</param>
        public static int GetBlePairedDevicesHashCode(IEnumerable<BlePairedDevice> x)
        {
            return GetHashCodeCore(x);
        }

        /// <summary>
        /// Because the checks are joined with &amp;&amp;, member order affects cost and exceptions
        /// but not the result. For example, a differing SessionId returns false before any nested
        /// member is touched, so the throwing type checks in the Spectrum and PersonalizationRule
        /// overloads run only when every earlier member matched.
        /// </summary>
        static bool AreEqualCore(SessionData x, SessionData y)
        {
            // Two null sessions count as equal, and a null against a non-null session counts as
            // unequal. Every overload below repeats this guard so that it can read members without
            // a null check.
            if (x == null || y == null)
                return x == y;

            return x.SessionId == y.SessionId &&
                AreEqualCore(x.ClientData, y.ClientData) &&
                AreEqualCore(x.InstrumentSelection, y.InstrumentSelection) &&
                AreEqualCore(x.MemorySessions, y.MemorySessions) &&
                AreEqualCore(x.HISystemConfiguration, y.HISystemConfiguration) &&
                AreEqualCore(x.FittingControlState, y.FittingControlState) &&
                AreEqualCore(x.OfficeSession, y.OfficeSession) &&
                x.CommunicationMediumDetectionData == y.CommunicationMediumDetectionData &&
                AreEqualCore(x.HcpPreferences, y.HcpPreferences) && 
                AreEqualCore(x.FittingSoftwareVersion, y.FittingSoftwareVersion) &&
                AreEqualCore(x.TemporaryData, y.TemporaryData) &&
                AreEqualCore(x.PersistedFittingSoftwareVersion, y.PersistedFittingSoftwareVersion) &&
                AreEqualCore(x.FastView, y.FastView) &&
                AreEqualCore(x.GainsBlockedData, y.GainsBlockedData) &&
                AreEqualCore(x.EndUserSettings, y.EndUserSettings) &&
                AreEqualCore(x.NonSharedEndUserSettings, y.NonSharedEndUserSettings) &&
                x.IsSaved == y.IsSaved &&
                x.IsCompleted == y.IsCompleted;
        }

        static bool AreEqualCore(ClientData x, ClientData y)
        {
            if (x == null || y == null)
                return x == y;

            // A client is equal only when all three parts match. A part that is null in both
            // clients counts as matching.
            return AreEqualCore(x.ClinicalPatient, y.ClinicalPatient) &&
                AreEqualCore(x.SocialClient, y.SocialClient) &&
                AreEqualCore(x.TechnicalData, y.TechnicalData);
        }

        static bool AreEqualCore(Sideable<InstrumentSelectionData> x, Sideable<InstrumentSelectionData> y)
        {
            if (x == null || y == null)
                return x == y;

            // Left is compared before Right, so a difference on the left side skips the right side
            // entirely. The other Sideable overloads below follow the same order.
            return AreEqualCore(x.Left, y.Left) &&
                AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(SystemProdRegs x, SystemProdRegs y)
        {
            if (x == null || y == null)
                return x == y;

            // The per-side regs are handled by the Sideable<HIProdRegs> overload, which in turn
            // uses the HIProdRegs overload for each side.
            return AreEqualCore(x.BinauralUnits, y.BinauralUnits) &&
                AreEqualCore(x.HIProdRegs, y.HIProdRegs);
        }

        static bool AreEqualCore(FittingControlState x, FittingControlState y)
        {
            if (x == null || y == null)
                return x == y;

            // The three scalar fields are checked with == before FittingId, which goes to the
            // overload that matches its declared type.
            return x.ActiveProgram == y.ActiveProgram &&
                x.AreProgramsLinked == y.AreProgramsLinked &&
                x.FittingMode == y.FittingMode &&
                AreEqualCore(x.FittingId, y.FittingId);
        }

        static bool AreEqualCore(OfficeSession x, OfficeSession y)
        {
            if (x == null || y == null)
                return x == y;

            // All nine members are compared with ==. ActiveAudiogram and FswAct therefore use
            // whatever == operator their own types provide.
            return x.OfficeClientId == y.OfficeClientId &&
                x.OfficeSessionId == y.OfficeSessionId &&
                x.ActiveAudiogram == y.ActiveAudiogram &&
                x.FswAct == y.FswAct &&
                x.IsNewAudiogram == y.IsNewAudiogram &&
                x.IsNewAct == y.IsNewAct &&
                x.IsNewPredictedRecd == y.IsNewPredictedRecd &&
                x.ReevaluateMeasuredRecd == y.ReevaluateMeasuredRecd &&
                x.ChildAgeGroupChanged == y.ChildAgeGroupChanged;
        }

        static bool AreEqualCore(HcpPreferenceData x, HcpPreferenceData y)
        {
            if (x == null || y == null)
                return x == y;

            // CurrentPassword and DefaultPasswordDuration take part in equality, so changing only
            // the password makes two preference objects unequal.
            return x.DefaultTubing == y.DefaultTubing &&
                x.DefaultLanguage == y.DefaultLanguage &&
                x.DefaultLanguageCategory == y.DefaultLanguageCategory &&
                x.AdultDefaultRationale == y.AdultDefaultRationale &&
                x.AdultDefaultSPUPRationale == y.AdultDefaultSPUPRationale &&
                x.ChildDefaultRationale == y.ChildDefaultRationale &&
                x.CurrentPassword == y.CurrentPassword &&
                x.DefaultPasswordDuration == y.DefaultPasswordDuration &&
                AreEqualCore(x.PediatricAgeGroup, y.PediatricAgeGroup) &&
                x.DataLoggingEnabled == y.DataLoggingEnabled &&
                x.ApplicationPreference == y.ApplicationPreference &&
                x.DefaultTinnitusNoiseType == y.DefaultTinnitusNoiseType &&
                x.AudiometryTransducer == y.AudiometryTransducer &&
                x.AudiometryMethod == y.AudiometryMethod &&
                x.MeasurementUnit == y.MeasurementUnit &&
                AreEqualCore(x.ABRCorrections, y.ABRCorrections) &&
                x.AssignTelecoilProgramAsP2 == y.AssignTelecoilProgramAsP2 &&
                x.IsPediatricFittingModeAllowed == y.IsPediatricFittingModeAllowed &&
                x.ShowPediatricPanelAtLeastOnce == y.ShowPediatricPanelAtLeastOnce &&
                x.ShowClassicFeedbackLimits == y.ShowClassicFeedbackLimits &&
                x.InstrumentErrorLoggingEnabled == y.InstrumentErrorLoggingEnabled &&
                x.RemSoftInputLevel == y.RemSoftInputLevel &&
                x.RemLoudInputLevel == y.RemLoudInputLevel &&
                x.KeepMinimizedProbeGuide == y.KeepMinimizedProbeGuide;
        }

        static bool AreEqualCore(SoftwareVersion x, SoftwareVersion y)
        {
            if (x == null || y == null)
                return x == y;

            // A version is equal only when all four parts match. For example, 2.1.0 with two
            // different Prerelease values counts as unequal. This overload gives equality only and
            // no ordering.
            return x.MajorVersion == y.MajorVersion &&
                x.MinorVersion == y.MinorVersion &&
                x.PatchVersion == y.PatchVersion &&
                x.Prerelease == y.Prerelease;
        }

        static bool AreEqualCore(GenericSystemData x, GenericSystemData y)
        {
            if (x == null || y == null)
                return x == y;

            // Binaural values are compared before the per-side HI data, and the per-side data goes
            // through the Sideable<GenericHiData> overload.
            return AreEqualCore(x.BinauralValues, y.BinauralValues) &&
                AreEqualCore(x.HiData, y.HiData);
        }

        static bool AreEqualCore(Sideable<SoftwareVersion> x, Sideable<SoftwareVersion> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the SoftwareVersion overload, so a version that is null on
            // the left of one pair and set on the left of the other makes the pairs unequal.
            return AreEqualCore(x.Left, y.Left) &&
                AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(FastViewData x, FastViewData y)
        {
            if (x == null || y == null)
                return x == y;

            // Data is compared through the overload for its declared type, and Format is checked
            // with == only after the data matches.
            return AreEqualCore(x.Data, y.Data) &&
                x.Format == y.Format;
        }

        static bool AreEqualCore(Sideable<GainsBlockedData> x, Sideable<GainsBlockedData> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the GainsBlockedData overload, which compares only the
            // per-program blocked flags.
            return AreEqualCore(x.Left, y.Left) &&
                AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(Sideable<DictionaryProperty> x, Sideable<DictionaryProperty> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the DictionaryProperty overload, where the names must match
            // before the values are compared.
            return AreEqualCore(x.Left, y.Left) &&
                AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(Sideable<NonSharedEndUserSettings> x, Sideable<NonSharedEndUserSettings> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side is reduced to its sound-equalizer data by the NonSharedEndUserSettings
            // overload.
            return AreEqualCore(x.Left, y.Left) &&
                AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(ClinicalPatient x, ClinicalPatient y)
        {
            if (x == null || y == null)
                return x == y;

            // AgeInMonths is checked first, so two patients of different ages are unequal without
            // any of the audiogram, real-ear or print data being visited. The scalar fields use
            // ==, and every composite member recurses into its own overload.
            return x.AgeInMonths == y.AgeInMonths &&
                AreEqualCore(x.Audiometry, y.Audiometry) &&
                AreEqualCore(x.Experience, y.Experience) &&
                x.FittingRationaleId == y.FittingRationaleId &&
                x.Gender == y.Gender &&
                x.LanguageCategory == y.LanguageCategory &&
                AreEqualCore(x.MeasuredAudiograms, y.MeasuredAudiograms) &&
                AreEqualCore(x.PersonalizationRules, y.PersonalizationRules) &&
                AreEqualCore(x.RealEarData, y.RealEarData) &&
                AreEqualCore(x.AutoFitPrintData, y.AutoFitPrintData) &&
                x.LanguageCode == y.LanguageCode &&
                AreEqualCore(x.ABRCorrections, y.ABRCorrections) &&
                AreEqualCore(x.InSituAudiometry, y.InSituAudiometry) &&
                AreEqualCore(x.VerifitPrintData, y.VerifitPrintData) &&
                AreEqualCore(x.HasSSD, y.HasSSD) &&
                AreEqualCore(x.SpeechmappingPrintData, y.SpeechmappingPrintData) &&
                x.PersonalizationProfileUpdated == y.PersonalizationProfileUpdated &&
                AreEqualCore(x.IsBCAudiogramExcluded, y.IsBCAudiogramExcluded) &&
                AreEqualCore(x.AudibleContrastThreshold, y.AudibleContrastThreshold) &&
                x.SelectedPersonalizationMethod == y.SelectedPersonalizationMethod &&
                AreEqualCore(x.ClientConsents, y.ClientConsents);
        }

        static bool AreEqualCore(SocialClient x, SocialClient y)
        {
            if (x == null || y == null)
                return x == y;

            // RemoteAssistanceData is compared only by its identifier, as the overload further
            // down shows.
            return AreEqualCore(x.Cosi, y.Cosi) &&
                AreEqualCore(x.Cow, y.Cow) &&
                AreEqualCore(x.PersonalizationQuestionnaires, y.PersonalizationQuestionnaires) &&
                AreEqualCore(x.RemoteAssistanceData, y.RemoteAssistanceData);
        }

        static bool AreEqualCore(TechnicalData x, TechnicalData y)
        {
            if (x == null || y == null)
                return x == y;

            // The battery history and both serial-number collections must all match, and each is
            // handled by the overload for its declared type.
            return AreEqualCore(x.BatteryReplacementHistory, y.BatteryReplacementHistory) &&
                AreEqualCore(x.LastConnectedSerialNumbers, y.LastConnectedSerialNumbers) &&
                AreEqualCore(x.SerialNumbersOfCountedDemoHIs, y.SerialNumbersOfCountedDemoHIs);
        }

        static bool AreEqualCore(InstrumentSelectionData x, InstrumentSelectionData y)
        {
            if (x == null || y == null)
                return x == y;

            // Identity, firmware, pairing, demo and module fields are all compared. Two selections
            // that differ only in PinExpiryDate or DemoFlexCounter are therefore unequal.
            return x.AcousticsVerified == y.AcousticsVerified &&
                AreEqualCore(x.InstrumentKey, y.InstrumentKey) &&
                x.PinCode == y.PinCode &&
                x.PinExpiryDate == y.PinExpiryDate &&
                AreEqualCore(x.Programs, y.Programs) &&
                x.SerialNumber == y.SerialNumber &&
                AreEqualCore(x.BlePairedDevices, y.BlePairedDevices) &&
                x.CompanionSerialNumber == y.CompanionSerialNumber &&
                x.GapDeviceName == y.GapDeviceName &&
                x.GapDeviceNameLength == y.GapDeviceNameLength &&
                x.FirmwareVersion == y.FirmwareVersion &&
                x.FirmwareVersionProxy == y.FirmwareVersionProxy &&
                x.GainReduction == y.GainReduction &&
                x.ThisCompanionId == y.ThisCompanionId &&
                x.OtherCompanionId == y.OtherCompanionId &&
                AreEqualCore(x.CompletedAutomaticAdaptation, y.CompletedAutomaticAdaptation) &&
                x.SoftwareRevision == y.SoftwareRevision &&
                x.PrimaryAppVersion == y.PrimaryAppVersion &&
                x.PrimaryAppVersionProxy == y.PrimaryAppVersionProxy &&
                x.MaintenanceAppVersion == y.MaintenanceAppVersion &&
                x.MaintenanceAppVersionProxy == y.MaintenanceAppVersionProxy &&
                x.SupportsWirelessUpgrade == y.SupportsWirelessUpgrade &&
                x.IsInstrumentInFirmwareUpdateProcess == y.IsInstrumentInFirmwareUpdateProcess &&
                x.BrandedProductModelVersion == y.BrandedProductModelVersion &&
                x.IsDemoFlexInstrument == y.IsDemoFlexInstrument &&
                AreEqualCore(x.DemoFlexPossibleInternalModels, y.DemoFlexPossibleInternalModels) &&
                x.DemoFlexCounter == y.DemoFlexCounter &&
                AreEqualCore(x.TrialPeriodData, y.TrialPeriodData) &&
                AreEqualCore(x.SmartSpeakerModuleData, y.SmartSpeakerModuleData) &&
                AreEqualCore(x.SetIdentityResolvingKey, y.SetIdentityResolvingKey) &&
                x.InstrumentGeneration == y.InstrumentGeneration &&
                x.BrandedInstrumentStyleName == y.BrandedInstrumentStyleName;
        }

        static bool AreEqualCore(Sideable<MemoryDataManager.MemorySession> x, Sideable<MemoryDataManager.MemorySession> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the MemorySession overload, which includes the logged usage
            // and summary data.
            return AreEqualCore(x.Left, y.Left) &&
                AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(Sideable<HIProdRegs> x, Sideable<HIProdRegs> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the HIProdRegs overload, comparing the general units before
            // the program units.
            return AreEqualCore(x.Left, y.Left) &&
                AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(Sideable<Guid> x, Sideable<Guid> y)
        {
            if (x == null || y == null)
                return x == y;

            // Both sides are compared directly with == rather than through a nested overload.
            return x.Left == y.Left && x.Right == y.Right;
        }

        /// <summary>
        /// Spectrum is polymorphic, so the member-wise check depends on the runtime type of both
        /// arguments.
        /// </summary>
        static bool AreEqualCore(Spectrum x, Spectrum y)
        {
            if (x == null || y == null)
                return x == y;

            Type xType = x.GetType();
            Type yType = y.GetType();

            // The runtime types must match exactly. For example, an Audiogram against a plain
            // Spectrum returns false even when their frequencies and values agree.
            if (xType != yType)
                return false;

            // The casts make overload resolution pick the Audiogram or PhaseSpectrum overload. A
            // type derived from either of these matches neither exact check and falls through to
            // the exception.
            if (xType == typeof(Audiogram))
                return AreEqualCore((Audiogram)x, (Audiogram)y);
            if (xType == typeof(PhaseSpectrum))
                return AreEqualCore((PhaseSpectrum)x, (PhaseSpectrum)y);
            // A plain Spectrum is equal to another when both the frequency and the value
            // collections match, with frequencies compared first.
            if (xType == typeof(Spectrum))
                return AreEqualCore(x.Frequencies, y.Frequencies) &&
                    AreEqualCore(x.Values, y.Values);

            // Any other runtime type, such as a new Spectrum subclass, throws here until a branch
            // is added above. The parameter name given is x, although the message reports both
            // types.
            throw new ArgumentException(string.Format("Unsupported '{0}' types for comparison." +
                "x = '{1}' and y = '{2}'", typeof(Spectrum), xType, yType), "x");
        }

        static bool AreEqualCore(Sideable<GenericHiData> x, Sideable<GenericHiData> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the GenericHiData overload, comparing the program data before
            // the general values.
            return AreEqualCore(x.Left, y.Left) &&
                AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(GainsBlockedData x, GainsBlockedData y)
        {
            if (x == null || y == null)
                return x == y;

            // Only the per-program blocked flags decide equality.
            return AreEqualCore(x.ProgramGainsBlocked, y.ProgramGainsBlocked);
        }

        static bool AreEqualCore(DictionaryProperty x, DictionaryProperty y)
        {
            if (x == null || y == null)
                return x == y;

            // The names must match with == before the values are compared through the overload for
            // their declared type.
            return x.Name == y.Name && AreEqualCore(x.Value, y.Value);
        }

        static bool AreEqualCore(NonSharedEndUserSettings x, NonSharedEndUserSettings y)
        {
            if (x == null || y == null)
                return x == y;

            // The sound-equalizer data is the only member compared.
            return AreEqualCore(x.SoundEqualizerData, y.SoundEqualizerData);
        }

        static bool AreEqualCore(Audiometry x, Audiometry y)
        {
            if (x == null || y == null)
                return x == y;

            // Only method, transducer and unit are compared.
            return x.AudiometryMethod == y.AudiometryMethod &&
                x.AudiometryTransducer == y.AudiometryTransducer &&
                x.AudiometryUnit == y.AudiometryUnit;
        }

        static bool AreEqualCore(Sideable<ClientExperience> x, Sideable<ClientExperience> y)
        {
            if (x == null || y == null)
                return x == y;

            // Both sides are compared directly with ==.
            return x.Left == y.Left && x.Right == y.Right;
        }

        static bool AreEqualCore(Sideable<AudiogramSet> x, Sideable<AudiogramSet> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the AudiogramSet overload, which checks the AC, BC and UCL
            // audiograms in that order.
            return AreEqualCore(x.Left, y.Left) && AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(Sideable<RealEarData> x, Sideable<RealEarData> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the RealEarData overload, which includes the measurement
            // dates.
            return AreEqualCore(x.Left, y.Left) && AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(Sideable<AutoFitPrintData> x, Sideable<AutoFitPrintData> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the overload for AutoFitPrintData.
            return AreEqualCore(x.Left, y.Left) && AreEqualCore(x.Right, y.Right);
        }

        static bool AreEqualCore(InSituAudiometryData x, InSituAudiometryData y)
        {
            if (x == null || y == null)
                return x == y;

            // The audiogram is compared before the UseInSituAudiogram flag. The same audiogram
            // with the flag flipped counts as a difference.
            return AreEqualCore(x.Audiogram, y.Audiogram) &&
                x.UseInSituAudiogram == y.UseInSituAudiogram;
        }

        static bool AreEqualCore(VerifitPrintData x, VerifitPrintData y)
        {
            if (x == null || y == null)
                return x == y;

            // The seven composite members each recurse into their own overload, and the ToRemove
            // flag is checked last with ==.
            return AreEqualCore(x.InstrumentData, y.InstrumentData) &&
                AreEqualCore(x.AcousticOptions, y.AcousticOptions) &&
                AreEqualCore(x.RemFeatures, y.RemFeatures) &&
                AreEqualCore(x.MeasurementResults, y.MeasurementResults) &&
                AreEqualCore(x.MeasurementSetups, y.MeasurementSetups) &&
                AreEqualCore(x.VerifitRECDs, y.VerifitRECDs) &&
                AreEqualCore(x.Audiograms, y.Audiograms) &&
                x.ToRemove == y.ToRemove;
        }

        static bool AreEqualCore(Sideable<bool> x, Sideable<bool> y)
        {
            if (x == null || y == null)
                return x == y;

            // Both sides are compared directly with ==.
            return x.Left == y.Left && x.Right == y.Right;
        }
        static bool AreEqualCore(Sideable<SpeechmappingPrintData> x, Sideable<SpeechmappingPrintData> y)
        {
            if (x == null || y == null)
                return x == y;

            // Each side goes through the overload for SpeechmappingPrintData.
            return AreEqualCore(x.Left, y.Left) && AreEqualCore(x.Right, y.Right);
        }
        static bool AreEqualCore(AudibleContrastThresholdData x, AudibleContrastThresholdData y)
        {
            if (x == null || y == null)
                return x == y;

            // ModificationDate takes part in equality, so the same ActValue saved at a different
            // time is unequal.
            return x.ActValue == y.ActValue && x.ModificationDate == y.ModificationDate;
        }

        static bool AreEqualCore(Worksheet x, Worksheet y)
        {
            if (x == null || y == null)
                return x == y;
            
            // Assessed and AssessedSpecified are compared separately, so the same Assessed value
            // with a different AssessedSpecified flag counts as a difference.
            return x.Role == y.Role &&
                x.Notes == y.Notes &&
                x.Established == y.Established &&
                x.Assessed == y.Assessed &&
                x.AssessedSpecified == y.AssessedSpecified &&
                AreEqualCore(x.Needs, y.Needs);
        }

        static bool AreEqualCore(RemoteAssistanceData x, RemoteAssistanceData y)
        {
            if (x == null || y == null)
                return x == y;
            // Two records are equal whenever their RemoteAssistanceId values are equal under ==.
            // No other member is compared.
            return x.RemoteAssistanceId == y.RemoteAssistanceId;
        }

        static bool AreEqualCore(Sideable<string> x, Sideable<string> y)
        {
            if (x == null || y == null)
                return x == y;

            // The string == operator compares content with a case-sensitive ordinal comparison, so
            // the sides match only when their texts are identical.
            return x.Left == y.Left && x.Right == y.Right;
        }

        static bool AreEqualCore(HipcConfiguration x, HipcConfiguration y)
        {
            if (x == null || y == null)
                return x == y;

            // Only the property collection decides equality.
            return AreEqualCore(x.Properties, y.Properties);
        }

        static bool AreEqualCore(ProgramConfiguration x, ProgramConfiguration y)
        {
            if (x == null || y == null)
                return x == y;

            // Only the program setups decide equality.
            return AreEqualCore(x.ProgramSetups, y.ProgramSetups);
        }

        static bool AreEqualCore(AutomaticAdaptationInfo x, AutomaticAdaptationInfo y)
        {
            if (x == null || y == null)
                return x == y;

            // The start step, end step and time per step must all match.
            return x.StartStep == y.StartStep &&
                x.EndStep == y.EndStep &&
                x.TimePerStep == y.TimePerStep;
        }

        static bool AreEqualCore(DemoFlex.TrialPeriodData x, DemoFlex.TrialPeriodData y)
        {
            if (x == null || y == null)
                return x == y;

            // As with the audible contrast data, a different ModificationDate alone makes two
            // otherwise identical trial periods unequal.
            return x.TrialPeriod == y.TrialPeriod &&
                x.ModificationDate == y.ModificationDate;
        }

        static bool AreEqualCore(SmartSpeakerModuleData x, SmartSpeakerModuleData y)
        {
            if (x == null || y == null)
                return x == y;

            // All five module fields, including the physical side and the serial number, are
            // compared with ==.
            return x.PhysicalSide == y.PhysicalSide &&
                x.FittingLevel == y.FittingLevel &&
                x.WireLength == y.WireLength &&
                x.State == y.State &&
                x.SerialNumber == y.SerialNumber;
        }

        static bool AreEqualCore(MemoryDataManager.MemorySession x, MemoryDataManager.MemorySession y)
        {
            if (x == null || y == null)
                return x == y;

            // The dates, including LastSessionOnTime, use ==. The program, summary, usage, volume
            // and conversation data each recurse into the overload for their declared type.
            return x.Origin == y.Origin &&
                x.SessionId == y.SessionId &&
                AreEqualCore(x.InstrumentId, y.InstrumentId) &&
                x.StartDate == y.StartDate &&
                x.EndDate == y.EndDate &&
                AreEqualCore(x.Programs, y.Programs) &&
                AreEqualCore(x.SummaryAll, y.SummaryAll) &&
                AreEqualCore(x.Summaries, y.Summaries) &&
                AreEqualCore(x.Usage, y.Usage) &&
                AreEqualCore(x.VolumeControl, y.VolumeControl) &&
                AreEqualCore(x.ConversationTracking, y.ConversationTracking) &&
                x.LastSessionOnTime == y.LastSessionOnTime;
        }

        static bool AreEqualCore(ProdRegsUnit x, ProdRegsUnit y)
        {
            if (x == null || y == null)
                return x == y;

            // The numeric, matrix, string and vector values recurse into their own overloads,
            // while Name is compared with == between them.
            return AreEqualCore(x.DoubleValue, y.DoubleValue) &&
                AreEqualCore(x.MatrixDouble, y.MatrixDouble) &&
                x.Name == y.Name &&
                AreEqualCore(x.StringValue, y.StringValue) &&
                AreEqualCore(x.VectorDouble, y.VectorDouble);
        }

        static bool AreEqualCore(HIProdRegs x, HIProdRegs y)
        {
            if (x == null || y == null)
                return x == y;

            // The general units are compared before the program units.
            return AreEqualCore(x.GeneralUnits, y.GeneralUnits) &&
                AreEqualCore(x.ProgramUnits, y.ProgramUnits);
        }

        static bool AreEqualCore(PediatricAgeGroup x, PediatricAgeGroup y)
        {
            if (x == null || y == null)
                return x == y;

            // The age boundaries and the feature switches all use ==. The OSN and DNN preferences
            // recurse into their own overloads.
            return x.AgeGroupIndex == y.AgeGroupIndex &&
                x.LowerAgeBoundaryInMonths == y.LowerAgeBoundaryInMonths &&
                x.UpperAgeBoundaryInMonths == y.UpperAgeBoundaryInMonths &&
                x.SpatialNoiseReduction == y.SpatialNoiseReduction &&
                AreEqualCore(x.OsnPreferences, y.OsnPreferences) &&
                AreEqualCore(x.DnnPreferences, y.DnnPreferences) &&
                x.VolumeControl == y.VolumeControl &&
                x.ProgramSwitch == y.ProgramSwitch &&
                x.MuteFunction == y.MuteFunction &&
                x.Beeps == y.Beeps &&
                x.VisualIndicators == y.VisualIndicators;
        }

        static bool AreEqualCore(GenericDataValue x, GenericDataValue y)
        {
            if (x == null || y == null)
                return x == y;

            // Name and Path must match with == before Data is compared through the overload for
            // its declared type.
            return x.Name == y.Name &&
                x.Path == y.Path &&
                AreEqualCore(x.Data, y.Data);
        }

        static bool AreEqualCore(GenericHiData x, GenericHiData y)
        {
            if (x == null || y == null)
                return x == y;

            // The program data is compared before the general values.
            return AreEqualCore(x.ProgramData, y.ProgramData) &&
                AreEqualCore(x.GeneralValues, y.GeneralValues);
        }

        static bool AreEqualCore(AudiogramSet x, AudiogramSet y)
        {
            if (x == null || y == null)
                return x == y;

            // All three audiograms go through the Spectrum overload's runtime-type dispatch, so an
            // unsupported audiogram type throws from here.
            return AreEqualCore(x.ACAudiogram, y.ACAudiogram) &&
                AreEqualCore(x.BCAudiogram, y.BCAudiogram) &&
                AreEqualCore(x.UCLAudiogram, y.UCLAudiogram);
        }

        /// <summary>
        /// This overload uses the same exact-type dispatch as the Spectrum overload, over seven
        /// listed rule types. Mismatched runtime types return false before any cast is made.
        /// </summary>
        static bool AreEqualCore(PersonalizationRule x, PersonalizationRule y)
        {
            if (x == null || y == null)
                return x == y;

            Type xType = x.GetType();
            Type yType = y.GetType();

            if (xType != yType)
                return false;

            // Each cast makes overload resolution pick the matching rule-specific overload. A
            // subclass of a listed rule matches no exact check and falls through to the exception.
            if (xType == typeof(BrightnessRule))
                return AreEqualCore((BrightnessRule)x, (BrightnessRule)y);
            if (xType == typeof(HelpRule))
                return AreEqualCore((HelpRule)x, (HelpRule)y);
            if (xType == typeof(ProgramAssignmentRule))
                return AreEqualCore((ProgramAssignmentRule)x, (ProgramAssignmentRule)y);
            if (xType == typeof(SoftGainRule))
                return AreEqualCore((SoftGainRule)x, (SoftGainRule)y);
            if (xType == typeof(AssistanceRule))
                return AreEqualCore((AssistanceRule)x, (AssistanceRule)y);
            if (xType == typeof(GainRelaxRule))
                return AreEqualCore((GainRelaxRule)x, (GainRelaxRule)y);
            if (xType == typeof(TransientNoiseReductionRule))
                return AreEqualCore((TransientNoiseReductionRule)x, (TransientNoiseReductionRule)y);
            // A plain PersonalizationRule has nothing that this method compares, so two plain
            // rules are always equal.
            if (xType == typeof(PersonalizationRule))
                return true;

            // A rule subclass that has no branch above throws here.
            throw new ArgumentException(string.Format("Unsupported '{0}' types for comparison." + 
                "x = '{1}' and y = '{2}'", typeof(PersonalizationRule), xType, yType), "x");
        }

        static bool AreEqualCore(RealEarData x, RealEarData y)
        {
            if (x == null || y == null)
                return x == y;

            // The origins, dates and setup use ==, and the measured curves and configurations
            // recurse into their own overloads. Re-saving identical measurements with a new
            // modification date makes the data unequal.
            return x.DataOriginRECD == y.DataOriginRECD &&
                x.DataOriginREUG == y.DataOriginREUG &&
                x.FreeFieldAngle == y.FreeFieldAngle &&
                AreEqualCore(x.MeasuredRECD, y.MeasuredRECD) &&
                AreEqualCore(x.MeasuredREUG, y.MeasuredREUG) &&
                x.ModificationDateRECD == y.ModificationDateRECD &&
                x.ModificationDateREUG == y.ModificationDateREUG &&
                x.RECDMeasurementSetup == y.RECDMeasurementSetup &&
                AreEqualCore(x.Correction, y.Correction) &&
                x.REAGModificationDate == y.REAGModificationDate &&
                AreEqualCore(x.RECDMeasurementAcousticsConfiguration, y.RECDMeasurementAcousticsConfiguration) &&
                AreEqualCore(x.VerifitMeasuredRECD, y.VerifitMeasuredRECD);
        }

        #endregion
    }
}
