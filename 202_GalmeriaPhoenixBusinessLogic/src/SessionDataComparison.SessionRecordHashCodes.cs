/*
 * Structural equality and hash codes for a session data tree. The AreEqualCore overloads compare
 * arrays slot by slot and pass each element to the matching element-level overload. The
 * GetHashCodeCore extension overloads walk the same tree from SessionData downward. Each one folds
 * its members, in a fixed order, into a running value seeded with OffsetValue and multiplied by
 * OffsetBase before each member is added. Nested objects go through their own overload, and simple
 * members use their own GetHashCode. A null object at any level contributes 0.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.BusinessLogic;

public static partial class SessionDataComparison {
    #region Utility
    /// <summary>
    /// Two null arrays are equal, and a null array never equals a non-null one. Otherwise the
    /// lengths must match and each position is checked in order, stopping at the first mismatch.
    /// For example, [a, b] and [b, a] are unequal even when both hold the same options.
    /// </summary>
    static bool AreEqualCore(AcousticOption[] x, AcousticOption[] y) {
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
    /// Follows the same null, length and ordering rules as the AcousticOption overload. Each pair
    /// of Answer elements is passed to the element overload of AreEqualCore, and the loop stops at
    /// the first pair it rejects.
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
    /// Rule states are compared by position, so the same states stored in a different order count
    /// as a difference. Two empty arrays are equal because the loop never runs.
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
    /// The jagged array is compared row by row through the int[] overload of AreEqualCore, so how a
    /// null row is treated depends on that overload. An outer array of length 2 never equals one of
    /// length 3, whatever the rows hold.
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
    /// Root of the hash walk, which combines every top-level session member and then the two status
    /// flags. The result depends on member order, so moving a line changes every stored or compared
    /// hash. If these hashes are paired with equality checks, a member that takes part in equality
    /// needs a line here as well, or equal sessions could hash differently. The multiplications
    /// wrap around rather than throw when the code runs unchecked, which is the C# default.
    /// </summary>
    static int GetHashCodeCore(this SessionData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        // The ?? binds looser than +, so a null SessionId makes the whole lifted sum null and hash
        // keeps its previous value. The member is skipped entirely instead of adding a term.
        hash = hash * OffsetBase + x.SessionId?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + GetHashCodeCore(x.ClientData);
        hash = hash * OffsetBase + GetHashCodeCore(x.InstrumentSelection);
        hash = hash * OffsetBase + GetHashCodeCore(x.MemorySessions);
        hash = hash * OffsetBase + GetHashCodeCore(x.HISystemConfiguration);
        hash = hash * OffsetBase + GetHashCodeCore(x.FittingControlState);
        hash = hash * OffsetBase + GetHashCodeCore(x.OfficeSession);
        // This member uses its own GetHashCode rather than a GetHashCodeCore overload, so its hash
        // is whatever its type defines.
        hash = hash * OffsetBase + x.CommunicationMediumDetectionData?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + GetHashCodeCore(x.HcpPreferences);
        hash = hash * OffsetBase + GetHashCodeCore(x.FittingSoftwareVersion);
        hash = hash * OffsetBase + GetHashCodeCore(x.TemporaryData);
        hash = hash * OffsetBase + GetHashCodeCore(x.PersistedFittingSoftwareVersion);
        hash = hash * OffsetBase + GetHashCodeCore(x.FastView);
        hash = hash * OffsetBase + GetHashCodeCore(x.GainsBlockedData);
        hash = hash * OffsetBase + GetHashCodeCore(x.EndUserSettings);
        hash = hash * OffsetBase + GetHashCodeCore(x.NonSharedEndUserSettings);
        // bool.GetHashCode gives 1 for true and 0 for false, so these two flags add 1 or 0 after
        // each multiplication.
        hash = hash * OffsetBase + x.IsSaved.GetHashCode();
        hash = hash * OffsetBase + x.IsCompleted.GetHashCode();
        return hash;
    }

    /// <summary>
    /// With all three parts null, each step adds 0, giving OffsetValue × OffsetBase³. That value is
    /// usually nonzero, so an empty ClientData hashes differently from a null ClientData, which
    /// returns 0.
    /// </summary>
    static int GetHashCodeCore(this ClientData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.ClinicalPatient);
        hash = hash * OffsetBase + GetHashCodeCore(x.SocialClient);
        hash = hash * OffsetBase + GetHashCodeCore(x.TechnicalData);
        return hash;
    }

    /// <summary>
    /// Left is folded in before Right, so swapping the two sides generally changes the hash. A null
    /// side adds 0, but the multiplication for it still happens.
    /// </summary>
    static int GetHashCodeCore(this Sideable<InstrumentSelectionData> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }

    static int GetHashCodeCore(this SystemProdRegs x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.BinauralUnits);
        hash = hash * OffsetBase + GetHashCodeCore(x.HIProdRegs);
        return hash;
    }

    /// <summary>
    /// ActiveProgram, AreProgramsLinked and FittingMode use their own GetHashCode, and FittingId is
    /// passed to the overload whose parameter type matches it.
    /// </summary>
    static int GetHashCodeCore(this FittingControlState x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.ActiveProgram.GetHashCode();
        hash = hash * OffsetBase + x.AreProgramsLinked.GetHashCode();
        hash = hash * OffsetBase + x.FittingMode.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.FittingId);
        return hash;
    }

    /// <summary>
    /// Three nullable members come first and are skipped when null. The six flags that follow are
    /// always folded in.
    /// </summary>
    static int GetHashCodeCore(this OfficeSession x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.OfficeClientId?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.OfficeSessionId?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.ActiveAudiogram?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.IsNewAudiogram.GetHashCode();
        hash = hash * OffsetBase + x.IsNewPredictedRecd.GetHashCode();
        hash = hash * OffsetBase + x.ReevaluateMeasuredRecd.GetHashCode();
        hash = hash * OffsetBase + x.ChildAgeGroupChanged.GetHashCode();
        hash = hash * OffsetBase + x.FswAct.GetHashCode();
        hash = hash * OffsetBase + x.IsNewAct.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Nullable members are skipped when null, and the rest are folded in through their own
    /// GetHashCode. PediatricAgeGroup and ABRCorrections go through GetHashCodeCore overloads
    /// instead. A new preference field changes nothing here until a line is added for it.
    /// </summary>
    static int GetHashCodeCore(this HcpPreferenceData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.DefaultTubing?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.DefaultLanguage?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.DefaultLanguageCategory.GetHashCode();
        hash = hash * OffsetBase + x.AdultDefaultRationale?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.AdultDefaultSPUPRationale?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.ChildDefaultRationale?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.CurrentPassword?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.DefaultPasswordDuration.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.PediatricAgeGroup);
        hash = hash * OffsetBase + x.DataLoggingEnabled.GetHashCode();
        hash = hash * OffsetBase + x.ApplicationPreference?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.DefaultTinnitusNoiseType?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.AudiometryTransducer?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.AudiometryMethod?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.MeasurementUnit?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + GetHashCodeCore(x.ABRCorrections);
        hash = hash * OffsetBase + x.AssignTelecoilProgramAsP2.GetHashCode();
        hash = hash * OffsetBase + x.IsPediatricFittingModeAllowed.GetHashCode();
        hash = hash * OffsetBase + x.ShowPediatricPanelAtLeastOnce.GetHashCode();
        hash = hash * OffsetBase + x.ShowClassicFeedbackLimits.GetHashCode();
        hash = hash * OffsetBase + x.InstrumentErrorLoggingEnabled.GetHashCode();
        hash = hash * OffsetBase + x.RemSoftInputLevel.GetHashCode();
        hash = hash * OffsetBase + x.RemLoudInputLevel.GetHashCode();
        hash = hash * OffsetBase + x.KeepMinimizedProbeGuide.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Assuming the version parts are ints, whose GetHashCode is the value itself, 1.2.3 with no
    /// prerelease hashes to ((OffsetValue × OffsetBase + 1) × OffsetBase + 2) × OffsetBase + 3. The
    /// null Prerelease is skipped and adds no further multiplication.
    /// </summary>
    static int GetHashCodeCore(this SoftwareVersion x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.MajorVersion.GetHashCode();
        hash = hash * OffsetBase + x.MinorVersion.GetHashCode();
        hash = hash * OffsetBase + x.PatchVersion.GetHashCode();
        hash = hash * OffsetBase + x.Prerelease?.GetHashCode() ?? hash;
        return hash;
    }

    /// <summary>
    /// BinauralValues and HiData are each hashed by the overload matching their declared type, and
    /// BinauralValues is folded in first.
    /// </summary>
    static int GetHashCodeCore(this GenericSystemData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.BinauralValues);
        hash = hash * OffsetBase + GetHashCodeCore(x.HiData);
        return hash;
    }

    /// <summary>
    /// The overload is chosen at compile time from the member's declared type. Any member declared
    /// as Sideable&lt;SoftwareVersion&gt; lands here, and each side is hashed by the
    /// SoftwareVersion overload.
    /// </summary>
    static int GetHashCodeCore(this Sideable<SoftwareVersion> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }

    /// <summary>
    /// Data goes through a GetHashCodeCore overload, while Format uses its own GetHashCode.
    /// </summary>
    static int GetHashCodeCore(this FastViewData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Data);
        hash = hash * OffsetBase + x.Format.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Each side goes to the GainsBlockedData overload, which returns 0 for a missing side.
    /// </summary>
    static int GetHashCodeCore(this Sideable<GainsBlockedData> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }

    /// <summary>
    /// Each side goes to the DictionaryProperty overload, which combines a name and a value for
    /// that side.
    /// </summary>
    static int GetHashCodeCore(this Sideable<DictionaryProperty> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }

    /// <summary>
    /// Each side goes to the NonSharedEndUserSettings overload, which hashes only its sound
    /// equalizer data.
    /// </summary>
    static int GetHashCodeCore(this Sideable<NonSharedEndUserSettings> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }

    /// <summary>
    /// The largest patient-level fold. Sided and nested members go through their own overloads.
    /// Nullable identifiers such as FittingRationaleId and LanguageCode are skipped when null, and
    /// the remaining scalar members add their own GetHashCode.
    /// </summary>
    static int GetHashCodeCore(this ClinicalPatient x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.AgeInMonths.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.Audiometry);
        hash = hash * OffsetBase + GetHashCodeCore(x.Experience);
        hash = hash * OffsetBase + x.FittingRationaleId?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.Gender.GetHashCode();
        hash = hash * OffsetBase + x.LanguageCategory.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.MeasuredAudiograms);
        hash = hash * OffsetBase + GetHashCodeCore(x.PersonalizationRules);
        hash = hash * OffsetBase + GetHashCodeCore(x.RealEarData);
        hash = hash * OffsetBase + GetHashCodeCore(x.AutoFitPrintData);
        hash = hash * OffsetBase + x.LanguageCode?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + GetHashCodeCore(x.ABRCorrections);
        hash = hash * OffsetBase + GetHashCodeCore(x.InSituAudiometry);
        hash = hash * OffsetBase + GetHashCodeCore(x.VerifitPrintData);
        hash = hash * OffsetBase + GetHashCodeCore(x.HasSSD);
        hash = hash * OffsetBase + GetHashCodeCore(x.SpeechmappingPrintData);
        hash = hash * OffsetBase + x.PersonalizationProfileUpdated.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.IsBCAudiogramExcluded);
        hash = hash * OffsetBase + GetHashCodeCore(x.AudibleContrastThreshold);
        hash = hash * OffsetBase + x.SelectedPersonalizationMethod.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.ClientConsents);
        return hash;
    }

    /// <summary>
    /// Each questionnaire and assistance member is hashed by the overload matching its declared
    /// type, in the listed order.
    /// </summary>
    static int GetHashCodeCore(this SocialClient x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Cosi);
        hash = hash * OffsetBase + GetHashCodeCore(x.Cow);
        hash = hash * OffsetBase + GetHashCodeCore(x.PersonalizationQuestionnaires);
        hash = hash * OffsetBase + GetHashCodeCore(x.RemoteAssistanceData);
        return hash;
    }

    /// <summary>
    /// The three history and serial-number collections are hashed through overloads, so how an
    /// empty collection differs from a null one is decided there.
    /// </summary>
    static int GetHashCodeCore(this TechnicalData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.BatteryReplacementHistory);
        hash = hash * OffsetBase + GetHashCodeCore(x.LastConnectedSerialNumbers);
        hash = hash * OffsetBase + GetHashCodeCore(x.SerialNumbersOfCountedDemoHIs);
        return hash;
    }

    /// <summary>
    /// The longest instrument fold. Every nullable member uses the ?? pattern and is skipped when
    /// null, while value members always add a term. Nested members such as InstrumentKey, Programs,
    /// BlePairedDevices and TrialPeriodData go through their own overloads.
    /// </summary>
    static int GetHashCodeCore(this InstrumentSelectionData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.AcousticsVerified.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.InstrumentKey);
        hash = hash * OffsetBase + x.PinCode?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.PinExpiryDate.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.Programs);
        hash = hash * OffsetBase + x.SerialNumber?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + GetHashCodeCore(x.BlePairedDevices);
        hash = hash * OffsetBase + x.CompanionSerialNumber?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.GapDeviceName?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.GapDeviceNameLength.GetHashCode();
        hash = hash * OffsetBase + x.FirmwareVersion?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.FirmwareVersionProxy?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.GainReduction.GetHashCode();
        hash = hash * OffsetBase + x.ThisCompanionId?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.OtherCompanionId?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + GetHashCodeCore(x.CompletedAutomaticAdaptation);
        hash = hash * OffsetBase + x.SoftwareRevision?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.PrimaryAppVersion?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.PrimaryAppVersionProxy?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.MaintenanceAppVersion?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.MaintenanceAppVersionProxy?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.SupportsWirelessUpgrade.GetHashCode();
        hash = hash * OffsetBase + x.IsInstrumentInFirmwareUpdateProcess.GetHashCode();
        hash = hash * OffsetBase + x.BrandedProductModelVersion.GetHashCode();
        hash = hash * OffsetBase + x.IsDemoFlexInstrument.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.DemoFlexPossibleInternalModels);
        hash = hash * OffsetBase + x.DemoFlexCounter.GetHashCode();
        hash = hash * OffsetBase + GetHashCodeCore(x.TrialPeriodData);
        hash = hash * OffsetBase + GetHashCodeCore(x.SmartSpeakerModuleData);
        hash = hash * OffsetBase + GetHashCodeCore(x.SetIdentityResolvingKey);
        hash = hash * OffsetBase + x.InstrumentGeneration?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + x.BrandedInstrumentStyleName?.GetHashCode() ?? hash;
        return hash;
    }

    /// <summary>
    /// Each side is hashed by the MemorySession overload, with the left side folded in first.
    /// </summary>
    static int GetHashCodeCore(this Sideable<MemorySession> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }

    /// <summary>
    /// Each side goes to the HIProdRegs overload, and SystemProdRegs reaches this through
    /// HIProdRegs.
    /// </summary>
    static int GetHashCodeCore(this Sideable<HIProdRegs> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }


    /// <summary>
    /// Guid is a value type, so both sides are hashed directly with Guid.GetHashCode and can never
    /// be null here. An empty Guid still contributes its own hash rather than being skipped.
    /// </summary>
    static int GetHashCodeCore(this Sideable<Guid> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.Left.GetHashCode();
        hash = hash * OffsetBase + x.Right.GetHashCode();
        return hash;
    }


    /// <summary>
    /// Subtypes are sent to their own overloads before the base fields are read, so an Audiogram or
    /// PhaseSpectrum gets its specialised hash. Only other spectra fall through to the plain
    /// frequency and value fold.
    /// </summary>
    static int GetHashCodeCore(this Spectrum x) {
        if (x == null) {
            return 0;
        }
        // Inside each branch the variable has the subtype's static type, so the call binds at
        // compile time to the more specific overload instead of calling this method again. The
        // type tests run in the order written.
        if (x is Audiogram audiogram) {
            return audiogram.GetHashCodeCore();
        } else if (x is PhaseSpectrum phase) {
            return phase.GetHashCodeCore();
        }
        // Frequencies are folded in before Values, so the same numbers stored in the other member
        // give a different hash.
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Frequencies);
        hash = hash * OffsetBase + GetHashCodeCore(x.Values);
        return hash;
    }

    static int GetHashCodeCore(this Sideable<GenericHiData> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }

    /// <summary>
    /// Even with one member, the result starts from OffsetValue. A GainsBlockedData whose
    /// ProgramGainsBlocked is null hashes to OffsetValue × OffsetBase, not to 0.
    /// </summary>
    static int GetHashCodeCore(this GainsBlockedData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.ProgramGainsBlocked);
        return hash;
    }

    /// <summary>
    /// A null Name is skipped, and Value is hashed through its GetHashCodeCore overload.
    /// </summary>
    static int GetHashCodeCore(this DictionaryProperty x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.Name?.GetHashCode() ?? hash;
        hash = hash * OffsetBase + GetHashCodeCore(x.Value);
        return hash;
    }

    /// <summary>
    /// Only SoundEqualizerData takes part, so any other setting on this type does not affect the
    /// hash.
    /// </summary>
    static int GetHashCodeCore(this NonSharedEndUserSettings x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.SoundEqualizerData);
        return hash;
    }

    /// <summary>
    /// All three audiometry settings are folded in through their own GetHashCode, with no null
    /// checks.
    /// </summary>
    static int GetHashCodeCore(this Audiometry x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.AudiometryMethod.GetHashCode();
        hash = hash * OffsetBase + x.AudiometryTransducer.GetHashCode();
        hash = hash * OffsetBase + x.AudiometryUnit.GetHashCode();
        return hash;
    }
    /// <summary>
    /// Both sides are hashed through ClientExperience's own GetHashCode instead of a
    /// GetHashCodeCore overload.
    /// </summary>
    static int GetHashCodeCore(this Sideable<ClientExperience> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.Left.GetHashCode();
        hash = hash * OffsetBase + x.Right.GetHashCode();
        return hash;
    }
    /// <summary>
    /// Each side goes to the AudiogramSet overload, which is reached from
    /// ClinicalPatient.MeasuredAudiograms.
    /// </summary>
    static int GetHashCodeCore(this Sideable<AudiogramSet> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }
    static int GetHashCodeCore(this Sideable<RealEarData> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }
    static int GetHashCodeCore(this Sideable<AutoFitPrintData> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }
    /// <summary>
    /// Audiogram is folded in before the UseInSituAudiogram flag, so the same audiogram hashes
    /// differently depending on that flag.
    /// </summary>
    static int GetHashCodeCore(this InSituAudiometryData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Audiogram);
        hash = hash * OffsetBase + x.UseInSituAudiogram.GetHashCode();
        return hash;
    }

    /// <summary>
    /// The seven print-data groups are hashed through overloads in a fixed order, and the ToRemove
    /// flag is added last.
    /// </summary>
    static int GetHashCodeCore(this VerifitPrintData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.InstrumentData);
        hash = hash * OffsetBase + GetHashCodeCore(x.AcousticOptions);
        hash = hash * OffsetBase + GetHashCodeCore(x.RemFeatures);
        hash = hash * OffsetBase + GetHashCodeCore(x.MeasurementResults);
        hash = hash * OffsetBase + GetHashCodeCore(x.MeasurementSetups);
        hash = hash * OffsetBase + GetHashCodeCore(x.VerifitRECDs);
        hash = hash * OffsetBase + GetHashCodeCore(x.Audiograms);
        hash = hash * OffsetBase + x.ToRemove.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Left true and Right false give (OffsetValue × OffsetBase + 1) × OffsetBase + 0. Left false
    /// and Right true give (OffsetValue × OffsetBase) × OffsetBase + 1, so the two cases differ.
    /// </summary>
    static int GetHashCodeCore(this Sideable<bool> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.Left.GetHashCode();
        hash = hash * OffsetBase + x.Right.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Each side goes to the SpeechmappingPrintData overload, with the left side folded in first.
    /// </summary>
    static int GetHashCodeCore(this Sideable<SpeechmappingPrintData> x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + GetHashCodeCore(x.Left);
        hash = hash * OffsetBase + GetHashCodeCore(x.Right);
        return hash;
    }

    /// <summary>
    /// Both members use their own GetHashCode, so a change in only ModificationDate still changes
    /// the hash.
    /// </summary>
    static int GetHashCodeCore(this AudibleContrastThresholdData x) {
        if (x == null) {
            return 0;
        }
        int hash = OffsetValue;
        hash = hash * OffsetBase + x.ActValue.GetHashCode();
        hash = hash * OffsetBase + x.ModificationDate.GetHashCode();
        return hash;
    }

    #endregion
}
