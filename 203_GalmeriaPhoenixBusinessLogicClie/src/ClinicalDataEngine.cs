/*
 * Reads and writes a patient's basic personal profile (age, gender, language, fitting rationale,
 * experience) on the session's clinical patient, and works out which represcription cases follow
 * from a change. SetBasicPersonalProfile is the main path. It compares the stored patient with the
 * incoming profile, syncs program rationales, flags the profile as updated and overwrites the
 * patient fields. It then lets the pediatric, personalization, real-ear and autofit engines react.
 * Behaviour branches on the fitting-rationale-assignment variant: per-HI writes one rationale into
 * every program, per-program edits slots through the program engine. Most collaborators are Lazy
 * and resolved on first use, and SessionData is the mutable state the methods change in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine;
using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine;

/// <inheritdoc cref="IClinicalDataEngine" />
[Export(typeof(IClinicalDataEngine), IsSingleton = true)]
public partial class ClinicalDataEngine : IClinicalDataEngine, ILoggable
{
    /// <summary>
    /// Exact, case-sensitive string comparison against two rationale names; null or any other name
    /// gives false. Being static, it touches no instance state.
    /// </summary>
    internal static bool IsDslRationale(string rationaleName)
    {
        return rationaleName == "FVM.FittingRationale.DSL50aAdult" || rationaleName == "FVM.FittingRationale.DSL50aPaed";
    }

    /// <summary>
    /// The logging interface.
    /// </summary>
    public ILogging? Logging => logging?.Value;

    /// <summary>
    /// Key of the variability-model variant that decides how rationales are assigned; the two
    /// constants below are the only values the code branches on. An unrecognized value makes most
    /// branches do nothing, but makes UpdateRationale throw.
    /// </summary>
    private const string FittingRationaleAssignment = "FSVM.FittingRationaleAssignment";
    private const string RationalePerHI = "FSVM.FittingRationaleAssignment.RationalePerHI";
    private const string RationalePerProgram = "FSVM.FittingRationaleAssignment.RationalePerProgram";

    /// <summary>
    /// Lazy dependencies are only resolved when .Value is first read; autoFitEngine and
    /// variabilityModel are injected directly and used as given.
    /// </summary>
    private readonly Lazy<IPersonalizationEngine> personalizationEngine;
    private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
    private readonly Lazy<IRealEarEngine> realEarEngine;
    private readonly IAutoFitEngine autoFitEngine;
    private readonly Lazy<IPrescriptionEngine> prescriptionEngine;
    private readonly Lazy<IPediatricFittingModeEngine> pediatricFittingModeEngine;
    private readonly Lazy<IProgramEngine> programEngine;
    private readonly IQueryVariabilityModel variabilityModel;
    /// <summary>
    /// May be null when no logger was supplied, in which case Logging also yields null.
    /// </summary>
    private readonly Lazy<ILogging<ClinicalDataEngine>>? logging;

    /// <summary>
    /// Creates a new instance of <see cref="ClinicalDataEngine"/>.
    /// </summary>
    /// <param name="personalizationEngine">The personalization engine.</param>
    /// <param name="componentConfiguration">The component configuration.</param>
    /// <param name="realEarEngine">The real-ear engine.</param>
    /// <param name="autoFitEngine">The autofit engine.</param>
    /// <param name="prescriptionEngine">The prescription engine.</param>
    /// <param name="pediatricFittingModeEngine">The pediatric fitting mode engine.</param>
    /// <param name="programEngine">The program engine</param>
    /// <param name="variabilityModel">The variability model</param>
    /// <param name="logging">The optional logging.</param>
    [ImportingConstructor]
    public ClinicalDataEngine(Lazy<IPersonalizationEngine> personalizationEngine,
        Lazy<IQueryComponentConfiguration> componentConfiguration,
        Lazy<IRealEarEngine> realEarEngine,
        IAutoFitEngine autoFitEngine,
        Lazy<IPrescriptionEngine> prescriptionEngine,
        Lazy<IPediatricFittingModeEngine> pediatricFittingModeEngine,
        Lazy<IProgramEngine> programEngine,
        IQueryVariabilityModel variabilityModel,
        [Instance(IsOptional = true)] Lazy<ILogging<ClinicalDataEngine>>? logging = null)
    {
        this.personalizationEngine = personalizationEngine;
        this.componentConfiguration = componentConfiguration;
        this.realEarEngine = realEarEngine;
        this.autoFitEngine = autoFitEngine;
        this.prescriptionEngine = prescriptionEngine;
        this.pediatricFittingModeEngine = pediatricFittingModeEngine;
        this.programEngine = programEngine;
        this.variabilityModel = variabilityModel;
        this.logging = logging;
    }

    /// <inheritdoc />
    public BasicPersonalProfile? GetBasicPersonalProfile(SessionData? sessionData)
    {
        // A null session is logged as an error and yields null without touching any patient data.
        if (sessionData == null)
        {
            this.Log().Error("GetBasicPersonalProfile: invalid session. Call ignored");
            return null;
        }

        var patient = sessionData.ClientData.ClinicalPatient;
        // Under RationalePerHI, an empty rationale is filled in from the first fitted side's first
        // program. With no instruments, it falls back to the HCP's child or adult default, chosen
        // by the patient's age. This writes to the stored patient, not only to the returned
        // profile.
        if (variabilityModel.GetVariant(FittingRationaleAssignment) == RationalePerHI
            && string.IsNullOrWhiteSpace(patient.FittingRationaleId))
        {
            // Example: with both sides fitted, this takes the P1 rationale of whichever side
            // StrictSides yields first. The ?. with == true makes a null InstrumentSelection count
            // as having no instruments.
            patient.FittingRationaleId =
                sessionData.InstrumentSelection?.StrictSides().Any() == true
                    ? sessionData.InstrumentSelection.StrictSides()
                        .Select(s => sessionData.InstrumentSelection
                            .Value(s).Programs[ProgramId.P1].RationaleName).FirstOrDefault()
                    : (IsChild(patient)
                        ? sessionData.HcpPreferences.ChildDefaultRationale
                        : sessionData.HcpPreferences.AdultDefaultRationale);
        }
        // Delegates to the private overload, which copies the (possibly just updated) patient
        // fields into a new profile.
        return GetBasicPersonalProfile(patient);
    }
    /// <summary>
    /// Builds a fresh profile object from the patient. A null patient is logged as a warning and
    /// gives null, which callers using ! must not receive.
    /// </summary>
    private BasicPersonalProfile? GetBasicPersonalProfile(ClinicalPatient? clinicalPatient)
    {
        if (clinicalPatient == null)
        {
            this.Log().Warn("GetBasicPersonalProfile: invalid ClinicalPatient. Call ignored");
            return null;
        }

        var profile = new BasicPersonalProfile
        {
            AgeInMonths = clinicalPatient.AgeInMonths,
            Gender = clinicalPatient.Gender,
            LanguageCategory = clinicalPatient.LanguageCategory,
            LanguageCode = clinicalPatient.LanguageCode,
            FittingRationale = clinicalPatient.FittingRationaleId,
            Experience = clinicalPatient.Experience,
        };
        // Only the returned profile gets a default Experience for both sides; a null Experience on
        // the stored patient stays null.
        profile.Experience ??= new Sideable<ClientExperience>
        {
            Left = default,
            Right = default,
        };
        return profile;
    }

    /// <inheritdoc />
    public ReprescriptionCase[] SetBasicPersonalProfile(SessionData? sessionData, BasicPersonalProfile? personalProfile)
    {
        if (sessionData == null)
        {
            this.Log().Error("SetBasicPersonalProfile: invalid session. Call ignored");
            // Both null checks return an empty case array and leave the session unchanged.
            return [];
        }

        if (personalProfile == null)
        {
            this.Log().Error("SetBasicPersonalProfile: null BasicPersonalProfile passed to {0}. call ignored",
                sessionData.SessionId);
            return [];
        }

        var clinicalPatient = sessionData.ClientData.ClinicalPatient;
        // Ensures FittingControlState exists because FittingMode is read from it immediately below
        // and again near the end.
        sessionData.FittingControlState = sessionData.FittingControlState ?? new();
        // The caller's LanguageCategory is always replaced by one derived from LanguageCode
        // through the component configuration.
        personalProfile.LanguageCategory = LanguageHelper.GetTonality(componentConfiguration.Value, personalProfile.LanguageCode);
        // The comparer is only built in OfficeSession mode. Otherwise it stays null, so the steps
        // below that set comparer flags skip that work and the represcription helper receives
        // null.
        ProfileComparer? comparer = null;

        if (sessionData.FittingControlState.FittingMode == FittingMode.OfficeSession)
        {
            comparer = CompareProfiles(sessionData, personalProfile);
        }

        // Snapshot of the current rules, each taken through Copy(), made before
        // CheckPersonalizationRules may replace the array; a null array stays null so the later
        // equality check sees "no previous rules".
        PersonalizationRule[]? previousRules = null;
        if (sessionData.ClientData.ClinicalPatient.PersonalizationRules != null)
        {
            var rulesList = new List<PersonalizationRule>(sessionData.ClientData.ClinicalPatient.PersonalizationRules.Length);
            foreach (var p in sessionData.ClientData.ClinicalPatient.PersonalizationRules)
            {
                rulesList.Add(p.Copy());
            }
            previousRules = rulesList.ToArray();
        }

        // Under RationalePerHI this writes the incoming rationale into every program on every
        // side, and marks the comparer when a rationale changes. It is called before the patient
        // fields are overwritten, so comparer was built from the previous state.
        SetPatientRationaleChanged(sessionData, comparer, personalProfile.FittingRationale);

        // Must run while the patient still holds its old values, because it compares them against
        // the incoming profile.
        IsProfileUpdated(sessionData, personalProfile);

        // Kept so the RECD measurement check at the end can see the age before this update.
        var originalAge = clinicalPatient.AgeInMonths;
        // From here the stored patient mirrors the incoming profile; Experience is taken as
        // passed, including null.
        clinicalPatient.LanguageCode = personalProfile.LanguageCode;
        clinicalPatient.LanguageCategory = personalProfile.LanguageCategory;
        clinicalPatient.FittingRationaleId = personalProfile.FittingRationale;
        clinicalPatient.AgeInMonths = personalProfile.AgeInMonths;
        clinicalPatient.Gender = personalProfile.Gender;
        clinicalPatient.Experience = personalProfile.Experience;

        // Runs after the overwrite so the pediatric engine sees the new age.
        pediatricFittingModeEngine.Value.TryToEnterPediatricFittingMode(sessionData);
        CheckPersonalizationRules(sessionData, comparer, previousRules);
        // Derives the cases from the comparer flags set above; its result is also the method's
        // return value.
        var represcriptionCases = ClientUpdateReprescribeHelper.GetReprescriptionCasesForProfileUpdate(realEarEngine.Value,
            sessionData, comparer);

        // A rationale or profile change removes the REAG correction on both sides.
        if (represcriptionCases.Any(rc => rc.Cause == ReprescriptionCause.FittingRationaleChanged
                                          || rc.Cause == ReprescriptionCause.ProfileChanged))
        {
            this.autoFitEngine.RemoveReagCorrection(sessionData, StrictSide.Left);
            this.autoFitEngine.RemoveReagCorrection(sessionData, StrictSide.Right);
        }

        // A rationale or age change marks that a new predicted RECD is needed.
        if (represcriptionCases.Any(rc => rc.Cause == ReprescriptionCause.FittingRationaleChanged
                                          || rc.Cause == ReprescriptionCause.AgeChanged))
        {
            sessionData.OfficeSession.IsNewPredictedRecd = true;
        }

        if (sessionData.FittingControlState.FittingMode == FittingMode.OfficeSession)
        {
            CheckIfMeasurementRecdShallBeReevaluated(sessionData, originalAge);
        }

        return represcriptionCases;
    }

    /// <summary>
    /// Asks the personalization engine for rules matching the updated patient and compares them
    /// with the snapshot. When they differ, it stores the new rules and then either flags the
    /// comparer (office session) or re-prescribes acoustics for every fitted side.
    /// </summary>
    private void CheckPersonalizationRules(SessionData sessionData, ProfileComparer? comparer, PersonalizationRule[]? currentRules)
    {
        var updatedPersonalizationRules = personalizationEngine.Value.GetPersonalizationRules(sessionData.ClientData, sessionData.InstrumentSelection);
        // Only the first P1 rationale name is used in the comparison below.
        var rationaleName = Helper.GetP1RationaleNames(sessionData);

        if (!Helper.ArePersonalizationRulesEqual(currentRules, updatedPersonalizationRules, rationaleName.AsEnumerable().FirstOrDefault()))
        {
            sessionData.ClientData.ClinicalPatient.PersonalizationRules = updatedPersonalizationRules;

            //If the Personalization Rules are updated during the Initial Fitting, it shall be regarded as a change of Profile.
            if (sessionData.FittingControlState.FittingMode == FittingMode.OfficeSession && comparer != null)
            {
                comparer.PersonalizationRuleChanged = true;
                // Returning here leaves acoustic options untouched in this method; the comparer
                // flag feeds the represcription cases instead.
                return;
            }

            if (sessionData.InstrumentSelection is not null)
            {
                // A change to personalization rules affects all slots, so the prescription engine is
                // asked once and its output is applied to every side.
                var result = prescriptionEngine.Value
                    .PrescribeAcoustics(clientData: sessionData.ClientData is { } clientData
                                            ? DataConverters.ToClinicalPatientData(clientData.ClinicalPatient)
                                            : null,
                                        instrumentSelections: sessionData.InstrumentSelection,
                                        hcpPreferenceData: sessionData.HcpPreferences);

                // Each side takes its own entry from the single prescription result: the acoustic
                // options go onto the instrument key, and the verification state is copied
                // alongside.
                foreach (var side in sessionData.InstrumentSelection.StrictSides())
                {
                    sessionData.InstrumentSelection.Value(side).InstrumentKey
                        .SetAcousticOptions(result.Value(side).AcousticOptions);
                    sessionData.InstrumentSelection.Value(side).AcousticsVerified = result.Value(side).AcousticsVerified;
                }
            }
        }
    }

    /// <summary>
    /// Returns nothing despite its name. It clears IsSaved and may set
    /// PersonalizationProfileUpdated when the incoming profile differs from the stored patient.
    /// Example: with no instruments and only the rationale differing, IsSaved becomes false but the
    /// update flag stays unset.
    /// </summary>
    private void IsProfileUpdated(SessionData sessionData, BasicPersonalProfile personalProfile)
    {
        if (sessionData == null || personalProfile == null)
        {
            return;
        }

        if (CompareProfiles(sessionData, personalProfile).ProfilesAreEqual == false)
        {
            sessionData.IsSaved = false;
            if (sessionData.InstrumentSelection == null || !sessionData.InstrumentSelection.StrictSides().Any())
            {
                // The second comparison reuses the new rationale on both sides, so it reports
                // equal exactly when the rationale was the only difference.
                if (CompareProfiles(sessionData, personalProfile, false).ProfilesAreEqual)
                {
                    // If there are no instruments and the profile is the same except for the fitting rationale, the profile is not updated
                    return;
                }
            }
            // Only ever set to true here; clearing the flag is not done by this class.
            sessionData.ClientData.ClinicalPatient.PersonalizationProfileUpdated = true;
        }
    }

    /// <inheritdoc />
    public bool IsChild(int ageInMonths)
    {
        return Helper.IsChild(ageInMonths);
    }

    /// <inheritdoc />
    public bool IsChild(ClientData? clientData)
    {
        return IsChild(clientData?.ClinicalPatient);
    }

    /// <inheritdoc />
    public bool IsChild(ClinicalPatient? clinicalPatient)
    {
        // A null patient counts as not a child.
        return clinicalPatient != null && IsChild(clinicalPatient.AgeInMonths);
    }

    /// <inheritdoc />
    public ReprescriptionCase[] GetReprescriptionCasesForAgeAndGenderChange(SessionData? sessionData, int previousAge, GenderId previousGender)
    {
        if (sessionData is null)
        {
            return [];
        }

        // Both profiles are built from the same stored patient, which the caller must already have
        // updated; only the first gets the previous age and gender put back.
        var previousPatient = GetBasicPersonalProfile(sessionData.ClientData?.ClinicalPatient)!;
        previousPatient.AgeInMonths = previousAge;
        previousPatient.Gender = previousGender;

        var newPatient = GetBasicPersonalProfile(sessionData.ClientData?.ClinicalPatient)!;
        var comparer = new ProfileComparer(previousPatient, newPatient, componentConfiguration.Value);

        // Extra rationale flags are only raised for an adult-to-child transition, and which flag
        // depends on the assignment variant; any other variant raises none.
        if (comparer.AdultToChildAgeChange)
        {
            switch (variabilityModel.GetVariant(FittingRationaleAssignment))
            {
                case RationalePerProgram:
                    comparer.P1RationaleChangedDueToAgeChange = true;
                    break;
                case RationalePerHI:
                    comparer.PatientRationaleChanged = true;
                    break;
            }
        }

        return ClientUpdateReprescribeHelper.GetReprescriptionCasesForProfileUpdate(realEarEngine.Value, sessionData, comparer);
    }


    /// <inheritdoc />
    public void CheckIfMeasurementRecdShallBeReevaluated(SessionData sessionData, int originalAge)
    {
        Helper.CheckIfMeasurementRecdShallBeReevaluated(sessionData, originalAge);
    }

    /// <inheritdoc />
    public bool UpdateRationaleFromAdultToChild(SessionData sessionData)
    {
        // A null session or null ClientData returns false without changes.
        if (sessionData?.ClientData is { } clientData)
        {
            var personalProfile = GetBasicPersonalProfile(clientData.ClinicalPatient)!;
            var changed = UpdateRationale(personalProfile, sessionData);

            // Only per-HI writes the chosen rationale back to the patient. Under per-program the
            // profile copy is discarded and programs carry the rationale.
            if (variabilityModel.GetVariant(FittingRationaleAssignment) == RationalePerHI)
            {
                sessionData.ClientData.ClinicalPatient.FittingRationaleId = personalProfile.FittingRationale;
            }

            return changed;
        }

        return false;
    }

    /// <inheritdoc />
    public Sideable<bool> UpdateUseBcAudiogram(SessionData sessionData, bool use)
    {
        // Returns per side whether the exclusion state actually flipped. Example: use = true with
        // Left previously excluded (true == use) gives Left = true, and Left becomes not excluded.
        // Missing ClientData, patient or exclusion objects are created on the way.
        var previousValue = new Sideable<bool>();

        var clientData = sessionData.ClientData ?? (sessionData.ClientData = new());
        var clinicalPatient = clientData.ClinicalPatient ?? (clientData.ClinicalPatient = new());
        var bcExcluded = clinicalPatient.IsBCAudiogramExcluded ?? (clinicalPatient.IsBCAudiogramExcluded = new Sideable<bool>());

        previousValue.Left = bcExcluded.Left == use;
        previousValue.Right = bcExcluded.Right == use;

        bcExcluded.Left = !use;
        bcExcluded.Right = !use;

        return previousValue;
    }

    #region Private methods

    /// <summary>
    /// Builds the current profile from the stored patient. With compareFittingRationale false it
    /// copies the new rationale in, so the rationale can never count as a difference.
    /// </summary>
    private ProfileComparer CompareProfiles(SessionData currentSessionData, BasicPersonalProfile newPersonalProfile, bool compareFittingRationale = true)
    {
        var currentProfile = new BasicPersonalProfile
        {
            AgeInMonths = currentSessionData.ClientData.ClinicalPatient.AgeInMonths,
            Gender = currentSessionData.ClientData.ClinicalPatient.Gender,
            Experience = currentSessionData.ClientData.ClinicalPatient.Experience,
            LanguageCode = currentSessionData.ClientData.ClinicalPatient.LanguageCode,
            LanguageCategory = currentSessionData.ClientData.ClinicalPatient.LanguageCategory,
            FittingRationale = compareFittingRationale ? currentSessionData.ClientData.ClinicalPatient.FittingRationaleId
                : newPersonalProfile.FittingRationale
        };
        return new(currentProfile, newPersonalProfile, componentConfiguration.Value);
    }

    private bool IsRationalAvailable(string rationaleName, HipcConfiguration instrumentId)
    {
        // The check only applies when the availability variant contains "ByModelAndFS" as a
        // substring; otherwise every rationale name is treated as available.
        if (variabilityModel.GetVariant("FSVM.FittingRationaleAvailability").Contains("ByModelAndFS"))
        {
            if (!variabilityModel.GetVariants(instrumentId.ToHearingDeviceConfiguration(), "FVM.FittingRationale").Contains(rationaleName))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Picks the instrument or no-instrument path, then replaces both sides' FittingId with fresh
    /// GUIDs when something changed and a FittingId exists.
    /// </summary>
    private bool UpdateRationale(BasicPersonalProfile personalProfile, SessionData sessionData)
    {
        var changed = sessionData.InstrumentSelection?.StrictSides().Any() == true
            ? UpdateRationaleHasInstruments(personalProfile, sessionData)
            : UpdateRationaleNoInstruments(personalProfile, sessionData);
        if (changed)
        {
            if (sessionData.FittingControlState?.FittingId != null)
            {
                sessionData.FittingControlState.FittingId.Left = Guid.NewGuid();
                sessionData.FittingControlState.FittingId.Right = Guid.NewGuid();
            }
        }
        return changed;
    }

    /// <summary>
    /// Under per-program this always returns false. Under per-HI the profile takes the HCP child
    /// default only when that default is non-null and differs from the current rationale.
    /// </summary>
    private bool UpdateRationaleNoInstruments(BasicPersonalProfile personalProfile, SessionData sessionData)
    {
        var changed = false;
        if (variabilityModel.GetVariant(FittingRationaleAssignment) == RationalePerHI)
        {
            var oldRationale = personalProfile.FittingRationale;
            var newRationale = sessionData.HcpPreferences?.ChildDefaultRationale;
            if (newRationale != null && newRationale != oldRationale)
            {
                changed = true;
                personalProfile.FittingRationale = newRationale;
            }
        }
        return changed;
    }

    /// <summary>
    /// For each fitted side, proposes the HCP child default, falling back per instrument when the
    /// availability check rejects it; a null selection gives an empty Sideable.
    /// </summary>
    private Sideable<string> GetUpdatedRationales(SessionData sessionData)
    {
        var newRationales = new Sideable<string>();
        var sides = sessionData.InstrumentSelection?.StrictSides();
        if (sides == null)
        {
            return newRationales;
        }
        foreach (var side in sides)
        {
            var oldRationale = sessionData.InstrumentSelection.Value(side).Programs[ProgramId.P1].RationaleName;
            var newRationale = sessionData.HcpPreferences?.ChildDefaultRationale;

            if (!IsRationalAvailable(newRationale, sessionData.InstrumentSelection.Value(side).InstrumentKey))
            {
                newRationale = GetFallbackRationale(sessionData.ClientData, sessionData.InstrumentSelection.Value(side).InstrumentKey);
            }

            // A side is added only when its rationale actually differs from its P1 rationale, so
            // an empty result means nothing changed.
            if (newRationale != null && !oldRationale.Equals(newRationale))
            {
                newRationales.Assign(side, newRationale);
            }
        }
        return newRationales;
    }

    /// <summary>
    /// Any side present in the returned Sideable means a change; only those sides are handed on.
    /// </summary>
    private bool UpdateRationaleHasInstruments(BasicPersonalProfile personalProfile, SessionData sessionData)
    {
        var newRationales = GetUpdatedRationales(sessionData);
        var changed = newRationales.AsEnumerable().Any();
        if (changed)
        {
            UpdateRationale(personalProfile, sessionData, newRationales);
        }
        return changed;
    }

    /// <summary>
    /// Under per-HI, every program on every fitted side takes the new rationale. The comparer is
    /// flagged when any program held a different one or the patient's stored rationale differs.
    /// Example: patient X, all programs X, new Y gives the flag.
    /// </summary>
    private void SetPatientRationaleChanged(SessionData sessionData, ProfileComparer? comparer, string newRationale)
    {
        if (variabilityModel.GetVariant(FittingRationaleAssignment) == RationalePerHI)
        {
            var programRationaleChanged = false;
            if (sessionData.InstrumentSelection != null)
            {
                foreach (var side in sessionData.InstrumentSelection.StrictSides())
                {
                    foreach (var programSetup in sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups)
                    {
                        // The |= keeps the flag true once any program differed, while every
                        // program is still overwritten.
                        programRationaleChanged |= programSetup.RationaleName != newRationale;
                        programSetup.RationaleName = newRationale;
                    }
                }
            }
            if (comparer != null && (programRationaleChanged || sessionData.ClientData.ClinicalPatient.FittingRationaleId != newRationale))
            {
                comparer.PatientRationaleChanged = true;
            }
        }
    }

    /// <summary>
    /// Applies per-side rationales; newRationales holds only the sides whose rationale changed.
    /// </summary>
    private void UpdateRationale(BasicPersonalProfile personalProfile, SessionData sessionData, Sideable<string> newRationales)
    {
        var sides = newRationales.StrictSides().ToArray();
        var assignment = variabilityModel.GetVariant(FittingRationaleAssignment);
        switch (assignment)
        {
            case RationalePerProgram:
                {
                    // Edit all changed slots at once.
                    var slotSetup = new Sideable<SlotConfiguration>();
                    foreach (var side in sides)
                    {
                        // Each slot keeps its side's P1 program template so that only the
                        // rationale is edited.
                        slotSetup.Assign(side, new SlotConfiguration
                        {
                            ProgramValue = new ProgramTemplate
                            {
                                IsShadow = false,
                                Name = sessionData.InstrumentSelection.Value(side).Programs[ProgramId.P1].ProgramTemplate
                            },
                            RationaleValue = new Rationale
                            {
                                IsSelectable = new IsSelectable { Value = true },
                                Name = newRationales.Value(side)
                            }
                        });
                    }

                    // Edits both slots in one call; if the program engine rejects the edit, an
                    // ArgumentException names the first side's new rationale.
                    if (!programEngine.Value.Edit(sessionData, slotSetup, ProgramSlot.BothSlots,
                            out var represcriptionCases))
                    {
                        throw new ArgumentException(
                            "Could not change to new rationale " + newRationales.Value(sides.FirstOrDefault()),
                            nameof(newRationales));
                    }
                }
                break;
            case RationalePerHI:
                {
                    foreach (var side in sides)
                    {
                        // Every program on the side takes that side's rationale, and the profile
                        // ends with the rationale of the last side in StrictSides order.
                        sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups.ForEach(p => p.RationaleName = newRationales.Value(side));
                        personalProfile.FittingRationale = newRationales.Value(side);
                    }
                }
                break;
            default:
                // Any variant other than the two known values is rejected with its value in the
                // message.
                throw new ArgumentException(FormattableString.Invariant($"Invalid {FittingRationaleAssignment}: {assignment}"));
        }

    }



    #endregion
}
