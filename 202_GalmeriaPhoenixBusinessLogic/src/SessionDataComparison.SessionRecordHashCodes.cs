using System;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.BusinessLogic;

public static partial class SessionDataComparison {
    #region Utility
    /// <summary>
    /// Null and non-null arrays differ. Two null arrays are equal. Two empty arrays are equal.
    /// Otherwise elements are compared pairwise by index, so the same items in a different order
    /// count as a change.
    /// </summary>
    static bool AreEqualCore(AcousticOption[] x, AcousticOption[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        // Checking the length first stops the loop from indexing past the end of the shorter
        // array.
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same rules as the AcousticOption overload: both null is equal, one null is not, and order
    /// matters.
    /// </summary>
    static bool AreEqualCore(Answer[] x, Answer[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same null, length and order rules as the other array overloads.
    /// </summary>
    static bool AreEqualCore(ProgramAssignmentRuleState[] x, ProgramAssignmentRuleState[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Jagged arrays are compared row by row. Each row goes through the int[] overload, so a null
    /// row only matches a null row.
    /// </summary>
    static bool AreEqualCore(int[][] x, int[][] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region GetHashCodeCore

    /// <summary>
    /// Combines every part of the session with the 17/23 scheme; a null session hashes to 0.
    /// Arithmetic is unchecked by default, so large products wrap instead of throwing. Parts are
    /// combined in a fixed order, so swapping two lines changes every hash. Keep this order stable
    /// wherever hashes are stored or compared.
    /// </summary>
    static int GetHashCodeCore(this SessionData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        // Precedence makes this (hash * 23 + x.SessionId?.GetHashCode()) ?? hash. When SessionId
        // is null, the sum is null and hash stays unchanged, so the step is skipped rather than
        // adding 0. For example, from 17 a null id leaves 17, while a value hashing to 0 gives
        // 391. All "?.GetHashCode() ?? hash" lines behave this way.
        hash = hash * 23 + x.SessionId?.GetHashCode() ?? hash;
        // Nested parts that are null contribute 0 through their own null check, but still apply
        // the multiply by 23.
        hash = hash * 23 + GetHashCodeCore(x.ClientData);
        hash = hash * 23 + GetHashCodeCore(x.InstrumentSelection);
        hash = hash * 23 + GetHashCodeCore(x.MemorySessions);
        hash = hash * 23 + GetHashCodeCore(x.HISystemConfiguration);
        hash = hash * 23 + GetHashCodeCore(x.FittingControlState);
        hash = hash * 23 + GetHashCodeCore(x.OfficeSession);
        // Uses the type's own GetHashCode rather than a GetHashCodeCore overload.
        hash = hash * 23 + x.CommunicationMediumDetectionData?.GetHashCode() ?? hash;
        hash = hash * 23 + GetHashCodeCore(x.HcpPreferences);
        hash = hash * 23 + GetHashCodeCore(x.FittingSoftwareVersion);
        hash = hash * 23 + GetHashCodeCore(x.TemporaryData);
        hash = hash * 23 + GetHashCodeCore(x.PersistedFittingSoftwareVersion);
        hash = hash * 23 + GetHashCodeCore(x.FastView);
        hash = hash * 23 + GetHashCodeCore(x.GainsBlockedData);
        hash = hash * 23 + GetHashCodeCore(x.EndUserSettings);
        hash = hash * 23 + GetHashCodeCore(x.NonSharedEndUserSettings);
        // A change to IsSaved or IsCompleted alone changes the session hash.
        hash = hash * 23 + x.IsSaved.GetHashCode();
        hash = hash * 23 + x.IsCompleted.GetHashCode();
        return hash;
    }

    /// <summary>
    /// A null ClientData gives 0, which is still mixed into the parent hash.
    /// </summary>
    static int GetHashCodeCore(this ClientData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.ClinicalPatient);
        hash = hash * 23 + GetHashCodeCore(x.SocialClient);
        hash = hash * 23 + GetHashCodeCore(x.TechnicalData);
        return hash;
    }

    /// <summary>
    /// Left is mixed in before Right, so swapping sides changes the hash. This holds for every
    /// Sideable overload here.
    /// </summary>
    static int GetHashCodeCore(this Sideable<InstrumentSelectionData> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }

    static int GetHashCodeCore(this SystemProdRegs x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.BinauralUnits);
        hash = hash * 23 + GetHashCodeCore(x.HIProdRegs);
        return hash;
    }

    static int GetHashCodeCore(this FittingControlState x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        // ActiveProgram, AreProgramsLinked and FittingMode are hashed with their own GetHashCode;
        // only FittingId goes through a Core overload.
        hash = hash * 23 + x.ActiveProgram.GetHashCode();
        hash = hash * 23 + x.AreProgramsLinked.GetHashCode();
        hash = hash * 23 + x.FittingMode.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.FittingId);
        return hash;
    }

    static int GetHashCodeCore(this OfficeSession x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        // Each null id is skipped, not counted as 0. So a session with only OfficeSessionId set
        // can hash like one with only OfficeClientId set to the same value.
        hash = hash * 23 + x.OfficeClientId?.GetHashCode() ?? hash;
        hash = hash * 23 + x.OfficeSessionId?.GetHashCode() ?? hash;
        hash = hash * 23 + x.ActiveAudiogram?.GetHashCode() ?? hash;
        hash = hash * 23 + x.IsNewAudiogram.GetHashCode();
        hash = hash * 23 + x.IsNewPredictedRecd.GetHashCode();
        hash = hash * 23 + x.ReevaluateMeasuredRecd.GetHashCode();
        hash = hash * 23 + x.ChildAgeGroupChanged.GetHashCode();
        hash = hash * 23 + x.FswAct.GetHashCode();
        hash = hash * 23 + x.IsNewAct.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Every field listed here affects the hash, including CurrentPassword. A field left out would
    /// not register as a change.
    /// </summary>
    static int GetHashCodeCore(this HcpPreferenceData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + x.DefaultTubing?.GetHashCode() ?? hash;
        hash = hash * 23 + x.DefaultLanguage?.GetHashCode() ?? hash;
        hash = hash * 23 + x.DefaultLanguageCategory.GetHashCode();
        hash = hash * 23 + x.AdultDefaultRationale?.GetHashCode() ?? hash;
        hash = hash * 23 + x.AdultDefaultSPUPRationale?.GetHashCode() ?? hash;
        hash = hash * 23 + x.ChildDefaultRationale?.GetHashCode() ?? hash;
        // A null value leaves hash untouched, like the other nullable fields.
        hash = hash * 23 + x.CurrentPassword?.GetHashCode() ?? hash;
        hash = hash * 23 + x.DefaultPasswordDuration.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.PediatricAgeGroup);
        hash = hash * 23 + x.DataLoggingEnabled.GetHashCode();
        hash = hash * 23 + x.ApplicationPreference?.GetHashCode() ?? hash;
        hash = hash * 23 + x.DefaultTinnitusNoiseType?.GetHashCode() ?? hash;
        hash = hash * 23 + x.AudiometryTransducer?.GetHashCode() ?? hash;
        hash = hash * 23 + x.AudiometryMethod?.GetHashCode() ?? hash;
        hash = hash * 23 + x.MeasurementUnit?.GetHashCode() ?? hash;
        hash = hash * 23 + GetHashCodeCore(x.ABRCorrections);
        hash = hash * 23 + x.AssignTelecoilProgramAsP2.GetHashCode();
        hash = hash * 23 + x.IsPediatricFittingModeAllowed.GetHashCode();
        hash = hash * 23 + x.ShowPediatricPanelAtLeastOnce.GetHashCode();
        hash = hash * 23 + x.ShowClassicFeedbackLimits.GetHashCode();
        hash = hash * 23 + x.InstrumentErrorLoggingEnabled.GetHashCode();
        hash = hash * 23 + x.RemSoftInputLevel.GetHashCode();
        hash = hash * 23 + x.RemLoudInputLevel.GetHashCode();
        hash = hash * 23 + x.KeepMinimizedProbeGuide.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Versions that differ only in Prerelease being null versus present hash differently, because
    /// the null case skips the step.
    /// </summary>
    static int GetHashCodeCore(this SoftwareVersion x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + x.MajorVersion.GetHashCode();
        hash = hash * 23 + x.MinorVersion.GetHashCode();
        hash = hash * 23 + x.PatchVersion.GetHashCode();
        hash = hash * 23 + x.Prerelease?.GetHashCode() ?? hash;
        return hash;
    }

    static int GetHashCodeCore(this GenericSystemData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.BinauralValues);
        hash = hash * 23 + GetHashCodeCore(x.HiData);
        return hash;
    }

    static int GetHashCodeCore(this Sideable<SoftwareVersion> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }

    static int GetHashCodeCore(this FastViewData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Data);
        hash = hash * 23 + x.Format.GetHashCode();
        return hash;
    }

    static int GetHashCodeCore(this Sideable<GainsBlockedData> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }

    static int GetHashCodeCore(this Sideable<DictionaryProperty> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }

    static int GetHashCodeCore(this Sideable<NonSharedEndUserSettings> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }

    /// <summary>
    /// AgeInMonths and the other value-type fields are always mixed in. Reference fields go through
    /// Core overloads or are skipped when null.
    /// </summary>
    static int GetHashCodeCore(this ClinicalPatient x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + x.AgeInMonths.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.Audiometry);
        hash = hash * 23 + GetHashCodeCore(x.Experience);
        hash = hash * 23 + x.FittingRationaleId?.GetHashCode() ?? hash;
        hash = hash * 23 + x.Gender.GetHashCode();
        hash = hash * 23 + x.LanguageCategory.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.MeasuredAudiograms);
        hash = hash * 23 + GetHashCodeCore(x.PersonalizationRules);
        hash = hash * 23 + GetHashCodeCore(x.RealEarData);
        hash = hash * 23 + GetHashCodeCore(x.AutoFitPrintData);
        hash = hash * 23 + x.LanguageCode?.GetHashCode() ?? hash;
        hash = hash * 23 + GetHashCodeCore(x.ABRCorrections);
        hash = hash * 23 + GetHashCodeCore(x.InSituAudiometry);
        hash = hash * 23 + GetHashCodeCore(x.VerifitPrintData);
        hash = hash * 23 + GetHashCodeCore(x.HasSSD);
        hash = hash * 23 + GetHashCodeCore(x.SpeechmappingPrintData);
        hash = hash * 23 + x.PersonalizationProfileUpdated.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.IsBCAudiogramExcluded);
        hash = hash * 23 + GetHashCodeCore(x.AudibleContrastThreshold);
        hash = hash * 23 + x.SelectedPersonalizationMethod.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.ClientConsents);
        return hash;
    }

    static int GetHashCodeCore(this SocialClient x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Cosi);
        hash = hash * 23 + GetHashCodeCore(x.Cow);
        hash = hash * 23 + GetHashCodeCore(x.PersonalizationQuestionnaires);
        hash = hash * 23 + GetHashCodeCore(x.RemoteAssistanceData);
        return hash;
    }

    static int GetHashCodeCore(this TechnicalData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.BatteryReplacementHistory);
        hash = hash * 23 + GetHashCodeCore(x.LastConnectedSerialNumbers);
        hash = hash * 23 + GetHashCodeCore(x.SerialNumbersOfCountedDemoHIs);
        return hash;
    }

    /// <summary>
    /// Nullable strings and ids such as PinCode and SerialNumber are skipped when null. Value
    /// fields such as PinExpiryDate and GainReduction always contribute.
    /// </summary>
    static int GetHashCodeCore(this InstrumentSelectionData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + x.AcousticsVerified.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.InstrumentKey);
        hash = hash * 23 + x.PinCode?.GetHashCode() ?? hash;
        hash = hash * 23 + x.PinExpiryDate.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.Programs);
        hash = hash * 23 + x.SerialNumber?.GetHashCode() ?? hash;
        hash = hash * 23 + GetHashCodeCore(x.BlePairedDevices);
        hash = hash * 23 + x.CompanionSerialNumber?.GetHashCode() ?? hash;
        hash = hash * 23 + x.GapDeviceName?.GetHashCode() ?? hash;
        hash = hash * 23 + x.GapDeviceNameLength.GetHashCode();
        hash = hash * 23 + x.FirmwareVersion?.GetHashCode() ?? hash;
        hash = hash * 23 + x.FirmwareVersionProxy?.GetHashCode() ?? hash;
        hash = hash * 23 + x.GainReduction.GetHashCode();
        hash = hash * 23 + x.ThisCompanionId?.GetHashCode() ?? hash;
        hash = hash * 23 + x.OtherCompanionId?.GetHashCode() ?? hash;
        hash = hash * 23 + GetHashCodeCore(x.CompletedAutomaticAdaptation);
        hash = hash * 23 + x.SoftwareRevision?.GetHashCode() ?? hash;
        hash = hash * 23 + x.PrimaryAppVersion?.GetHashCode() ?? hash;
        hash = hash * 23 + x.PrimaryAppVersionProxy?.GetHashCode() ?? hash;
        hash = hash * 23 + x.MaintenanceAppVersion?.GetHashCode() ?? hash;
        hash = hash * 23 + x.MaintenanceAppVersionProxy?.GetHashCode() ?? hash;
        hash = hash * 23 + x.SupportsWirelessUpgrade.GetHashCode();
        hash = hash * 23 + x.IsInstrumentInFirmwareUpdateProcess.GetHashCode();
        hash = hash * 23 + x.BrandedProductModelVersion.GetHashCode();
        hash = hash * 23 + x.IsDemoFlexInstrument.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.DemoFlexPossibleInternalModels);
        hash = hash * 23 + x.DemoFlexCounter.GetHashCode();
        hash = hash * 23 + GetHashCodeCore(x.TrialPeriodData);
        hash = hash * 23 + GetHashCodeCore(x.SmartSpeakerModuleData);
        hash = hash * 23 + GetHashCodeCore(x.SetIdentityResolvingKey);
        hash = hash * 23 + x.InstrumentGeneration?.GetHashCode() ?? hash;
        hash = hash * 23 + x.BrandedInstrumentStyleName?.GetHashCode() ?? hash;
        return hash;
    }

    /// <summary>
    /// Left and Right sessions are hashed separately, so a change on one side alone changes the
    /// result.
    /// </summary>
    static int GetHashCodeCore(this Sideable<MemorySession> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }

    static int GetHashCodeCore(this Sideable<HIProdRegs> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }


    /// <summary>
    /// Guid is a value type, so Left and Right are hashed directly with no null checks.
    /// </summary>
    static int GetHashCodeCore(this Sideable<Guid> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + x.Left.GetHashCode();
        hash = hash * 23 + x.Right.GetHashCode();
        return hash;
    }


    /// <summary>
    /// Audiogram and PhaseSpectrum are routed to their own overloads before the base fields are
    /// read. Their hash then depends on whatever those overloads combine, not on the Frequencies
    /// and Values below.
    /// </summary>
    static int GetHashCodeCore(this Spectrum x) {
        if (x == null) {
            return 0;
        }
        // Keep the subtype checks ahead of the base hashing. Moving them after it would hash
        // subclasses only by Frequencies and Values.
        if (x is Audiogram audiogram) {
            return audiogram.GetHashCodeCore();
        } else if (x is PhaseSpectrum phase) {
            return phase.GetHashCodeCore();
        }
        // Only plain Spectrum instances reach this point.
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Frequencies);
        hash = hash * 23 + GetHashCodeCore(x.Values);
        return hash;
    }

    static int GetHashCodeCore(this Sideable<GenericHiData> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }

    static int GetHashCodeCore(this GainsBlockedData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.ProgramGainsBlocked);
        return hash;
    }

    static int GetHashCodeCore(this DictionaryProperty x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        // A null Name is skipped. A property with a null Name and a given Value therefore hashes
        // as if only Value were set.
        hash = hash * 23 + x.Name?.GetHashCode() ?? hash;
        hash = hash * 23 + GetHashCodeCore(x.Value);
        return hash;
    }

    static int GetHashCodeCore(this NonSharedEndUserSettings x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.SoundEqualizerData);
        return hash;
    }

    static int GetHashCodeCore(this Audiometry x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + x.AudiometryMethod.GetHashCode();
        hash = hash * 23 + x.AudiometryTransducer.GetHashCode();
        hash = hash * 23 + x.AudiometryUnit.GetHashCode();
        return hash;
    }
    /// <summary>
    /// Left and Right are hashed with their own GetHashCode, with no Core overload.
    /// </summary>
    static int GetHashCodeCore(this Sideable<ClientExperience> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + x.Left.GetHashCode();
        hash = hash * 23 + x.Right.GetHashCode();
        return hash;
    }
    static int GetHashCodeCore(this Sideable<AudiogramSet> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }
    static int GetHashCodeCore(this Sideable<RealEarData> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }
    static int GetHashCodeCore(this Sideable<AutoFitPrintData> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }
    static int GetHashCodeCore(this InSituAudiometryData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Audiogram);
        hash = hash * 23 + x.UseInSituAudiogram.GetHashCode();
        return hash;
    }

    static int GetHashCodeCore(this VerifitPrintData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.InstrumentData);
        hash = hash * 23 + GetHashCodeCore(x.AcousticOptions);
        hash = hash * 23 + GetHashCodeCore(x.RemFeatures);
        hash = hash * 23 + GetHashCodeCore(x.MeasurementResults);
        hash = hash * 23 + GetHashCodeCore(x.MeasurementSetups);
        hash = hash * 23 + GetHashCodeCore(x.VerifitRECDs);
        hash = hash * 23 + GetHashCodeCore(x.Audiograms);
        hash = hash * 23 + x.ToRemove.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Booleans are hashed directly, so this depends only on the two flags and their order.
    /// </summary>
    static int GetHashCodeCore(this Sideable<bool> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + x.Left.GetHashCode();
        hash = hash * 23 + x.Right.GetHashCode();
        return hash;
    }

    static int GetHashCodeCore(this Sideable<SpeechmappingPrintData> x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + GetHashCodeCore(x.Left);
        hash = hash * 23 + GetHashCodeCore(x.Right);
        return hash;
    }

    static int GetHashCodeCore(this AudibleContrastThresholdData x) {
        if (x == null) {
            return 0;
        }
        int hash = 17;
        hash = hash * 23 + x.ActValue.GetHashCode();
        // ModificationDate is part of the hash, so changing only the date counts as a change.
        hash = hash * 23 + x.ModificationDate.GetHashCode();
        return hash;
    }

    #endregion
}
