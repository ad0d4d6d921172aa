/*
 * Applies a left/right hearing-instrument selection to a session and repairs everything that
 * depends on it. Incoming selections are validated and their release package versions resolved.
 * They are then compared per side with the copy of the session's current selection. Only when a
 * side really differs does UpdateSessionWithNewSelection rewrite the session, in a fixed order:
 * instruments and programs, single-sided deafness, personalization, prescription, temporary data,
 * disconnect sides, auto-fit, in-situ audiograms. Serial, firmware and branding fields are
 * synchronised last, and SessionChanges tells the caller which parts changed. Public helpers also
 * compare release package versions, activation states and compatibility of two selections without
 * touching a session.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionEngine;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine;
using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    using System.Collections.Generic;

    using Syrora.AudiologyService;

    [Export(typeof(IInstrumentSelectionEngine), IsSingleton = true)]
    public partial class InstrumentSelectionEngineImplementation : IInstrumentSelectionEngine, ILoggable
    {
        /// <summary>
        /// Template name that marks a program as a shadow of the other side's program. The program
        /// repair steps set it, search for it and remove programs carrying it.
        /// </summary>
        private const string ShadowCalculatedTemplate = "PTM.Template.ShadowCalculated";

        /// <summary>
        /// Property name looked up in an instrument key's property list when
        /// AreFittingLevelsTheSame compares two keys.
        /// </summary>
        private const string FittingLevelKey = "HIPC.FittingLevel";

        /// <summary>
        /// Program ids that ShadowToGeneral and GeneralToShadow move between shadow and general
        /// templates; setups with other ids are never touched by those two methods.
        /// </summary>
        private readonly ProgramId[] extraPrograms;

        /// <summary>
        /// Templates that ShadowToGeneral refuses to copy from the other side. A shadow program
        /// stays a shadow when the other side's program uses one of these.
        /// </summary>
        private readonly string[] shadowablePrograms;

        /// <summary>
        /// Resolved on first use. When the field itself is null, Logging yields null and
        /// LogSessionData returns without writing anything.
        /// </summary>
        private readonly Lazy<ILogging<InstrumentSelectionEngineImplementation>> logging;

        /// <summary>
        /// Called from UpdateSessionWithNewSelection whenever the new selection has at least one
        /// side, with the per-side changed flags from ModifySelection.
        /// </summary>
        private readonly IPartialFittingPrescriber partialFittingPrescriber;

        /// <summary>
        /// Lazy, so the prescription engine is only resolved when PrescribePrograms actually runs.
        /// </summary>
        private readonly Lazy<IPrescriptionEngine> prescriptionEngine;

        /// <summary>
        /// Used only to drop a side's REAG correction when its hardware capabilities or fitting
        /// level differ from the original key.
        /// </summary>
        private readonly IAutoFitEngine autoFitEngine;

        /// <summary>
        /// Supplies latest model versions and the platform support, co-fittability and
        /// version-match checks used while resolving release package versions.
        /// </summary>
        private readonly IInstrumentPropertiesReader instrumentPropertiesReader;

        /// <summary>
        /// Only resolved when a side's key is no longer compatible with the original under major
        /// and minor release checking, so its in-situ audiogram must be removed.
        /// </summary>
        private readonly Lazy<IInSituAudiometryEngine> inSituAudiometryEngine;

        /// <summary>
        /// Source of the user and non-user program templates an instrument allows;
        /// RemoveIllegalPrograms shadows or removes programs whose template is in neither list.
        /// </summary>
        private readonly IQueryVariabilityModel variabilityModel;

        /// <summary>
        /// Answers fitting level values, activation states and development model details for an
        /// instrument key converted to a hearing device configuration.
        /// </summary>
        private readonly IQueryHipcModel queryHipcModel;

        /// <summary>
        /// Only resolved when the patient's selected personalization method is to use
        /// personalization rules.
        /// </summary>
        private readonly Lazy<IPersonalizationEngine> personalizationEngine;

        public ILogging Logging { get => this.logging?.Value; }

        /// <summary>
        /// Writes the final selection, the prescribed settings and the whole session to sensor logs
        /// after a selection. Each sensor is written only when it is enabled, and a null selection
        /// or system configuration is logged at debug level instead of being sent to its sensor.
        /// </summary>
        private void LogSessionData(SessionData sessionData)
        {
            if (this.logging == null)
            {
                return;
            }

            if (sessionData.InstrumentSelection == null)
            {
                this.Log().Debug("sessionData.InstrumentSelection==null");
            }
            else
            {
                if (this.Log().IsSensorEnabled("SelectionData"))
                {
                    this.Log().Sensor(sessionData.InstrumentSelection, "SelectionData", "Final selection data after selection");
                }
            }

            if (sessionData.HISystemConfiguration == null)
            {
                this.Log().Debug("sessionData.HISystemConfiguration==null");
            }
            else
            {
                if (this.Log().IsSensorEnabled("PrescribedSettings"))
                {
                    this.Log().Sensor(sessionData.HISystemConfiguration, "PrescribedSettings", "Values prescribed after selection");
                }
            }

            if (this.Log().IsSensorEnabled("InstrumentSelectionEngineSessionData"))
            {
                this.Log().Sensor(sessionData, "InstrumentSelectionEngineSessionData", "SessionData after selection");
            }
        }

        /// <inheritdoc />
        public void SelectInstruments(SessionData sessionData, Sideable<SelectedInstrument> newSelection, out SessionChanges sessionChanges)
        {
            // Sides without a product model are dropped first, so every later step sees only
            // usable sides; a null selection becomes an empty Sideable rather than null.
            newSelection = ValidateSelection(newSelection);
            Sideable<HipcConfiguration> currentSelection = this.GetSelectionAsHipcConfiguration(sessionData);
            Sideable<HipcConfiguration> newSelectionAsHipcConfiguration = this.GetSelectionAsHipcConfiguration(newSelection);
            // The version update writes ReleasePackageVersion into the new keys in place and
            // returns the sides that must be disconnected because of it; these sides are passed on
            // into the disconnect list.
            StrictSide[] sidesWithUpdatedReleasePackageVersions = this.UpdateReleasePackageVersion(currentSelection, newSelectionAsHipcConfiguration);
            // No initial selection is known on this path, so programs are never forced to be
            // prescribed anew here.
            SelectInstrumentsInternal(sessionData, newSelection, sidesWithUpdatedReleasePackageVersions, false, out sessionChanges);
        }

        /// <inheritdoc />
        public void SelectInstruments(SessionData sessionData, Sideable<SelectedInstrument> newSelection, Sideable<SelectedInstrument> initialSelection, out SessionChanges sessionChanges)
        {
            newSelection = ValidateSelection(newSelection);
            Sideable<HipcConfiguration> currentSelection = this.GetSelectionAsHipcConfiguration(sessionData);
            Sideable<HipcConfiguration> newSelectionAsHipcConfiguration = this.GetSelectionAsHipcConfiguration(newSelection);
            var sidesWithUpdatedReleasePackageVersions = UpdateReleasePackageVersion(currentSelection, newSelectionAsHipcConfiguration);

            // Programs are forced to be prescribed anew only when both selections hold both sides
            // and on each side the instrument or fitting level differs from the initial selection
            // by more than the removable speaker. Example: left changed model and right changed
            // only its speaker gives left true, right false, so no forcing.
            var forceProgramPrescription = false;
            if (newSelection != null && newSelection.HasBoth() && initialSelection != null && initialSelection.HasBoth())
            {
                var currentSelectionKeys = newSelection.Select(instrument => instrument.InstrumentId);
                var selectionKeysAfterFittingAttempt = initialSelection.Select(instrument => instrument.InstrumentId);
                var leftInstrumentOrFittingLevelChanged = InstrumentOrFittingLevelChanged(currentSelectionKeys.Left, selectionKeysAfterFittingAttempt.Left) &&
                                                          !OnlySpeakerChanged(currentSelectionKeys.Left, selectionKeysAfterFittingAttempt.Left);
                var rightInstrumentOrFittingLevelChanged = InstrumentOrFittingLevelChanged(currentSelectionKeys.Right, selectionKeysAfterFittingAttempt.Right) &&
                                                          !OnlySpeakerChanged(currentSelectionKeys.Right, selectionKeysAfterFittingAttempt.Right);
                forceProgramPrescription = leftInstrumentOrFittingLevelChanged && rightInstrumentOrFittingLevelChanged;
            }

            SelectInstrumentsInternal(sessionData, newSelection, sidesWithUpdatedReleasePackageVersions, forceProgramPrescription, out sessionChanges);
        }

        /// <inheritdoc />
        public Sideable<bool> HasHigherOrEqualReleasePackageVersion(Sideable<SelectedInstrument> thisSelection, Sideable<SelectedInstrument> thanSelection)
        {
            // Each side's key is compared only with the same side of the other selection; the two
            // answers are returned separately rather than combined.
            var thisSelectionKeys = thisSelection.Select(x => x.InstrumentId);
            var thanSelectionKeys = thanSelection.Select(x => x.InstrumentId);

            var leftVersion = thisSelectionKeys.Left.HasHigherOrEqualReleasePackageVersion(thanSelectionKeys.Left);
            var rightVersion = thisSelectionKeys.Right.HasHigherOrEqualReleasePackageVersion(thanSelectionKeys.Right);
            return new Sideable<bool> { Left = leftVersion, Right = rightVersion };
        }

        /// <inheritdoc />
        public bool HasDifferentReleasePackageVersion(Sideable<SelectedInstrument> currentSelection, Sideable<SelectedInstrument> newSelection)
        {
            // A side present in only one selection, or without a version on either key, is
            // skipped. The first side whose two non-null versions differ returns true; otherwise
            // false.
            foreach (var side in StrictSides.Both)
            {
                if (currentSelection.HasSide(side) && newSelection.HasSide(side))
                {
                    var currentVersion = currentSelection.Value(side).InstrumentId?.ReleasePackageVersion();
                    var newVersion = newSelection?.Value(side).InstrumentId?.ReleasePackageVersion();

                    if (currentVersion != null && newVersion != null && currentVersion != newVersion)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <inheritdoc />
        public bool UpdatedSideHasLatestReleasePackageVersion(Sideable<SelectedInstrument> currentSelection, Sideable<SelectedInstrument> newSelection)
        {
            // Only a side present in exactly one of the two selections is checked, taking its key
            // from whichever selection holds it. Sides present in both or in neither leave
            // newInstrument null and pass.
            foreach (var side in StrictSides.Both)
            {
                HipcConfiguration newInstrument = null;
                if (currentSelection.HasSide(side) && !newSelection.HasSide(side))
                {
                    newInstrument = currentSelection.Value(side).InstrumentId;
                }
                else if (newSelection.HasSide(side) && !currentSelection.HasSide(side))
                {
                    newInstrument = newSelection.Value(side).InstrumentId;
                }

                if (newInstrument != null)
                {
                    var newInstrumentVersion = newInstrument.ReleasePackageVersion();
                    // The latest version is cut to major.minor before the comparison. Example: a
                    // key reporting 2.3 and a latest of 2.3.5 become 2.3 against 2.3 and pass. A
                    // null key version passes only if no latest version is found either.
                    var latestVersion = this.GetLatestReleasePackageVersion(newInstrument);
                    if (latestVersion != null)
                    {
                        // revision version not needed
                        latestVersion = new Version(latestVersion.Major, latestVersion.Minor);
                    }

                    if (newInstrumentVersion != latestVersion)
                    {
                        // user did not select most recent version.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <inheritdoc />
        public Sideable<bool> AreSelectionsCompatible(Sideable<SelectedInstrument> firstSelection, Sideable<SelectedInstrument> secondSelection, bool allowDifferentRemovableSpeaker)
        {
            // Keys are compared per side with only the major release package version taken into
            // account. allowDifferentRemovableSpeaker switches AreEqual to the comparison that
            // considers the removable speaker.
            var firstSelectionKey = firstSelection.Select(x => x.InstrumentId);
            var secondSelectionKey = secondSelection.Select(key => key.InstrumentId);
            return IsSameSelection(firstSelectionKey, secondSelectionKey, allowDifferentRemovableSpeaker, ReleasePackageCheckPolicy.OnlyMajor);
        }

        /// <inheritdoc />
        public double GetFittingLevelValue(HipcConfiguration instrumentKey, string fittingLevel = null)
        {
            // Without an explicit fitting level, the key's own fitting level is used as the HIPC
            // property to read the numeric level from.
            if (string.IsNullOrEmpty(fittingLevel))
            {
                fittingLevel = instrumentKey.FittingLevel();
            }

            var hearingDeviceConfiguration = instrumentKey.ToHearingDeviceConfiguration();
            return this.queryHipcModel.GetHipcPropertyValue<double>(hearingDeviceConfiguration, fittingLevel, "HIPC.FittingLevel.Level");
        }

        /// <inheritdoc />
        public bool HasActivationState(HipcConfiguration instrument, ActivationState state)
        {
            // A null instrument never has any state. An ArgumentException from the model lookup is
            // logged as a warning and answered with false instead of propagating to the caller.
            if (instrument == null)
            {
                return false;
            }

            try
            {
                var hearingDeviceConfiguration = instrument.ToHearingDeviceConfiguration();
                return this.queryHipcModel.GetActivationState(hearingDeviceConfiguration) == state;
            }
            catch (ArgumentException)
            {
                this.Log()?.Warn("Unknown instrument activation state. It is treated as non-detectable by default.");
                return false;
            }
        }

        /// <inheritdoc />
        public Version GetLatestReleasePackageVersion(HipcConfiguration instrument)
        {
            // Returns null for a null instrument and also when the properties reader finds no
            // latest model version.
            if (instrument == null)
            {
                return null;
            }

            var latestModelVersion = this.instrumentPropertiesReader.GetModelLatestVersion(instrument, false);

            return latestModelVersion?.ReleasePackageVersion;
        }

        /// <summary>
        /// Rebalances the extra programs of a two-sided selection between shadow and general
        /// templates, based on each instrument's radio and controls. If any instrument lacks
        /// Nearlink, sides are visited in order: a side without push button or BLE has its general
        /// extra programs shadowed and the method returns at once, while other sides have shadows
        /// refilled from the other side. When every instrument has Nearlink, both sides have their
        /// shadows refilled.
        /// </summary>
        public void HandleGeneralAndShadowPrograms(SessionData sessionData)
        {
            if (sessionData.InstrumentSelection.Any(i => !HasNearlink(i.InstrumentKey)))
            {
                // At least one of the instruments don't have nearlink, so we handle it one by one
                foreach (var side in sessionData.InstrumentSelection.StrictSides())
                {
                    var instrument = sessionData.InstrumentSelection.Value(side);
                    // Both sides are expected here; HandleP2P3P4 calls this method only when the
                    // session holds both.
                    var otherInstrument = sessionData.InstrumentSelection.Value(side.Flip());

                    if (!HasPushButtonOrBLE(instrument.InstrumentKey))
                    {
                        GeneralToShadow(instrument, otherInstrument);
                        return;
                    }
                    else
                    {
                        this.ShadowToGeneral(instrument, otherInstrument);
                    }
                }
            }

            if (sessionData.InstrumentSelection.All(i => HasNearlink(i.InstrumentKey)))
            {
                // Both instruments have nearlink
                foreach (var side in sessionData.InstrumentSelection.StrictSides())
                {
                    var instrument = sessionData.InstrumentSelection.Value(side);
                    var otherInstrument = sessionData.InstrumentSelection.Value(side.Flip());
                    this.ShadowToGeneral(instrument, otherInstrument);
                }
            }
        }

        private void SelectInstrumentsInternal(SessionData sessionData, Sideable<SelectedInstrument> newSelection, StrictSide[] sidesWithUpdatedReleasePackageVersions, bool forceProgramPrescription, out SessionChanges sessionChanges)
        {
            // sessionChanges starts empty, so every early return below reports that nothing
            // changed.
            sessionChanges = new SessionChanges();

            // the check if selection is compatible should be done in applicationservice
            if (sessionData == null)
            {
                this.Log().Error("SelectInstruments: No session available");
                return;
            }

            this.Log().Info("SelectInstruments:{0}", sessionData.SessionId);

            // The current selection is copied per instrument before anything is modified. Later
            // comparisons, disconnect decisions and hardware checks therefore see the state before
            // this call. A missing selection becomes an empty Sideable.
            var currentInstrumentSelection = sessionData.InstrumentSelection == null ? new Sideable<InstrumentSelectionData>() : sessionData.InstrumentSelection.Select(hi => hi.Copy());
            var currentSelectionKeys = currentInstrumentSelection.Select(x => x.InstrumentKey);
            var currentSmartSpeakerModuleData = currentInstrumentSelection.Select(x => x.SmartSpeakerModuleData);
            var newSelectionKeys = newSelection.Select(key => key.InstrumentId);
            var newSmartSpeakerModuleData = newSelection.Select(x => x.SmartSpeakerModuleData);

            // Unsupported instruments, or a left and right with different product models, end the
            // call without touching the session.
            if (!instrumentPropertiesReader.AreInstrumentSupportedByPlatform(newSelectionKeys))
            {
                this.Log().Warn("{0}: Unsupported HIs passed from the application", nameof(SelectInstruments));
                return;
            }

            if (!SameFamily(newSelectionKeys))
            {
                this.Log().Error("{0}: HIs are not from the same family. Call ignored", nameof(SelectInstruments));
                return;
            }

            // With both selections empty there is nothing to add or remove, so the call ends
            // before any session data is written.
            bool isEmptyNewSelection = !newSelection.Any();
            bool isEmptyCurrentSelection = sessionData.InstrumentSelection == null || !sessionData.InstrumentSelection.Any();
            if (isEmptyNewSelection && isEmptyCurrentSelection)
            {
                this.Log().Info(
                                "SelectInstruments: both current and new selections are empty. Call ignored for session:<{0}>",
                                sessionData.SessionId);
                return;
            }

            // When the two sides are not co-fittable, MakeCofittable raises the lower-versioned
            // side to the other side's version. That side later loses its serial number, firmware
            // and software revision, and its smart speaker data is reset if it had any.
            StrictSide? instrumentThatMadeSelectionCoFittable = null;
            if (!instrumentPropertiesReader.AreInstrumentsCofittable(newSelectionKeys))
            {
                this.Log().Debug("{0}: HIs are not co-fittable. Change selection so that it gets cofittable", nameof(SelectInstruments));
                instrumentThatMadeSelectionCoFittable = MakeCofittable(newSelection);

                if (instrumentThatMadeSelectionCoFittable.HasValue && newSelection.Value(instrumentThatMadeSelectionCoFittable.Value).SmartSpeakerModuleData != null)
                {
                    ResetSmartSpeakerModuleData(newSelection, instrumentThatMadeSelectionCoFittable.Value);
                }
            }

            // Computed against the session before it is modified, since ModifySelection may
            // replace keys and clear sides later.
            var isSerialNumberInSessionDifferent = this.IsSerialNumberInSessionDifferent(sessionData, newSelection);
            // Release package versions are ignored here, so a version-only change counts as the
            // same selection; smart speaker data can still turn a match into a mismatch.
            var selectionMatch = IsSameSelection(currentSelectionKeys, newSelectionKeys, false, ReleasePackageCheckPolicy.Ignore);
            UpdateSelectionMatchUsingSmartSpeakerData(selectionMatch, currentSmartSpeakerModuleData, newSmartSpeakerModuleData);

            // When both sides match, only a serial number change on an otherwise equal instrument
            // is reported through SelectionChanged, and the session is not rebuilt.
            if (selectionMatch.All(match => match))
            {
                if (isSerialNumberInSessionDifferent.Any())
                {
                    sessionChanges.SelectionChanged.AssignAll(isSerialNumberInSessionDifferent);
                    this.Log().Info("SelectInstruments: selection matches, there is a difference in serial numbers only - session:<{0}>", sessionData.SessionId);
                }
                else
                {
                    this.Log().Info("SelectInstruments: selection is the same. Call ignored for session:<{0}>", sessionData.SessionId);
                }
            }
            else
            {
                // Otherwise the session is rebuilt, and SelectionChanged marks exactly the sides
                // that did not match.
                sessionChanges = UpdateSessionWithNewSelection(sessionData, newSelection, currentInstrumentSelection, currentSelectionKeys, sidesWithUpdatedReleasePackageVersions, forceProgramPrescription);
                sessionChanges.SelectionChanged.Left = !selectionMatch.Left;
                sessionChanges.SelectionChanged.Right = !selectionMatch.Right;
            }

            if (instrumentThatMadeSelectionCoFittable.HasValue)
            {
                ResetDataFromOutdatedHI(sessionData, newSelection, instrumentThatMadeSelectionCoFittable.Value);
            }

            // Runs on every path past the guards, so TemporaryData always ends up holding
            // PreviousSessionData with the serial number flags.
            SetPreviousSessionDataInSession(sessionData, isSerialNumberInSessionDifferent);

            // Serial numbers, firmware and branding are synchronised last, after ModifySelection
            // may have created or cleared sides; any change marks the session modified even when
            // the selection matched.
            if (this.ModifyCurrentInstrumentSelectionDataBasedOnNewSelection(sessionData, newSelection, currentSelectionKeys))
            {
                sessionChanges.SessionModified = true;
            }

            this.Log().Info("SelectInstruments: newSelection: sessionData saved! Have fun using it :-). Session id <{0}> ", sessionData.SessionId);
            this.LogSessionData(sessionData);
        }

        /// <param name="sessionData">Sessiondata</param>
        /// <param name="newSelection">Processed ElrotoSupported</param>
        /// <param name="originalSelection">Copy of sessionData.InstrumentSelection before updating it to the new selection</param>
        /// <param name="originalSelectionInstruments">Copy of sessionData instrument selection in HipcConfiguration format</param>
        /// <returns>True if anything of significance has changed</returns>
        [SuppressMessage("ReSharper", "RedundantNameQualifier")]
        private SessionChanges UpdateSessionWithNewSelection(SessionData sessionData, Sideable<SelectedInstrument> newSelection, Sideable<InstrumentSelectionData> originalSelection, Sideable<HipcConfiguration> originalSelectionInstruments, IEnumerable<StrictSide> sidesWithUpdatedReleasePackageVersions, bool forceProgramPrescription)
        {
            // ModifySelection runs first because every later step reads the updated
            // sessionData.InstrumentSelection. Its return value becomes ProgramChanged, and
            // instrumentsChanged tells which sides changed.
            var sessionChanges = new SessionChanges { ProgramChanged = ModifySelection(sessionData, newSelection, forceProgramPrescription, out var instrumentsChanged) };
            // Single-sided deafness is dropped for any side that no longer has an instrument.
            UpdateSingleSidedDeafness(sessionData, out var ssdHasChanged);
            sessionChanges.SingleSidedDeafnessChanged = ssdHasChanged;

            // Personalization rules are recomputed from the already updated selection, but only
            // for patients using rule-based personalization.
            if (sessionData.ClientData?.ClinicalPatient?.SelectedPersonalizationMethod == PersonalizationMethod.UsePersonalizationRule)
            {
                PersonalizationRule[] personalizationRules = this.personalizationEngine.Value.GetPersonalizationRules(sessionData.ClientData, sessionData.InstrumentSelection);
                sessionData.ClientData.ClinicalPatient.PersonalizationRules = personalizationRules;
            }

            // Prescription is skipped when the new selection is empty, which means every
            // instrument was removed.
            if (newSelection.HasSide(StrictSide.Left) || newSelection.HasSide(StrictSide.Right))
            {
                this.partialFittingPrescriber.PrescribeFitting(sessionData, newSelection, instrumentsChanged);
            }

            // Custom-style instruments are marked as acoustically verified after every selection
            // change, overriding the false set by ModifyInstrumentKeyAndAcoustics.
            if (sessionData.InstrumentSelection != null)
            {
                foreach (var selectedInstrument in sessionData.InstrumentSelection.AsEnumerable())
                {
                    if (selectedInstrument.InstrumentKey.StyleCategory() == HearingInstrumentKeys.StyleCategory.Custom)
                    {
                        selectedInstrument.AcousticsVerified = true;
                    }
                }
            }

            sessionData.GainsBlockedData = null;

            // Rebuilds the generic temporary data per side, or clears it when the new selection is
            // empty.
            this.ModifyTemporaryData(sessionData, newSelection);

            // it's important not to base 'SidesToDisconnect' on 'InstrumentsChanged' because the results are too deceiving, and lead to hard to track problems #591939
            sessionChanges.SidesToDisconnect = GetSidesToDisconnect(newSelection, originalSelection, sidesWithUpdatedReleasePackageVersions);

            // Compares against the original keys, so auto-fit and BLE data are only dropped for
            // sides whose hardware, fitting level or style really changed.
            this.HandleDifferentHardware(sessionData, originalSelectionInstruments, sessionChanges);

            List<StrictSide> inSituAudiogramRemoved = new List<StrictSide>();
            // Both sides are checked, including removed ones. A side whose key is not
            // compatible-equal to the original under major and minor release checking has its
            // in-situ audiogram removed and is reported in InSituAudiogramRemoved.
            foreach (var side in StrictSides.Both)
            {
                var instrumentKey = sessionData.InstrumentSelection?.Value(side)?.InstrumentKey;

                if (!HipcConfigurationExtensions.HipcKeyCompatibleEquals(originalSelectionInstruments?.Value(side), instrumentKey, ReleasePackageCheckPolicy.MajorAndMinor))
                {
                    this.inSituAudiometryEngine.Value.RemoveInSituAudiogram(sessionData, side);
                    inSituAudiogramRemoved.Add(side);
                }
            }

            sessionChanges.InSituAudiogramRemoved = inSituAudiogramRemoved.ToArray();

            // Non-shared end-user settings are discarded on every rebuild.
            sessionData.NonSharedEndUserSettings = null;

            if (sessionData.InstrumentSelection == null || !sessionData.InstrumentSelection.Any())
            {
                // All HIs are disconnected, reset fitting mode
                sessionData.FittingControlState.FittingMode = FittingMode.AdjustmentOff;
            }

            // SessionModified is always true once this method runs.
            sessionChanges.SessionModified = true;
            return sessionChanges;
        }

        /// <summary>
        /// Compares each present side's new key with the original key of the same side, which is
        /// null for a newly added side. Differing hardware capabilities or fitting level drop the
        /// REAG correction and set AutoFitDataRemoved. Differing style or hardware clears the
        /// side's BLE paired devices.
        /// </summary>
        private void HandleDifferentHardware(SessionData sessionData, Sideable<HipcConfiguration> originalSelectionInstruments, SessionChanges sessionChanges)
        {
            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                var instrumentKey = sessionData.InstrumentSelection?.Value(side)?.InstrumentKey;
                var originalInstrumentKey = originalSelectionInstruments?.Value(side);
                var styleDifferent = instrumentKey?.Style() != originalInstrumentKey?.Style();
                var hardwareDifferent = !HipcConfigurationExtensions.CompareHardwareCapabilities(instrumentKey, originalInstrumentKey);
                if (hardwareDifferent || !AreFittingLevelsTheSame(instrumentKey, originalInstrumentKey))
                {
                    this.autoFitEngine.RemoveReagCorrection(sessionData, side);
                    sessionChanges.AutoFitDataRemoved = true;
                }

                if (styleDifferent || hardwareDifferent)
                {
                    sessionData.InstrumentSelection.Value(side).BlePairedDevices = null;
                }
            }
        }

        /// <summary>
        /// Logs and returns null when there is no session. Returns an empty Sideable when the
        /// session has no selection, and otherwise each side's instrument key.
        /// </summary>
        private Sideable<HipcConfiguration> GetSelectionAsHipcConfiguration(SessionData sessionData)
        {
            if (sessionData == null)
            {
                this.Log().Error("GetSelectionAsHipcConfiguration: No session available");
                return null;
            }

            return sessionData.InstrumentSelection != null ? sessionData.InstrumentSelection.Select(x => x.InstrumentKey) : new Sideable<HipcConfiguration>();
        }

        /// <summary>
        /// Logs and returns null for a null selection; otherwise projects each present side to its
        /// instrument id.
        /// </summary>
        private Sideable<HipcConfiguration> GetSelectionAsHipcConfiguration(Sideable<SelectedInstrument> selection)
        {
            if (selection == null)
            {
                this.Log().Error("GetSelectionAsHipcConfiguration: selection is null");
                return null;
            }

            return selection.Select(key => key.InstrumentId);
        }

        /// <summary>
        /// Starts from the sides whose release version was updated and adds each side
        /// ShouldDisconnectSide picks. Duplicates are removed, because a side can come from both
        /// sources. Example: updated sides [Left] plus a changed Left gives [Left].
        /// </summary>
        internal static StrictSide[] GetSidesToDisconnect(Sideable<SelectedInstrument> newSelection, Sideable<InstrumentSelectionData> originalSelection, IEnumerable<StrictSide> sidesWithUpdatedReleasePackageVersions)
        {
            var sidesToDisconnect = new List<StrictSide>();
            sidesToDisconnect.AddRange(sidesWithUpdatedReleasePackageVersions);

            if (ShouldDisconnectSide(newSelection, originalSelection, StrictSide.Left))
            {
                sidesToDisconnect.Add(StrictSide.Left);
            }

            if (ShouldDisconnectSide(newSelection, originalSelection, StrictSide.Right))
            {
                sidesToDisconnect.Add(StrictSide.Right);
            }

            return sidesToDisconnect.Distinct().ToArray();
        }

        /// <summary>
        /// Compares only the string values of the fitting level property. A missing key, property
        /// list or property yields null, so two keys that both lack a fitting level count as the
        /// same.
        /// </summary>
        private static bool AreFittingLevelsTheSame(HipcConfiguration hipcConf1, HipcConfiguration hipcConf2)
        {
            var hipcConf1FittingLevelKey = hipcConf1?.Properties?.FirstOrDefault(property => property.Name == FittingLevelKey) as StringProperty;
            var hipcConf2FittingLevelKey = hipcConf2?.Properties?.FirstOrDefault(x => x.Name == FittingLevelKey) as StringProperty;
            return hipcConf1FittingLevelKey?.Value == hipcConf2FittingLevelKey?.Value;
        }

        /// <summary>
        /// Writes the release package version to use into each new key. CheckFittingLevelAndStyle
        /// first writes latest versions and reports whether it did. A version chosen by the user is
        /// kept unless that happened. Otherwise a new model gets the latest version, with
        /// development checksums, while the same model keeps its original version when the key
        /// still matches it. All present sides are returned only if the update from
        /// CheckFittingLevelAndStyle stays in effect.
        /// </summary>
        private StrictSide[] UpdateReleasePackageVersion(Sideable<HipcConfiguration> originalSelection, Sideable<HipcConfiguration> newSelection)
        {
            if (newSelection == null || !newSelection.Any())
            {
                return Array.Empty<StrictSide>();
            }

            // Its result decides whether user-chosen versions are overridden and whether every
            // side is returned for disconnection.
            var streamingMixedfittingUpdate = this.CheckFittingLevelAndStyle(newSelection);

            foreach (var side in newSelection.StrictSides())
            {
                var originalInstrument = originalSelection.Value(side);
                var newInstrument = newSelection.Value(side);

                if (newInstrument.ReleasePackageVersion() != null && !streamingMixedfittingUpdate)
                {
                    // if user has selected specific release package version, it has priority
                    continue;
                }

                var newProductModelName = newInstrument.ProductModel();
                // No latest model version stops the loop and cancels the update flag, so no side
                // is returned; keys already processed keep what was written into them.
                var latestModelVersion = this.instrumentPropertiesReader.GetModelLatestVersion(newInstrument, false);
                if (latestModelVersion == null)
                {
                    streamingMixedfittingUpdate = false;

                    break;
                }

                Version newReleasePackageVersion;
                var originalProductModelName = originalInstrument?.ProductModel();
                if (originalInstrument == null || originalProductModelName != newProductModelName)
                {
                    // a new instrument was selected. get the latest version
                    newReleasePackageVersion = latestModelVersion.ReleasePackageVersion;
                    this.Log().Debug("UpdateReleasePackageVersion: checking if HI is a production model");
                    // For development models, any checksums in the model details are written into
                    // the key; MakeCofittable later reads these checksums from the key.
                    var developmentModelDetails = this.queryHipcModel.GetDevelopmentModelDetails(latestModelVersion);
                    if (developmentModelDetails.IsDevelopmentModel)
                    {
                        // Always fill the checksum for development models
                        if (developmentModelDetails.ConfigurationPackageChecksum.HasValue)
                        {
                            newInstrument.SetProperty(new UIntProperty("ConfigurationPackageChecksum", developmentModelDetails.ConfigurationPackageChecksum.Value));
                            this.Log().Debug("UpdateReleasePackageVersion: ConfigurationPackage checksum filled.");
                        }

                        if (developmentModelDetails.ESPlatformChecksum.HasValue)
                        {
                            newInstrument.SetProperty(new UIntProperty("ESPlatformChecksum", developmentModelDetails.ESPlatformChecksum.Value));
                            this.Log().Debug("UpdateReleasePackageVersion: ESPlatform checksum filled.");
                        }
                    }
                }
                else
                {
                    // the selected instrument is the same
                    var originalInstrumentVersion = originalInstrument.ReleasePackageVersionFull();
                    var originalInstrumentVersionModel = new VersionedModel()
                    {
                        InternalInstrumentModel = originalProductModelName,
                        ReleasePackageVersion = originalInstrumentVersion
                    };

                    // check whether the original instrument was the latest version.
                    // if it was the latest version we should keep it
                    var originalInstrumentWasMostRecentVersion = this.instrumentPropertiesReader.InstrumentMatchesToVersion(newInstrument, originalInstrumentVersionModel);
                    // For the same model, the original full version is kept if the new key still
                    // matches it, otherwise the latest version is used. Example: an original 1.4.2
                    // that the key matches stays 1.4.2.
                    newReleasePackageVersion = originalInstrumentWasMostRecentVersion ? originalInstrumentVersion : latestModelVersion.ReleasePackageVersion;
                }

                newInstrument.SetProperty(new VersionProperty("ReleasePackageVersion", newReleasePackageVersion));
            }

            // Returning every present side marks them all for disconnection in
            // GetSidesToDisconnect.
            if (!streamingMixedfittingUpdate)
            {
                return Array.Empty<StrictSide>();
            }

            return newSelection.StrictSides().ToArray();
        }

        /// <summary>
        /// Replaces the side's module data with an empty one whose physical side is the given side.
        /// </summary>
        private static void ResetSmartSpeakerModuleData(Sideable<SelectedInstrument> selection, StrictSide side)
        {
            selection.Value(side).SmartSpeakerModuleData = new SmartSpeakerModuleData { PhysicalSide = side };
        }

        /// <summary>
        /// Clears serial number, firmware version and software revision of the side whose version
        /// MakeCofittable raised, in both the new selection and the session. The session's side
        /// also loses its BLE paired devices.
        /// </summary>
        private static void ResetDataFromOutdatedHI(SessionData sessionData, Sideable<SelectedInstrument> newSelection, StrictSide sideWithLowerReleaseVersion)
        {
            if (sessionData == null || newSelection == null || !newSelection.Any())
            {
                return;
            }

            SelectedInstrument instrumentSelection = newSelection.Value(sideWithLowerReleaseVersion);
            instrumentSelection.SerialNumber = null;
            instrumentSelection.FirmwareVersion = null;
            instrumentSelection.SoftwareRevision = null;


            InstrumentSelectionData instrumentInSession =
                sessionData.InstrumentSelection.Value(sideWithLowerReleaseVersion);
            instrumentInSession.SerialNumber = null;
            instrumentInSession.FirmwareVersion = null;
            instrumentInSession.SoftwareRevision = null;
            instrumentInSession.BlePairedDevices = null;
        }

        /// <summary>
        /// Writes the latest model version, looked up with the flag set to true, into each side's
        /// key that has such a version and is not hidden. Returns true if at least one key was
        /// updated. Sides with no match or a hidden activation state are left unchanged.
        /// </summary>
        internal bool CheckFittingLevelAndStyle(Sideable<HipcConfiguration> newSelection)
        {
            var streamingMixedfittingUpdate = false;

            foreach (var side in newSelection.StrictSides())
            {
                var newInstrument = newSelection.Value(side);
                var latestModelVersion = this.instrumentPropertiesReader.GetModelLatestVersion(newInstrument, true);
                if (latestModelVersion == null)
                {
                    // no match, continue with next item
                    continue;
                }

                if (HasActivationState(newInstrument, ActivationState.Hidden))
                {
                    continue;
                }

                newInstrument.SetProperty(new VersionProperty("ReleasePackageVersion", latestModelVersion.ReleasePackageVersion));
                streamingMixedfittingUpdate = true;
            }

            return streamingMixedfittingUpdate;
        }

        /// <summary>
        /// Make instrument selection so that selected instruments are cofittable
        /// </summary>
        /// <param name="newSelection">iout parameter</param>
        private StrictSide? MakeCofittable(Sideable<SelectedInstrument> newSelection)
        {
            // Returns null when nothing was changed, otherwise the side whose key was raised.
            StrictSide? instrumentWasUpdated = null;

            if (!newSelection.HasBoth())
            {
                // with only one side, cofittable is by definition fulfilled
                return instrumentWasUpdated;
            }

            // Sides are ordered by release package version, so index 0 holds the lower version and
            // index 1 the higher. With equal versions nothing is changed.
            var selectionVersions = newSelection.StrictSides().Select(side => new
            {
                Side = side,
                Instrument = newSelection.Value(side),
                Version = newSelection.Value(side).InstrumentId.ReleasePackageVersion(),
                FullVersion = newSelection.Value(side).InstrumentId.ReleasePackageVersionFull(),
                ESPlatformChecksum = newSelection.Value(side).InstrumentId.ESPlatformChecksum(),
                ConfigurationPackageChecksum = newSelection.Value(side).InstrumentId.ConfigurationPackageChecksum()
            }).OrderBy(x => x.Version).Select(x => new
            {
                x.Instrument,
                x.Version,
                x.FullVersion,
                x.ESPlatformChecksum,
                x.ConfigurationPackageChecksum,
                Side = x.Side
            }).ToList();

            if (selectionVersions[0].Version == selectionVersions[1].Version)
            {
                // co-fittable by definition
                return instrumentWasUpdated;
            }

            // The lower side takes the higher side's full version, instrument generation and any
            // checksums present. Example: left 1.2 and right 1.4 make Left the updated side and
            // give it right's full version.
            instrumentWasUpdated = selectionVersions[0].Side;

            var selectionToBeModified = selectionVersions[0];
            var selectionSource = selectionVersions[1];

            var originalVersion = selectionToBeModified.FullVersion;

            // The version is cloned, so the two keys do not hold the same Version object.
            var releasePackageVersionProperty = new VersionProperty("ReleasePackageVersion", selectionSource.FullVersion.Clone() as Version);
            selectionToBeModified.Instrument.InstrumentId.SetProperty(releasePackageVersionProperty);
            selectionToBeModified.Instrument.InstrumentGeneration = selectionSource.Instrument.InstrumentGeneration;

            if (selectionSource.ESPlatformChecksum.HasValue)
            {
                var checksumProperty = new UIntProperty("ESPlatformChecksum", selectionSource.ESPlatformChecksum.Value);
                selectionToBeModified.Instrument.InstrumentId.SetProperty(
                    checksumProperty);
            }

            if (selectionSource.ConfigurationPackageChecksum.HasValue)
            {
                var checksumProperty = new UIntProperty("ConfigurationPackageChecksum", selectionSource.ConfigurationPackageChecksum.Value);
                selectionToBeModified.Instrument.InstrumentId.SetProperty(
                    checksumProperty);
            }

            // Property names the source side has but the updated side lacks are only logged, never
            // copied.
            var previousProperties = newSelection.Value(instrumentWasUpdated.Value).InstrumentId.Properties.Select(p => p.Name);
            var missingKeys = newSelection.Value(instrumentWasUpdated.Value.Flip()).InstrumentId.Properties.Select(p => p.Name).Except(previousProperties);
            if (missingKeys.Any())
            {
                var missingInstrumentKeyList = string.Join(", ", missingKeys);
                this.Log().Info(
                                "MakeCofittable ({0} -> {1}): These properties are missing for {2} side: {3}",
                                originalVersion, selectionSource.FullVersion.ToString(), instrumentWasUpdated, missingInstrumentKeyList);
            }

            return instrumentWasUpdated;
        }

        /// <summary>
        /// Decides whether a side must be disconnected after a selection change. Example: before
        /// only Left, now both sides. For Left, its own instrument is unchanged but the other side
        /// was added, so Left disconnects. For Right, its instrument differs from null, so Right
        /// disconnects as well.
        /// </summary>
        private static bool ShouldDisconnectSide(
                        Sideable<SelectedInstrument> newInstrumentSelection, Sideable<InstrumentSelectionData> originalInstrumentSelection,
                        StrictSide side)
        {
            // none sides will be different if the user changes fitting level or style, or changes from having one instrument to have both
            // if instruments are totally different e.g. different instrument types both sides will be disconnected
            bool sideInstrumentsAreDifferent = InstrumentChanged(newInstrumentSelection?.Value(side), originalInstrumentSelection?.Value(side));

            // Disconnect should occur also if instrument is removed
            bool instrumentWasRemoved =
                                            newInstrumentSelection?.Value(side) == null;

            StrictSide otherSide = side.Flip();
            bool otherSideInstrumentsAreDifferent =
                                            InstrumentChanged(newInstrumentSelection?.Value(otherSide), originalInstrumentSelection?.Value(otherSide));

            // A change on the other side counts unless it is a removal, so adding or replacing the
            // other instrument disconnects this side too.
            bool otherInstrumentWasRemoved = newInstrumentSelection?.Value(otherSide) == null && originalInstrumentSelection?.Value(otherSide) != null;
            bool otherInstrumentWasAdded = otherSideInstrumentsAreDifferent && !otherInstrumentWasRemoved;

            return sideInstrumentsAreDifferent || instrumentWasRemoved || otherInstrumentWasAdded;
        }

        /// <summary>
        /// Two nulls mean no change and exactly one null means a change. Otherwise a different
        /// style, an incompatible hardware difference, or a different firmware or app version
        /// counts as a change.
        /// </summary>
        private static bool InstrumentChanged(SelectedInstrument newInstrument, InstrumentSelectionData originalInstrument)
        {
            if (newInstrument == null && originalInstrument == null)
            {
                return false;
            }

            if (newInstrument == null || originalInstrument == null)
            {
                return true;
            }

            var isSameStyle = IsSameStyle(newInstrument.InstrumentId, originalInstrument.InstrumentKey);
            var differentHardware = HasIncompatibleHardwareDifferences(newInstrument.InstrumentId, originalInstrument.InstrumentKey);
            var differentFirmware = HasDifferentFirmware(newInstrument, originalInstrument);

            return !isSameStyle || differentHardware || differentFirmware;
        }

        /// <summary>
        /// Any difference in firmware, primary app or maintenance app version counts as different
        /// firmware.
        /// </summary>
        private static bool HasDifferentFirmware(SelectedInstrument newInstrument, InstrumentSelectionData originalInstrument)
        {
            return newInstrument.FirmwareVersion != originalInstrument.FirmwareVersion ||
                   newInstrument.PrimaryAppVersion != originalInstrument.PrimaryAppVersion ||
                   newInstrument.MaintenanceAppVersion != originalInstrument.MaintenanceAppVersion;
        }

        /// <summary>
        /// Release package versions are ignored here, and the comparison takes the removable
        /// speaker into account.
        /// </summary>
        private static bool HasIncompatibleHardwareDifferences(HipcConfiguration newInstrument, HipcConfiguration originalInstrument)
        {
            return !HipcConfigurationExtensions.HipcKeyCompatibleEqualsConsideringRemovableSpeaker(newInstrument, originalInstrument, ReleasePackageCheckPolicy.Ignore);
        }

        private static bool IsSameStyle(HipcConfiguration newInstrument, HipcConfiguration originalInstrument)
        {
            return newInstrument.Style().Equals(originalInstrument.Style());
        }

        /// <summary>
        /// Family here means product model: equal product models are the same family.
        /// </summary>
        private static bool IsSameFamily(HipcConfiguration newInstrument, HipcConfiguration originalInstrument)
        {
            return newInstrument.ProductModel() == originalInstrument.ProductModel();
        }

        /// <param name="sessionData">SessionData</param>
        /// <param name="newSelection">AssertedSelection</param>
        /// <param name="forceProgramsPrescription">Force creation of new programs</param>
        /// <param name="instrumentsChanged">Information about both sides</param>
        /// <returns>True if the programs were changed</returns>
        private bool ModifySelection(SessionData sessionData, Sideable<SelectedInstrument> newSelection, bool forceProgramsPrescription, out Sideable<bool> instrumentsChanged)
        {
            // Each side is applied to the session first. For sides the session still holds, the
            // new selection's smart speaker data and branded style name are then copied onto the
            // session side.
            instrumentsChanged = new Sideable<bool>();
            Sideable<bool> onlySpeakerChanged = new Sideable<bool>();

            foreach (var side in StrictSides.Both)
            {
                SelectedInstrument instrumentSelection = newSelection.Value(side);
                this.ModifySelectionSide(sessionData, instrumentSelection, side, out var instrumentChanged, out var speakerChanged);
                if (sessionData.InstrumentSelection != null && sessionData.InstrumentSelection.HasSide(side))
                {
                    var sessionDataSide = sessionData.InstrumentSelection.Value(side);
                    sessionDataSide.SmartSpeakerModuleData = instrumentSelection?.SmartSpeakerModuleData;
                    sessionDataSide.BrandedInstrumentStyleName = instrumentSelection?.BrandedStyleName;
                }

                instrumentsChanged.Assign(side, instrumentChanged);
                onlySpeakerChanged.Assign(side, speakerChanged);
            }

            // No program work is done when the session has no instrument left.
            if (sessionData.InstrumentSelection == null || !sessionData.InstrumentSelection.Any())
            {
                return false;
            }

            // Programs are kept when ShouldRetainPrograms says so, unless prescription is forced.
            if (!forceProgramsPrescription && this.ShouldRetainPrograms(instrumentsChanged, onlySpeakerChanged))
            {
                return false;
            }

            // Different product models on the two sides raise the side with the lower major
            // version and mark both sides changed, so ModifyPrograms prescribes fresh programs for
            // both.
            if (!AreCofittable(sessionData.InstrumentSelection))
            {
                this.Log().Debug("Current instrument selection is no cofittable. We upgrade side");
                UpgradeSelection(sessionData.InstrumentSelection);
                instrumentsChanged.Right = true;
                instrumentsChanged.Left = true;
            }

            return this.ModifyPrograms(sessionData, instrumentsChanged, forceProgramsPrescription);
        }

        /// <summary>
        /// A new key creates the session selection, and the side with an empty program
        /// configuration, on demand. Key and acoustics are replaced only when the key differs with
        /// release versions ignored. A missing new key clears the side and reports it changed only
        /// if the session had it.
        /// </summary>
        private void ModifySelectionSide(SessionData sessionData, SelectedInstrument newSideSelection, StrictSide side, out bool instrumentChanged, out bool onlySpeakerChanged)
        {
            instrumentChanged = false;
            onlySpeakerChanged = false;
            if (newSideSelection?.InstrumentId != null)
            {
                // We have a new HI
                sessionData.InstrumentSelection = sessionData.InstrumentSelection ?? new Sideable<InstrumentSelectionData>();
                if (!sessionData.InstrumentSelection.HasSide(side))
                {
                    sessionData.InstrumentSelection.Assign(
                                    side,
                                    new InstrumentSelectionData() { Programs = new ProgramConfiguration() });
                }

                var oldInstrumentId = sessionData.InstrumentSelection.Value(side).InstrumentKey;
                instrumentChanged = InstrumentOrFittingLevelChanged(oldInstrumentId, newSideSelection.InstrumentId);
                onlySpeakerChanged = OnlySpeakerChanged(oldInstrumentId, newSideSelection.InstrumentId);
                if (instrumentChanged)
                {
                    ModifyInstrumentKeyAndAcoustics(sessionData, side, newSideSelection);
                }

                this.Log().Info(
                                "ModifySelection: Selection data updated side:{0}, sessionId:<{1}>",
                                side, sessionData.SessionId);

                return;
            }

            if (sessionData.InstrumentSelection?.Value(side) != null)
            {
                instrumentChanged = true;
            }

            // We do not have a new HI on this side - clear session data.
            ClearSessionData(sessionData, side);

            this.Log().Info(
                            "ModifySelection: Selection data cleared side:{0}, sessionId:<{1}>", side, sessionData.SessionId);
        }

        /// <summary>
        /// Decides whether existing programs can stay. Example: left changed only its speaker and
        /// right unchanged gives true. Left changed model and right unchanged gives false, so
        /// programs are prescribed or repaired.
        /// </summary>
        private bool ShouldRetainPrograms(Sideable<bool> instrumentChanged, Sideable<bool> onlySpeakerChanged)
        {
            if (!instrumentChanged.Left && !instrumentChanged.Right)
            {
                return true; // Same instruments selected. retain
            }

            if (onlySpeakerChanged.Left && onlySpeakerChanged.Right)
            {
                return true; // Only speaker(s) changed. retain
            }

            if (!instrumentChanged.Left && onlySpeakerChanged.Right)
            {
                return true; // Opposite changed, other = same or only speaker changed. retain
            }

            if (onlySpeakerChanged.Left && !instrumentChanged.Right)
            {
                return true; // Opposite changed, other = same or only speaker changed. retain
            }

            return false;
        }

        /// <summary>
        /// Collects the present sides' keys and programs. A change on both sides, or forcing,
        /// prescribes all programs. A change on one side repairs programs for that side only.
        /// </summary>
        private bool ModifyPrograms(SessionData sessionData, Sideable<bool> instrumentChanged, bool forceProgramsPrescription)
        {
            bool programsChanged = false;
            Sideable<HipcConfiguration> instrumentKeys = new Sideable<HipcConfiguration>();
            Sideable<ProgramConfiguration> programConfigurations = new Sideable<ProgramConfiguration>();

            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                var instrumentData = sessionData.InstrumentSelection.Value(side);
                instrumentKeys.Assign(side, instrumentData.InstrumentKey);
                programConfigurations.Assign(side, instrumentData.Programs);
            }

            if ((instrumentChanged.Value(StrictSide.Left) && instrumentChanged.Value(StrictSide.Right))
                || forceProgramsPrescription)
            {
                this.PrescribePrograms(sessionData, instrumentKeys);

                programsChanged = true;
            }
            else if (instrumentChanged.Value(StrictSide.Left)
                     || instrumentChanged.Value(StrictSide.Right))
            {
                programsChanged = ModifyProgramsForSingleSideChanged(sessionData, instrumentChanged, instrumentKeys, programsChanged);
            }

            // When no instrument has a push button or BLE, RemoveP2P3P4 runs on every side, and
            // any removal marks programs changed.
            if (sessionData.InstrumentSelection.All(instrument => !HasPushButtonOrBLE(instrument.InstrumentKey)))
            {
                foreach (var instrument in sessionData.InstrumentSelection.AsEnumerable())
                {
                    programsChanged |= RemoveP2P3P4(instrument);
                }
            }

            return programsChanged;
        }

        /// <summary>
        /// Prescribes programs for all present keys from the patient data and HCP preferences. The
        /// result replaces each present side's program configuration.
        /// </summary>
        private void PrescribePrograms(SessionData sessionData, Sideable<HipcConfiguration> instrumentKeys)
        {
            var prescriptionEngine = this.prescriptionEngine.Value;

            Sideable<ProgramConfiguration> newProgramConfigurations =
                prescriptionEngine.PrescribePrograms(
                                sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                                (PreferenceData)sessionData.HcpPreferences,
                                instrumentKeys);

            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                sessionData.InstrumentSelection.Value(side).Programs = newProgramConfigurations.Value(side);
            }
        }

        /// <summary>
        /// Left counts as the changed side whenever it changed; otherwise Right. With no other
        /// side, programs are prescribed. When the changed side was removed, the remaining side
        /// loses its shadow programs. When both exist, user-added programs are copied to a changed
        /// side that has no setups, and otherwise programs are prescribed. Illegal programs and
        /// P2-P4 handling follow in every case.
        /// </summary>
        private bool ModifyProgramsForSingleSideChanged(SessionData sessionData, Sideable<bool> instrumentChanged, Sideable<HipcConfiguration> instrumentKeys, bool programsChanged)
        {
            StrictSide changedSide = instrumentChanged.Value(StrictSide.Left) ? StrictSide.Left : StrictSide.Right;
            var unchangedSelection = sessionData.InstrumentSelection.Value(changedSide.Flip());
            var changedSelection = sessionData.InstrumentSelection.Value(changedSide);

            if (unchangedSelection != null)
            {
                if (sessionData.InstrumentSelection.HasSide(changedSide))
                {
                    if (UserHasAddedAnyPrograms(unchangedSelection, changedSelection))
                    {
                        if (changedSelection.Programs.ProgramSetups == null)
                        {
                            this.CopyProgramsToChangedSide(sessionData, changedSide, unchangedSelection);
                        }
                    }
                    else
                    {
                        this.PrescribePrograms(sessionData, instrumentKeys);

                        programsChanged = true;
                    }
                }
                else
                {
                    RemoveShadowPrograms(unchangedSelection);
                }
            }
            else
            {
                PrescribePrograms(sessionData, instrumentKeys);

                programsChanged = true;
            }

            RemoveIllegalPrograms(sessionData, changedSide);
            HandleP2P3P4(sessionData);

            return programsChanged;
        }

        /// <summary>
        /// Program2 counts as user-added unless it uses the auditorium coil template on either
        /// side; in that case Program3 must also exist on the unchanged side. Example: unchanged
        /// Program2 with the coil template and no Program3 gives false.
        /// </summary>
        private static bool UserHasAddedAnyPrograms(InstrumentSelectionData unchangedSelection, InstrumentSelectionData changedSelection)
        {
            if (unchangedSelection.Programs.ProgramSetups.Any(ps => ps.ProgramId == ProgramId.Program2))
            {
                var unchangedProgram2 = unchangedSelection.Programs.ProgramSetups.First(ps => ps.ProgramId == ProgramId.Program2);
                // An empty setup is used if the changed side has no setups or none with
                // Program2.
                var changedProgram2 = changedSelection.Programs.ProgramSetups?.FirstOrDefault(ps => ps.ProgramId == ProgramId.Program2) ?? new ProgramSetup();

                if (unchangedProgram2.ProgramTemplate == "PTM.Template.AuditoriumCoil" || changedProgram2.ProgramTemplate == "PTM.Template.AuditoriumCoil")
                {
                    if (unchangedSelection.Programs.ProgramSetups.Any(ps => ps.ProgramId == ProgramId.Program3))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The changed side gets a new array of the same length, filled with a Copy() of each setup
        /// of the unchanged side.
        /// </summary>
        private void CopyProgramsToChangedSide(SessionData sessionData, StrictSide changedSide, InstrumentSelectionData unchangedSelection)
        {
            sessionData.InstrumentSelection.Value(changedSide).Programs.ProgramSetups = new ProgramSetup[unchangedSelection.Programs.ProgramSetups.Length];
            for (int i = 0; i < unchangedSelection.Programs.ProgramSetups.Length; i++)
            {
                sessionData.InstrumentSelection.Value(changedSide).Programs.ProgramSetups[i] = unchangedSelection.Programs.ProgramSetups[i].Copy();
            }
        }

        /// <summary>
        /// Collects the ids of all shadow-template setups and removes them in one call.
        /// </summary>
        private static void RemoveShadowPrograms(InstrumentSelectionData selection)
        {
            List<ProgramId> programsToRemove = new List<ProgramId>();
            foreach (ProgramSetup ps in selection.Programs.ProgramSetups)
            {
                if (ps.ProgramTemplate.Equals(ShadowCalculatedTemplate))
                {
                    programsToRemove.Add(ps.ProgramId);
                }
            }

            RemoveProgramsFromSelection(selection, programsToRemove);
        }

        /// <summary>
        /// Filters out every listed id, then renumbers the remaining setups from index 0 by casting
        /// the index to ProgramId. The count to renumber is the user-program count of the setups
        /// before removal minus the number removed. Example: 5 setups with 3 user programs and 1
        /// removed leave 4 setups, of which the first 2 are renumbered. An empty list leaves the
        /// selection untouched.
        /// </summary>
        private static void RemoveProgramsFromSelection(InstrumentSelectionData selection, List<ProgramId> programsToRemove)
        {
            if (programsToRemove.Any())
            {
                ProgramSetup[] newProgramSetups = new ProgramSetup[selection.Programs.ProgramSetups.Length];
                selection.Programs.ProgramSetups.CopyTo(newProgramSetups, 0);

                foreach (ProgramId programId in programsToRemove)
                {
                    newProgramSetups = newProgramSetups.Where(item => item.ProgramId != programId).ToArray();
                }

                var noOfProgramsToCopy = CountActiveProgramSlotsOfType(selection.Programs, true) - programsToRemove.Count;

                // need to renumber the programs
                for (int i = 0; i < noOfProgramsToCopy; i++)
                {
                    newProgramSetups[i].ProgramId = (ProgramId)i;
                }

                selection.Programs.ProgramSetups = newProgramSetups;
            }
        }

        /// <summary>
        /// Modify model selection, firmware selection if what is given in selection differs, to the current data in session
        /// </summary>
        /// <param name="sessionData">SessionData</param>
        /// <param name="newSelection">The new instrumentselection</param>
        /// <param name="originalHipcConfiguration">Original hipc configuration</param>
        /// <returns>true if data was modified</returns>
        [SuppressMessage("ReSharper", "RedundantNameQualifier")]
        [SuppressMessage("ReSharper", "RedundantBoolCompare")]
        private bool ModifyCurrentInstrumentSelectionDataBasedOnNewSelection(SessionData sessionData, Sideable<SelectedInstrument> newSelection, Sideable<HipcConfiguration> originalHipcConfiguration)
        {
            // Runs the per-side overload for every side the session holds and reports whether any
            // side changed.
            var dataWasModified = false;
            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                if (this.ModifyCurrentInstrumentSelectionDataBasedOnNewSelection(sessionData, side, newSelection, originalHipcConfiguration.Value(side)))
                {
                    dataWasModified = true;
                }
            }

            return dataWasModified;
        }

        [SuppressMessage("ReSharper", "RedundantBoolCompare")]
        private bool ModifyCurrentInstrumentSelectionDataBasedOnNewSelection(SessionData sessionData, StrictSide side, Sideable<SelectedInstrument> newSelection, HipcConfiguration originalHipcConfiguration)
        {
            // A side absent from both the session and the new selection needs no work.
            if (!sessionData.InstrumentSelection.HasSide(side) &&
                !newSelection.HasSide(side))
            {
                // no data in session and no new data
                return false;
            }

            var dataWasModified = false;
            var elrotoInstrumentSelection = sessionData.InstrumentSelection.Value(side);
            var assertedInstrumentSelection = newSelection.Value(side);

            // Null and empty serial numbers count as equal. Any other difference adopts the new
            // serial number. When companion data exists and the new key's product model or style
            // differs from the original key, the companion ids and companion serial number are
            // also cleared.
            if (!(string.IsNullOrEmpty(elrotoInstrumentSelection.SerialNumber)
                      ? string.IsNullOrEmpty(assertedInstrumentSelection.SerialNumber)
                      : elrotoInstrumentSelection.SerialNumber.Equals(assertedInstrumentSelection.SerialNumber)))
            {
                elrotoInstrumentSelection.SerialNumber = assertedInstrumentSelection.SerialNumber;
                if (!string.IsNullOrEmpty(elrotoInstrumentSelection.ThisCompanionId))
                {
                    // if the stored instrument does not match the new instrument the companion information is outdated and should be removed
                    if (!IsSameFamily(assertedInstrumentSelection.InstrumentId, originalHipcConfiguration) ||
                        !IsSameStyle(assertedInstrumentSelection.InstrumentId, originalHipcConfiguration))
                    {
                        elrotoInstrumentSelection.ThisCompanionId = string.Empty;
                        elrotoInstrumentSelection.OtherCompanionId = string.Empty;
                        elrotoInstrumentSelection.CompanionSerialNumber = string.Empty;
                        this.Log().Info(
                                        "CompanionSerialNumber, ThisCompanionId and OtherCompanionId have been reset, side:{0}, sessionId:<{1}>",
                                        side, sessionData.SessionId);
                    }
                }

                dataWasModified = true;
            }

            // Firmware, app versions and software revision use the same null-aware rule: two nulls
            // are equal, otherwise Equals decides, and the new value is adopted on a difference.
            if (!(elrotoInstrumentSelection.FirmwareVersion == null
                      ? assertedInstrumentSelection.FirmwareVersion == null
                      : elrotoInstrumentSelection.FirmwareVersion.Equals(assertedInstrumentSelection.FirmwareVersion)))
            {
                elrotoInstrumentSelection.FirmwareVersion = assertedInstrumentSelection.FirmwareVersion;
                dataWasModified = true;
            }

            if (!(elrotoInstrumentSelection.PrimaryAppVersion == null
                      ? assertedInstrumentSelection.PrimaryAppVersion == null
                      : elrotoInstrumentSelection.PrimaryAppVersion.Equals(assertedInstrumentSelection.PrimaryAppVersion)))
            {
                elrotoInstrumentSelection.PrimaryAppVersion = assertedInstrumentSelection.PrimaryAppVersion;
                dataWasModified = true;
            }

            if (!(elrotoInstrumentSelection.MaintenanceAppVersion == null
                      ? assertedInstrumentSelection.MaintenanceAppVersion == null
                      : elrotoInstrumentSelection.MaintenanceAppVersion.Equals(assertedInstrumentSelection.MaintenanceAppVersion)))
            {
                elrotoInstrumentSelection.MaintenanceAppVersion = assertedInstrumentSelection.MaintenanceAppVersion;
                dataWasModified = true;
            }

            if (!(elrotoInstrumentSelection.SoftwareRevision == null
                      ? assertedInstrumentSelection.SoftwareRevision == null
                      : elrotoInstrumentSelection.SoftwareRevision.Equals(assertedInstrumentSelection.SoftwareRevision)))
            {
                elrotoInstrumentSelection.SoftwareRevision = assertedInstrumentSelection.SoftwareRevision;
                dataWasModified = true;
            }

            int currentVersion = elrotoInstrumentSelection.BrandedProductModelVersion;
            int newVersion = assertedInstrumentSelection.BrandedProductModelVersion;

            // Zero in the new selection keeps the stored version. Example: stored 3 and new 0 keep
            // 3, while new 5 saves 5 and marks the data modified.
            int versionToBeSaved = newVersion == 0 ? currentVersion : newVersion;

            if (versionToBeSaved != currentVersion)
            {
                elrotoInstrumentSelection.BrandedProductModelVersion = versionToBeSaved;
                dataWasModified = true;
            }

            if (elrotoInstrumentSelection.BrandedInstrumentStyleName != assertedInstrumentSelection.BrandedStyleName)
            {
                elrotoInstrumentSelection.BrandedInstrumentStyleName = assertedInstrumentSelection.BrandedStyleName;
                dataWasModified = true;
            }

            // This is always being saved.
            dataWasModified |= !(elrotoInstrumentSelection.SupportsWirelessUpgrade == assertedInstrumentSelection.SupportsWirelessUpgrade);
            elrotoInstrumentSelection.SupportsWirelessUpgrade = assertedInstrumentSelection.SupportsWirelessUpgrade;

            // Demo flex fields are overwritten without counting as a modification.
            elrotoInstrumentSelection.IsDemoFlexInstrument = assertedInstrumentSelection.IsDemoFlexInstrument;
            elrotoInstrumentSelection.DemoFlexPossibleInternalModels = assertedInstrumentSelection.DemoFlexPossibleInternalModels;

            return dataWasModified;
        }

        /// <summary>
        /// Checks the changed side's programs against the templates its instrument allows, skipping
        /// shadow programs. A disallowed program is removed from both sides when the other side's
        /// same program is already a shadow. Otherwise it becomes a shadow, its comment is cleared,
        /// and it takes the first program's rationale name.
        /// </summary>
        private void RemoveIllegalPrograms(SessionData sessionData, StrictSide changedSide)
        {
            var selectionInstrumentData = sessionData.InstrumentSelection.Value(changedSide);

            if (selectionInstrumentData?.InstrumentKey == null)
            {
                return;
            }

            HearingDeviceConfiguration idc = selectionInstrumentData.InstrumentKey.ToHearingDeviceConfiguration();
            var userProgramTemplates = this.variabilityModel.GetUserProgramTemplates(idc);
            var nonUserProgramTemplates = this.variabilityModel.GetNonUserProgramTemplates(idc);
            List<ProgramId> programIdsToRemove = new List<ProgramId>();
            var selectionOtherInstrumentData = sessionData.InstrumentSelection.Value(changedSide.Flip());

            foreach (ProgramSetup programSetup in selectionInstrumentData.Programs.ProgramSetups)
            {
                if (!userProgramTemplates.Contains(programSetup.ProgramTemplate) &&
                    !nonUserProgramTemplates.Contains(programSetup.ProgramTemplate) &&
                    !programSetup.ProgramTemplate.Equals(ShadowCalculatedTemplate))
                {
                    if (selectionOtherInstrumentData != null &&
                        selectionOtherInstrumentData.Programs[programSetup.ProgramId].ProgramTemplate.Equals(ShadowCalculatedTemplate))
                    {
                        programIdsToRemove.Add(programSetup.ProgramId);
                    }
                    else
                    {
                        selectionInstrumentData.Programs[programSetup.ProgramId].ProgramTemplate = ShadowCalculatedTemplate;
                        selectionInstrumentData.Programs[programSetup.ProgramId].ProgramComment = string.Empty;
                        selectionInstrumentData.Programs[programSetup.ProgramId].RationaleName =
                            selectionInstrumentData.Programs.ProgramSetups.First().RationaleName; // get the name from the first program for that side 
                    }
                }
            }

            RemoveProgramsFromSelection(selectionInstrumentData, programIdsToRemove);

            // The other side will not be involved in the call. We therefore make sure that we are always consistent
            if (sessionData.InstrumentSelection.HasSide(changedSide.Flip()))
            {
                RemoveProgramsFromSelection(sessionData.InstrumentSelection.Value(changedSide.Flip()), programIdsToRemove);
            }
        }

        /// <summary>
        /// Does nothing for an empty selection. Both sides go through the shadow/general
        /// rebalancing. A single side without push button or BLE loses its P2-P4 programs.
        /// </summary>
        private void HandleP2P3P4(SessionData sessionData)
        {
            if (!sessionData.InstrumentSelection.Any())
            {
                return;
            }

            if (sessionData.InstrumentSelection.HasBoth())
            {
                this.HandleGeneralAndShadowPrograms(sessionData);
            }
            else
            {
                var instrumentInSession = sessionData.InstrumentSelection.AsEnumerable().First();
                if (!HasPushButtonOrBLE(instrumentInSession.InstrumentKey))
                {
                    RemoveP2P3P4(instrumentInSession);
                }
            }
        }

        /// <summary>
        /// Each shadow extra program takes a copy of the other side's program with the same id,
        /// unless that program's template is shadowable. The other side must hold a program with
        /// every such id.
        /// </summary>
        private void ShadowToGeneral(InstrumentSelectionData instrument, InstrumentSelectionData otherInstrument)
        {
            for (var i = 0; i < instrument.Programs.ProgramSetups.Count(); i++)
            {
                ProgramSetup ps = instrument.Programs.ProgramSetups[i];
                if (extraPrograms.Contains(ps.ProgramId)
                    && ps.ProgramTemplate.Equals(ShadowCalculatedTemplate))
                {
                    var updatedProgram = otherInstrument.Programs.ProgramSetups.First(p => p.ProgramId == ps.ProgramId);
                    if (!shadowablePrograms.Contains(updatedProgram.ProgramTemplate))
                    {
                        instrument.Programs.ProgramSetups[i] = updatedProgram.Copy();
                    }
                }
            }
        }

        /// <summary>
        /// Turns every extra program that is not yet a shadow into a shadow, with an empty comment
        /// and Program1's rationale name. Where the other side's program is also a shadow, the id
        /// is removed from both sides to keep them consistent. Exactly one Program1 must exist.
        /// </summary>
        private void GeneralToShadow(InstrumentSelectionData instrument, InstrumentSelectionData otherInstrument)
        {
            var checkEnbled = instrument.Programs.ProgramSetups.Where(ps => extraPrograms.Contains(ps.ProgramId) && !ps.ProgramTemplate.Equals(ShadowCalculatedTemplate)).ToArray();
            if (!checkEnbled.Any())
            {
                // there are no general programs to shadow
                return;
            }

            var programNameFromProgram1 = instrument.Programs.ProgramSetups.Single(ps => ps.ProgramId == ProgramId.Program1).RationaleName;

            List<ProgramId> programIdsToRemove = new List<ProgramId>();
            foreach (ProgramSetup program in checkEnbled)
            {
                program.ProgramTemplate = ShadowCalculatedTemplate;
                program.ProgramComment = string.Empty;
                program.RationaleName = programNameFromProgram1;

                if (otherInstrument.Programs.ProgramSetups.Single(ps => ps.ProgramId == program.ProgramId).ProgramTemplate
                                .Equals(ShadowCalculatedTemplate))
                {
                    programIdsToRemove.Add(program.ProgramId);
                }
            }

            RemoveProgramsFromSelection(instrument, programIdsToRemove);

            // The other side will not be involved in the call. We therefore make sure that we are always consistent
            RemoveProgramsFromSelection(otherInstrument, programIdsToRemove);
        }

        /// <summary>
        /// Any NearLinkRadio value other than the none value counts as having Nearlink.
        /// </summary>
        private static bool HasNearlink(HipcConfiguration instrumentId)
        {
            return instrumentId.NearLinkRadio() != "HIPC.NearlinkRadio.None";
        }

        /// <summary>
        /// A push button value other than none, or wireless RF set to yes, is enough.
        /// </summary>
        private static bool HasPushButtonOrBLE(HipcConfiguration instrumentId) => instrumentId.PushButton() != "HIPC.PushButton.None" || instrumentId.WirelessRF() == "HIPC.WirelessRF.Yes";

        /// <summary>
        /// The side with the lower major version takes the other side's full release package
        /// version. Example: left major 1 and right major 2 upgrade left; equal majors upgrade
        /// right, with left's version. Both sides must be present.
        /// </summary>
        private static void UpgradeSelection(Sideable<InstrumentSelectionData> instrumentSelection)
        {
            var updatedStrictSide = instrumentSelection.Left.InstrumentKey.ReleasePackageVersion().Major <
                                    instrumentSelection.Right.InstrumentKey.ReleasePackageVersion().Major
                                        ? StrictSide.Left
                                        : StrictSide.Right;
            var updatedStrictSideFlipped = updatedStrictSide.Flip();

            var instrumentKeyToBeUpgraded = instrumentSelection.Value(updatedStrictSide).InstrumentKey;
            var latestVersionToUpgradeInstrumentWith = instrumentSelection.Value(updatedStrictSideFlipped).InstrumentKey;
            var releasePackageVersionProperty = new VersionProperty("ReleasePackageVersion", latestVersionToUpgradeInstrumentWith.ReleasePackageVersionFull());
            instrumentKeyToBeUpgraded.SetProperty(releasePackageVersionProperty);
        }

        /// <summary>
        /// An empty new selection clears the temporary data. Otherwise binaural values are reset,
        /// and each side gets fresh empty generic data or null when the new selection lacks it.
        /// </summary>
        private void ModifyTemporaryData(SessionData sessionData, Sideable<SelectedInstrument> newSelection)
        {
            if (!newSelection.HasSide(StrictSide.Left) && !newSelection.HasSide(StrictSide.Right))
            {
                if (sessionData.TemporaryData != null)
                {
                    sessionData.TemporaryData = null;

                    this.Log().Info(
                                    "ModifyTemporaryData: TemporaryData (GenericSystemData) cleared, sessionId:<{0}>",
                                    sessionData.SessionId);
                }

                return;
            }

            if (sessionData.TemporaryData == null)
            {
                sessionData.TemporaryData = new GenericSystemData();

                this.Log().Info(
                                "ModifyTemporaryData: TemporaryData (GenericSystemData) created, sessionId:<{0}>",
                                sessionData.SessionId);
            }

            sessionData.TemporaryData.BinauralValues = Array.Empty<GenericDataValue>();

            foreach (var side in StrictSides.Both)
            {
                GenericHiData genericHiData;
                if (newSelection.HasSide(side))
                {
                    genericHiData = new GenericHiData { GeneralValues = Array.Empty<GenericDataValue>(), ProgramData = Array.Empty<GenericProgramData>() };
                    this.Log().Info(
                                    "ModifyTemporaryData: TemporaryData.HiData (GenericHiData) created, side:{0}, sessionId:<{1}>",
                                    side, sessionData.SessionId);
                }
                else
                {
                    genericHiData = null;
                    this.Log().Info(
                                    "ModifyTemporaryData: TemporaryData.HiData (GenericHiData) cleared, side:{0}, sessionId:<{1}>",
                                    side, sessionData.SessionId);
                }

                sessionData.TemporaryData.HiData = sessionData.TemporaryData.HiData ?? new Sideable<GenericHiData>();
                sessionData.TemporaryData.HiData.Assign(side, genericHiData);
            }
        }

        /// <summary>
        /// The session's key is taken from a Copy() of the new key before the acoustic properties
        /// are filtered out of the incoming key. Acoustics are then marked unverified and the
        /// instrument generation is adopted.
        /// </summary>
        private static void ModifyInstrumentKeyAndAcoustics(SessionData sessionData, StrictSide side, SelectedInstrument instrumentSelection)
        {
            var instrumentInSession = sessionData.InstrumentSelection.Value(side);
            instrumentInSession.InstrumentKey = instrumentSelection.InstrumentId.Copy();

            string[] acousticsKeys = { "HIPC.Earpiece", "HIPC.Hook", "HIPC.Vent", "HIPC.Tubing", "HIPC.AttachmentMethod" };

            instrumentSelection.InstrumentId.Properties = instrumentSelection.InstrumentId.Properties.Where(p => !acousticsKeys.Contains(p.Name)).ToArray();
            instrumentInSession.AcousticsVerified = false;
            instrumentInSession.InstrumentGeneration = instrumentSelection.InstrumentGeneration;

            sessionData.InstrumentSelection.Assign(side, instrumentInSession);
        }

        /// <summary>
        /// Release package versions are ignored, so a version-only difference is not a change.
        /// </summary>
        private static bool InstrumentOrFittingLevelChanged(HipcConfiguration oldInstrumentKey, HipcConfiguration newInstrumentKey)
        {
            return !HipcConfigurationExtensions.HipcKeyCompatibleEquals(newInstrumentKey, oldInstrumentKey, ReleasePackageCheckPolicy.Ignore);
        }

        /// <summary>
        /// True only when both keys have a removable speaker and the old key has a fitting level
        /// that differs from the new one. The keys must also still be compatible when the removable
        /// speaker is taken into account. Example: same model, old fitting level differs from new,
        /// both removable gives true.
        /// </summary>
        private static bool OnlySpeakerChanged(HipcConfiguration oldInstrumentKey, HipcConfiguration newInstrumentKey)
        {
            var removeableSpeaker = newInstrumentKey.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes";

            if (oldInstrumentKey?.RemovableSpeaker() != "HIPC.RemovableSpeaker.Yes" || !removeableSpeaker)
            {
                return false;
            }

            var fittingLevelDifferent = oldInstrumentKey.FittingLevel() is { } oldFittingLevel && oldFittingLevel != newInstrumentKey.FittingLevel();

            var onlySpeakerChanged = fittingLevelDifferent;
            onlySpeakerChanged &= HipcConfigurationExtensions.HipcKeyCompatibleEqualsConsideringRemovableSpeaker(newInstrumentKey, oldInstrumentKey, ReleasePackageCheckPolicy.Ignore);

            return onlySpeakerChanged;
        }

        /// <summary>
        /// Sets the side to null in the instrument selection and in the product registrations,
        /// skipping either one when absent.
        /// </summary>
        private static void ClearSessionData(SessionData sessionData, StrictSide side)
        {
            sessionData.InstrumentSelection?.Assign(side, null);
            sessionData.HISystemConfiguration?.HIProdRegs?.Assign(side, null);
        }

        /// <summary>
        /// Keeps only sides whose key has a non-empty product model, storing Clone() results in a
        /// new Sideable; a null selection yields an empty Sideable.
        /// </summary>
        private static Sideable<SelectedInstrument> ValidateSelection(Sideable<SelectedInstrument> selection)
        {
            var returnedSelection = new Sideable<SelectedInstrument>();
            if (selection == null)
            {
                return returnedSelection;
            }

            foreach (var side in selection.StrictSides())
            {
                var instrumentSideSelection = selection.Value(side);
                var hasValidInstrumentKey = !string.IsNullOrEmpty(instrumentSideSelection.InstrumentId.ProductModel());
                if (hasValidInstrumentKey)
                {
                    returnedSelection.Assign(side, instrumentSideSelection.Clone());
                }
            }

            return returnedSelection;
        }

        /// <summary>
        /// Two null selections match on both sides, one null selection matches on neither.
        /// Otherwise each side matches when both keys are null or AreEqual holds, and a side
        /// present on only one side is a mismatch.
        /// </summary>
        private static Sideable<bool> IsSameSelection(Sideable<HipcConfiguration> currentSelection, Sideable<HipcConfiguration> newSelection, bool allowDifferentRemovableSpeaker, ReleasePackageCheckPolicy policy)
        {
            if (currentSelection == null && newSelection == null)
            {
                return new Sideable<bool> { Left = true, Right = true };
            }

            if (currentSelection == null || newSelection == null)
            {
                return new Sideable<bool> { Left = false, Right = false };
            }

            var selectionMatch = new Sideable<bool> { Left = true, Right = true };
            foreach (var side in StrictSides.Both)
            {
                var currentInstrumentKey = currentSelection.Value(side);
                var newInstrumentKey = newSelection.Value(side);

                if (currentInstrumentKey == null && newInstrumentKey == null)
                {
                    continue;
                }

                if ((currentInstrumentKey != null && newInstrumentKey == null) ||
                    (currentInstrumentKey == null && newInstrumentKey != null))
                { // sides are not the same
                    selectionMatch.Assign(side, false);
                    continue;
                }

                if (!AreEqual(currentInstrumentKey, newInstrumentKey, allowDifferentRemovableSpeaker, policy))
                {
                    selectionMatch.Assign(side, false);
                }
            }

            return selectionMatch;
        }

        /// <summary>
        /// Can only turn a match into a mismatch, never the reverse. A side is skipped when neither
        /// speaker is attached and working, or when either is in multipatient mode. Otherwise
        /// IsNewSelectionRequired decides.
        /// </summary>
        private static void UpdateSelectionMatchUsingSmartSpeakerData(Sideable<bool> selectionMatch, Sideable<SmartSpeakerModuleData> originalSmartSpeakers, Sideable<SmartSpeakerModuleData> newSmartSpeakers)
        {
            foreach (var side in StrictSides.Both)
            {
                if (selectionMatch.Value(side))
                {
                    var originalSmartSpeakerModuleData = originalSmartSpeakers?.Value(side);
                    var newSmartSpeakerModuleData = newSmartSpeakers?.Value(side);

                    if (originalSmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() != true
                                    && newSmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() != true)
                    {
                        // Ignore selection if SmartSpeakers aren't attached or working
                        continue;
                    }

                    if (originalSmartSpeakerModuleData?.State == SmartSpeakerState.Attached_Working_Multipatient
                                || newSmartSpeakerModuleData?.State == SmartSpeakerState.Attached_Working_Multipatient)
                    {
                        // Ignore selection if the old or new SmartSpeaker is in Multipatient mode
                        continue;
                    }

                    if (SmartSpeakerModuleData.IsNewSelectionRequired(originalSmartSpeakerModuleData, newSmartSpeakerModuleData))
                    {
                        selectionMatch.Assign(side, false);
                    }
                }
            }
        }

        /// <summary>
        /// Flags a side only when both selections hold it, the session's serial number is non-empty
        /// and different, and the keys are still equal under major-only checking with removable
        /// speaker allowed. Example: same model with a new serial number gives true; a different
        /// model gives false.
        /// </summary>
        private Sideable<bool> IsSerialNumberInSessionDifferent(SessionData session, Sideable<SelectedInstrument> newSelection)
        {
            if (session.InstrumentSelection == null)
            {
                return new Sideable<bool>();
            }

            var isSerialNumberInSessionDifferent = new Sideable<bool>();
            foreach (var side in StrictSides.Both)
            {
                var sessionInstrument = session.InstrumentSelection.Value(side);
                var assertedInstrument = newSelection.Value(side);

                if (sessionInstrument != null && assertedInstrument != null)
                {

                    if (!string.IsNullOrEmpty(sessionInstrument.SerialNumber) &&
                        !Equals(sessionInstrument.SerialNumber, assertedInstrument.SerialNumber))
                    {
                        var sameInstrumentSelection = AreEqual(
                                        sessionInstrument.InstrumentKey,
                                        assertedInstrument.InstrumentId,
                                        true,
                                        ReleasePackageCheckPolicy.OnlyMajor);
                        isSerialNumberInSessionDifferent.Assign(side, sameInstrumentSelection);
                    }
                }
            }

            return isSerialNumberInSessionDifferent;
        }

        /// <summary>
        /// Creates the temporary data when missing and stores the serial number flags under the
        /// PreviousSessionData binaural key.
        /// </summary>
        private static void SetPreviousSessionDataInSession(SessionData session, Sideable<bool> isSerialNumberInSessionDifferent)
        {
            session.TemporaryData = session.TemporaryData ?? new GenericSystemData();
            var previousSessionData = new PreviousSessionData()
            {
                DifferentSerialNumber = isSerialNumberInSessionDifferent
            };

            session.TemporaryData.SetBinauralValue(previousSessionData, "PreviousSessionData");
        }

        /// <summary>
        /// Two nulls are equal and one null is not. The flag picks the comparison that considers
        /// the removable speaker.
        /// </summary>
        private static bool AreEqual(HipcConfiguration key1, HipcConfiguration key2, bool allowDifferentRemovableSpeaker, ReleasePackageCheckPolicy policy)
        {
            if (key1 == null)
            {
                return key2 == null;
            }

            if (key2 == null)
            {
                return false;
            }

            if (allowDifferentRemovableSpeaker)
            {
                return key1.HipcKeyCompatibleEqualsConsideringRemovableSpeaker(key2, policy);
            }

            return key1.HipcKeyCompatibleEquals(key2, policy);
        }

        /// <summary>
        /// A selection with a missing side is always the same family; otherwise the two product
        /// models must be equal.
        /// </summary>
        private static bool SameFamily(Sideable<HipcConfiguration> newSelection)
        {
            if (newSelection?.Left == null || newSelection.Right == null)
            {
                return true;
            }

            return newSelection.Left.ProductModel() == newSelection.Right.ProductModel();
        }

        /// <summary>
        /// Same product-model rule as SameFamily, applied to the session's instrument keys.
        /// </summary>
        private static bool AreCofittable(Sideable<InstrumentSelectionData> instrumentSelection)
        {
            if (instrumentSelection?.Left == null || instrumentSelection.Right == null)
            {
                return true;
            }

            return instrumentSelection.Left.InstrumentKey.ProductModel() == instrumentSelection.Right.InstrumentKey.ProductModel();
        }

        /// <summary>
        /// A side keeps single-sided deafness only while it still has an instrument; a missing
        /// HasSSD counts as false on both sides. Example: HasSSD left true and left instrument
        /// removed gives left false, so ssdHasChanged is true and HasSSD is replaced.
        /// </summary>
        private static void UpdateSingleSidedDeafness(SessionData sessionData, out bool ssdHasChanged)
        {
            var patient = sessionData.ClientData?.ClinicalPatient;
            if (patient == null)
            {
                ssdHasChanged = false;
                return;
            }

            var singleSideDeafSettings = patient.HasSSD ?? new Sideable<bool>();
            var instrumentStatus = new Sideable<bool>
            {
                Left = sessionData.InstrumentSelection.Left != null && singleSideDeafSettings.Left,
                Right = sessionData.InstrumentSelection.Right != null && singleSideDeafSettings.Right
            };
            ssdHasChanged = singleSideDeafSettings.Left != instrumentStatus.Left || singleSideDeafSettings.Right != instrumentStatus.Right;

            if (ssdHasChanged)
            {
                patient.HasSSD = instrumentStatus;
            }
        }

        /// <summary>
        /// Counts every setup by its program type and returns the user or non-user total; an id
        /// without a type throws.
        /// </summary>
        private static int CountActiveProgramSlotsOfType(ProgramConfiguration programs, bool userProgramType)
        {
            int noOfUserPrograms = 0;
            int noOfNonUserPrograms = 0;

            foreach (ProgramSetup ps in programs.ProgramSetups)
            {
                MatchProgramType(ps.ProgramId, ref noOfUserPrograms, ref noOfNonUserPrograms);
            }

            return userProgramType ? noOfUserPrograms : noOfNonUserPrograms;
        }

        /// <summary>
        /// Any type other than User or NonUser throws ArgumentOutOfRangeException.
        /// </summary>
        private static void MatchProgramType(ProgramId programId, ref int countUserPrograms, ref int countNonUserPrograms)
        {
            var programType = ProgramIdToProgramType(programId);
            switch (programType)
            {
                case ProgramType.User:
                    countUserPrograms++;
                    break;
                case ProgramType.NonUser:
                    countNonUserPrograms++;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(programType), programType, $"Invalid value for param {nameof(programType)} of type enum ProgramType.");
            }
        }

        /// <summary>
        /// Program1 to Program4 are user programs; the listed P2-P4, special, shadow and streaming
        /// programs are non-user. Any other id throws ArgumentOutOfRangeException.
        /// </summary>
        private static ProgramType ProgramIdToProgramType(ProgramId programId)
        {
            switch (programId)
            {
                case ProgramId.Program1:
                case ProgramId.Program2:
                case ProgramId.Program3:
                case ProgramId.Program4:
                    return ProgramType.User;
                case ProgramId.ProgramP2:
                case ProgramId.ProgramP3:
                case ProgramId.ProgramP4:
                case ProgramId.ProgramMusic:
                case ProgramId.ProgramTinnitus:
                case ProgramId.ProgramFocus:
                case ProgramId.ProgramPhone:
                // The shadow and streaming programs the prescription adds are not p1-p4 either.
                case ProgramId.AutophoneShadow:
                case ProgramId.TV:
                case ProgramId.RemoteMic1:
                case ProgramId.DAIAndMic:
                case ProgramId.DAI:
                case ProgramId.DAIShadow:
                    return ProgramType.NonUser;
                default:
                    throw new ArgumentOutOfRangeException(nameof(programId), programId, "ProgramId cannot correctly mapped to ProgramType.");
            }
        }

        /// <summary>
        /// Classifies program ids for CountActiveProgramSlotsOfType.
        /// </summary>
        private enum ProgramType
        {
            User, // User program can be activated by program button, may be named by the user and identified by p1-p4
            NonUser, // NonUser program is not activated by program button, may not be named by the user
        }
    }
}
