/*
 * Reads and writes clinical client data for a fitting session identified by its id. This covers
 * real ear RECD and REUG data, the audiometry setup and corrected audiograms, in-situ audiograms,
 * single side deafness, the basic personal profile, pediatric mode and ACT-based personalization.
 * Getters fetch the session with GetSessionForRead, delegate calculation to lazily resolved
 * engines, and return an empty Sideable or null when the session is unknown. Setters open a write
 * transaction inside a using block, change the ClinicalPatient, clear IsSaved and Commit, and
 * raise event broker notifications afterwards. Represcription requests are collected in a
 * ReprescriptionCase whose Programs name the sides to represcribe, and they are sent as XML. Most
 * public calls are timed by a performance sensor named after the calling method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
// using Galmeria.Phoenix.BusinessLogic.AudiologicalContracts;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.ClientManager.Util;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.MeasurementDataEngine;
using Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine;
using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Syrora.AudiologyService;
// using Syrora.AudiologyService.Contracts;
using Syrora.MpConfig;
using AudiologyService = Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    [Export("Implementation", typeof(IClinicalDataManager), IsSingleton = true)]
    public partial class ClinicalDataManager : IClinicalDataManager, ILoggable
    {
        /// <summary>
        /// Most collaborators are held as Lazy, so the service behind each one is resolved on the
        /// first access through Value, not when this singleton is built. The auto-fit engine and
        /// the event broker are taken directly.
        /// </summary>
        private readonly Lazy<ISessionStorage> sessionStorage;
        /// <summary>
        /// Source of the language XML elements that GetIsoLanguageCodes reads through
        /// LanguageHelper.
        /// </summary>
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        /// <summary>
        /// Computes AC, BC and UCL curves, severities, validated measured audiograms and audiogram
        /// shapes from ClinicalPatientData.
        /// </summary>
        private readonly Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine;
        /// <summary>
        /// Used by SetClientREUGData to drop the REAG correction of a side whose REUG has just been
        /// written.
        /// </summary>
        private readonly IAutoFitEngine autoFitEngine;
        /// <summary>
        /// Answers child safety questions by age or client data and enters or exits pediatric
        /// fitting mode for a session.
        /// </summary>
        private readonly Lazy<IPediatricFittingModeEngine> pediatricFittingModeEngine;
        /// <summary>
        /// Event broker for every notification raised here. Each call made on it in this class goes
        /// through ?. or a null check, so a null broker silences events without stopping the write.
        /// </summary>
        private readonly IFittingEngineEventBroker callback;
        /// <summary>
        /// Read after a profile change to report the active program when the questionnaire version
        /// or personalization method changed.
        /// </summary>
        private readonly Lazy<IProgramEngine> programEngine;
        /// <summary>
        /// Reads and writes the RECD part of the session for the RECD getter and setter.
        /// </summary>
        private readonly Lazy<IMeasurementDataEngine> measurementDataEngine;
        /// <summary>
        /// Builds and stores the basic personal profile and decides whether the client counts as a
        /// child for the default rationale.
        /// </summary>
        private readonly Lazy<IClinicalDataEngine> clinicalDataEngine;
        /// <summary>
        /// Validates tinnitus shaping levels after RECD or REUG changes in Verification mode.
        /// </summary>
        private readonly Lazy<ITinnitusEngine> tinnitusEngine;
        /// <summary>
        /// Supplies the predicted REUG curve for an instrument, age, rationale and free field
        /// angle.
        /// </summary>
        private readonly Lazy<IRealEarEngine> realEarEngine;
        /// <summary>
        /// Passed to PersonalizationMethodHelper.ReprescribeAndCommit when an ACT or
        /// personalization method change leads to represcription.
        /// </summary>
        private readonly Lazy<IPrescriptionEngine> prescriptionEngine;
        /// <summary>
        /// Computes the personalization rules stored on the ClinicalPatient and answers
        /// IsPersonalizationDone.
        /// </summary>
        private readonly Lazy<IPersonalizationEngine> personalizationEngine;
        /// <summary>
        /// Tells whether a questionnaire applies to the session, which decides the
        /// questionnaire-based personalization warning.
        /// </summary>
        private readonly Lazy<IQuestionnairesManager> questionnairesManager;
        /// <summary>
        /// Decides whether a hearing device configuration supports the ACT-based personalization
        /// method.
        /// </summary>
        private readonly Lazy<IAudibleContrastThresholdEngine> actEngine;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;

        /// <summary>
        /// Optional logger; it stays null when none is injected.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// The constructor only stores the dependencies it keeps, without resolving any Lazy, so
        /// building the singleton touches neither session storage nor an engine.
        /// </summary>
        [ImportingConstructor]
        public ClinicalDataManager(
            Lazy<ISessionStorage> sessionStorage, 
            IQueryConstantsModel configuration,
            Lazy<IQueryComponentConfiguration> componentConfiguration, 
            Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine,
            IAutoFitEngine autoFitEngine,
            Lazy<IPediatricFittingModeEngine> pediatricFittingModeEngine,
            IFittingEngineEventBroker callback, 
            Lazy<IProgramEngine> programEngine,
            Lazy<IMeasurementDataEngine> measurementDataEngine,
            Lazy<IClinicalDataEngine> clinicalDataEngine,
            Lazy<ITinnitusEngine> tinnitusEngine,
            Lazy<IRealEarEngine> realEarEngine,
            Lazy<IPrescriptionEngine> prescriptionEngine,
            Lazy<IPersonalizationEngine> personalizationEngine,
            [Instance("Implementation")] Lazy<IQuestionnairesManager> questionnairesManager,
            Lazy<IAudibleContrastThresholdEngine> actEngine,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles,
            [Instance(IsOptional = true)] ILogging<ClinicalDataManager> logging = null)
        {
            this.sessionStorage = sessionStorage;
            this.componentConfiguration = componentConfiguration;
            this.audiogramProcessingEngine = audiogramProcessingEngine;
            this.autoFitEngine = autoFitEngine;
            this.pediatricFittingModeEngine = pediatricFittingModeEngine;
            this.callback = callback;
            this.programEngine = programEngine;
            this.measurementDataEngine = measurementDataEngine;
            this.clinicalDataEngine = clinicalDataEngine;
            this.tinnitusEngine = tinnitusEngine;
            this.realEarEngine = realEarEngine;
            this.prescriptionEngine = prescriptionEngine;
            this.personalizationEngine = personalizationEngine;
            this.questionnairesManager = questionnairesManager;
            this.actEngine = actEngine;
            this.featureToggles = featureToggles;

            Logging = logging;
        }

        /// <summary>
        /// The delivered client Real Ear Coupler Difference data (RECD) for a given fitting session. And also 
        /// delivers given session's RECD settings - data origin and measurement setup
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <returns>The Right and Left RECD data</returns>
        public Sideable<ClientRECDData> GetClientRECDData(string fittingSessionId)
        {
            // The sensor is disposed when the method returns, which closes the timing of this
            // call; the same pattern opens most public methods below.
            using var s = PerformanceSensor();

            // An unknown session yields this empty Sideable, so callers get no sides rather than
            // null.
            var clientRECDData = new Sideable<ClientRECDData>();
            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session != null)
            {
                // The engine reads both the RECD curves and their settings from the session, and
                // its result replaces the empty default whole.
                clientRECDData = measurementDataEngine.Value.GetClientRECDDataFromSessionData(session);
            }

            // Has sides only when the session exists and the engine filled them.
            return clientRECDData;
        }

        /// <summary>
        /// Stores the delivered client Real Ear Coupler Difference Data (RECD) for a given fitting session. And also 
        /// stores given session's RECD settings - data origin and measurement setup
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        public void SetClientRECDData(string fittingSessionId, Sideable<ClientRECDData> data)
        {
            // Every exit from this method goes through the sensor's disposal, including the early
            // returns.
            using var s = PerformanceSensor();
            // An unknown session, or write access that cannot be obtained, makes the call a silent
            // no-op.
            if (!sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var sessionWriteTransaction))
            {
                return;
            }

            // Early returns inside this block leave without calling Commit, and disposing the
            // transaction ends the write.
            using (sessionWriteTransaction)
            {
                // The engine writes the RECD into the session and reports the sides it affected
                // and the programs it wants represcribed.
                var result = measurementDataEngine.Value.AddClientRECDToSessionData(data, sessionWriteTransaction.Session);
                // If no side was affected, the method returns before Commit and raises no event.
                if (!result.AffectedSides.Any())
                {
                    return;
                }

                TinnitusValidationResult tinnitusValidationResult = null;
                // Materialised once because the same sides feed the tinnitus validation and the
                // REM data event.
                var changedSides = result.AffectedSides.ToArray();
                // Tinnitus levels are checked against the new RECD only in Verification mode. In
                // other modes tinnitusValidationResult stays null and the tinnitus events below
                // are skipped.
                if (sessionWriteTransaction.Session.FittingControlState.FittingMode == FittingMode.Verification)
                {
                    // Runs on the write session before Commit, so any shaping level adjustment is
                    // committed together with the RECD.
                    tinnitusValidationResult = tinnitusEngine.Value.PerformMandatoryAdjustment(sessionWriteTransaction.Session, changedSides);
                }

                // Clearing IsSaved before Commit marks the session as holding unsaved edits.
                sessionWriteTransaction.Session.IsSaved = false;
                sessionWriteTransaction.Commit();

                // Events follow Commit, so a handler that reads the session by id sees the new
                // RECD. Auto-fit results are reported as removed whenever at least one side's RECD
                // changed.
                OnAutoFitDataRemoved(fittingSessionId);
                // Only the sides the engine reported are named, with the RECD kind.
                OnRemDataChanged(fittingSessionId, changedSides, REMDataKind.RECD);
                // A represcription is suggested only when the engine assigned programs to at least
                // one side.
                if (result.ReprescriptionCase.Programs.StrictSides().Any())
                {
                    OnReprescriptionSuggested(fittingSessionId, result.ReprescriptionCase);
                }

                // Comparing with true lets a null result, which occurs outside Verification mode,
                // raise nothing. A true result asks listeners to requery instrument settings and
                // reports the sides whose shaping level changed.
                if (tinnitusValidationResult?.SomethingChanged == true)
                {
                    OnInstrumentSettingsRequerySuggested(fittingSessionId);
                    OnTinnitusShapingLevelChanged(fittingSessionId, tinnitusValidationResult);
                }
            }
        }

        /// <summary>
        /// The delivered client Real Ear to Unaided Gain data (REUG) for a given fitting session. And also 
        /// delivers given session's REUG settings - data origin, free field angle
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <param name="downsampleToAudiologicalFrequencies">If set to true: measured curve is spline interpolated and then downsampled to use audiological frequencies</param>
        /// <returns>The Right and Left REUG data</returns>
        public Sideable<ClientREUGData> GetClientREUGData(string fittingSessionId, bool downsampleToAudiologicalFrequencies = true)
        {
            // The sensor wraps the whole read, including the per-side engine calls for the
            // predicted curve.
            using var s = PerformanceSensor();

            // Both sides are filled when the session exists; otherwise the result has no sides.
            Sideable<ClientREUGData> reugDataResult = new Sideable<ClientREUGData>();
            SessionData session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session != null)
            {
                // This is a read path, so the session is not changed. Missing RealEarData is
                // replaced locally with defaults for this result only.
                Sideable<RealEarData> iniitalRealEarData = session.ClientData.ClinicalPatient.RealEarData;
                int clientAgeInMonths = session.ClientData.ClinicalPatient.AgeInMonths;
                // Rationale names per side; GetARational falls back to the other side or to the
                // HCP default rationale when a side has none.
                Sideable<string> p1Rationales = ClientEngine.Helper.GetP1RationaleNames(session);
                if (iniitalRealEarData == null)
                {
                    iniitalRealEarData = new Sideable<RealEarData>() { Left = DefaultRealEarData(), Right = DefaultRealEarData() };
                }

                Sideable<InstrumentSelectionData> instrumentSelection = session.InstrumentSelection;
                // Starts as the key of the first selected instrument, and a side without its own
                // instrument reuses the key left from the previous iteration. Example: with only
                // Right selected, Left is computed with Right's key; with only Left selected,
                // Right reuses Left's key.
                var anInstrument = GetAnInstrument(session);
                // Left is processed first, which decides which key carries over to Right.
                foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                {
                    if (instrumentSelection != null && instrumentSelection.HasSide(side))
                    {
                        anInstrument = instrumentSelection.Value(side).InstrumentKey;
                    }

                    // Combines the stored measured REUG with the predicted REUG for this
                    // instrument, age and rationale, optionally downsampled.
                    var clientReugData = RealEarDataToClientREUGData(anInstrument, iniitalRealEarData.Value(side), clientAgeInMonths, GetARational(session, p1Rationales, side), downsampleToAudiologicalFrequencies);
                    reugDataResult.Assign(side, clientReugData);
                }
            }

            return reugDataResult;
        }

        /// <summary>
        /// Gets if the REMSetup for the session is 90DegreesAzimuth0Degrees
        /// </summary>
        /// <param name="fittingSessionId">The id of the fitting session</param>
        /// <returns>True if the REMSetup for the session is 90DegreesAzimuth0Degrees (real ear insert measurement)</returns>
        public bool IsRealEarMeasurementAt90DegreesAngle(string fittingSessionId)
        {
            // Unlike most getters, the session returned here is dereferenced without a null check
            // on the session itself.
            using var s = PerformanceSensor();

            // A missing ClientData, ClinicalPatient or RealEarData gives null, and the method then
            // returns false.
            var measurementSetup = sessionStorage.Value.GetSessionForRead(fittingSessionId).ClientData?.ClinicalPatient?.RealEarData;
            // LINQ All is true for an empty sequence, so this is true when every entry yielded by
            // AsEnumerable is at 90 degrees azimuth. A single side at 0 or 45 degrees makes it
            // false.
            return measurementSetup?.AsEnumerable().All(r => r.FreeFieldAngle == FreeFieldAngle.Azimuth90Degrees) == true;
        }

        /// <summary>
        /// Stores the delivered client Real Ear to Unaided Gain data (REUG) for a given fitting session. And also 
        /// stores given session's REUG settings - data origin, free field angle
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <param name="data">The Right and Left REUG data</param>
        public void SetClientREUGData(string fittingSessionId, Sideable<ClientREUGData> data)
        {
            using var s = PerformanceSensor();
            // Nothing happens when write access to the session cannot be obtained.
            if (sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var sessionWriteTransaction))
            {
                using (sessionWriteTransaction)
                {
                    // cp and initialRealEarData below refer to the same patient, so the defaults
                    // created here are the object the loop reads and assigns into.
                    var cp = sessionWriteTransaction.Session.ClientData.ClinicalPatient;
                    // RealEarData is created with defaults for both sides, so the per-side Value
                    // and Assign calls below have a target.
                    if (cp.RealEarData == null)
                    {
                        cp.RealEarData = new Sideable<RealEarData>() { Left = DefaultRealEarData(), Right = DefaultRealEarData() }; 
                    }

                    var initialRealEarData = sessionWriteTransaction.Session.ClientData.ClinicalPatient.RealEarData;
                    // FittingControlState is created on demand so FittingMode can be read below.
                    if (sessionWriteTransaction.Session.FittingControlState == null)
                    {
                        sessionWriteTransaction.Session.FittingControlState = new FittingControlState();
                    }

                    var fittingMode = sessionWriteTransaction.Session.FittingControlState.FittingMode;
                    var changedSides = new List<StrictSide>();
                    // Prefitting uses the cause for future intended HCP parameters; any other mode
                    // uses ReprescriptionCause.RECDChanged for this REUG change. Programs starts
                    // empty and is filled per changed side.
                    var represcriptionCase = new ReprescriptionCase(
                        fittingMode == FittingMode.Prefitting ? ReprescriptionCause.LocalFittingForFutureIntendedHCPParameters : ReprescriptionCause.RECDChanged,
                        new Sideable<ProgramSlot[]>());
                    // Only sides present in data are processed, and the other side's stored REUG
                    // stays as it was.
                    foreach (var side in data.StrictSides())
                    {
                        // A side without stored real ear data starts from DefaultRealEarData,
                        // which Assign then writes into the session.
                        var current = initialRealEarData.Value(side) ?? DefaultRealEarData();
                        var newData = data.Value(side);
                        // The stored and incoming measured curves are compared once, and the
                        // result drives both the represcription check and whether the curve is
                        // replaced.
                        var isSpectrumsEqual = SpectrumsEqual(current.MeasuredREUG, newData.Measured);
                        // All user programs of a changed side are suggested for represcription
                        // only if an instrument is selected on that side.
                        if (REUGDataChanged(current, newData, isSpectrumsEqual))
                        {
                            if (sessionWriteTransaction.Session.InstrumentSelection?.HasSide(side) == true)
                            {
                                represcriptionCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
                            }
                        }

                        // A null measurement clears the stored curve to an empty spectrum and
                        // leaves the modification date alone.
                        if (newData.Measured == null)
                        {
                            // Next time a null measurement arrives, this empty spectrum is not
                            // null, so SpectrumsEqual reports a difference.
                            current.MeasuredREUG = EmptySpectrum();
                        }
                        else if(!isSpectrumsEqual)
                        {
                            // A differing curve is replaced by a Copy of the incoming REMData's
                            // Data, and the REUG modification date is set to the current local
                            // time.
                            current.MeasuredREUG = ((REMData)newData.Measured).Data.Copy();
                            current.ModificationDateREUG = DateTime.Now;
                        }

                        // A change of data origin or measurement angle also refreshes the
                        // modification date, even when the curve itself is unchanged.
                        if (REUGMeasurementChanged(current, newData))
                        {
                            current.ModificationDateREUG = DateTime.Now;
                        }

                        // Origin and angle are written for every processed side, whether they
                        // changed or not.
                        current.DataOriginREUG = newData.SelectedDataOrigin;
                        // The setup enum is stored as an angle; an unknown setup becomes 0
                        // degrees, as REUGMeasurementSetupToFreeFieldAngle decides.
                        current.FreeFieldAngle = REUGMeasurementSetupToFreeFieldAngle(newData.MeasurementSetup);

                        // The REAG correction for the side is removed whenever its REUG is
                        // written.
                        autoFitEngine.RemoveReagCorrection(sessionWriteTransaction.Session, side);                       
                        sessionWriteTransaction.Session.ClientData.ClinicalPatient.RealEarData.Assign(side, current);
                        // A side counts as changed as soon as it is present in data, so the events
                        // below fire even when its values are equal.
                        changedSides.Add(side);
                    }

                    // Example: data with only Left gives changedSides [Left]. The REM data and
                    // auto-fit events go out for Left, and a represcription is suggested only if
                    // REUGDataChanged held for Left and Left has an instrument.
                    if (changedSides.Any())
                    {
                        TinnitusValidationResult tinnitusValidationResult = null;
                        // Tinnitus validation runs only in Verification mode, as in
                        // SetClientRECDData.
                        if (sessionWriteTransaction.Session.FittingControlState.FittingMode == FittingMode.Verification)
                        {
                            tinnitusValidationResult = tinnitusEngine.Value.PerformMandatoryAdjustment(sessionWriteTransaction.Session, changedSides.ToArray());
                        }

                        // Commit comes before the events, so handlers see the new REUG.
                        sessionWriteTransaction.Session.IsSaved = false;
                        sessionWriteTransaction.Commit();

                        OnAutoFitDataRemoved(fittingSessionId);
                        OnRemDataChanged(fittingSessionId, changedSides.ToArray(), REMDataKind.REUG);
                        // Programs are filled only by the represcription check in the loop, so an
                        // empty Programs sends no suggestion.
                        if (represcriptionCase.Programs.StrictSides().Any())
                        {
                            OnReprescriptionSuggested(fittingSessionId, represcriptionCase);
                        }

                        // A null tinnitus result, outside Verification mode, raises nothing here.
                        if (tinnitusValidationResult?.SomethingChanged == true)
                        {
                            OnInstrumentSettingsRequerySuggested(fittingSessionId);
                            OnTinnitusShapingLevelChanged(fittingSessionId, tinnitusValidationResult);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The delivered corrected to reference equivalent threshold audiogram (CREDP) for a given fitting session.
        /// And also delivers the applied client audiogram criteria in use for this.
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <returns>The Right and Left corrected audiograms</returns>
        public Sideable<CorrectedAudiogram> GetCorrectedAudiogram(string fittingSessionId)
        {
            // The sensor also covers the three engine calls made per side in
            // CreateCorrectedAudiogram.
            using var s = PerformanceSensor();

            // Stays empty when the session is unknown.
            Sideable<CorrectedAudiogram> correctedAudiogram = new Sideable<CorrectedAudiogram>();
            SessionData session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session != null)
            {
                // Rationale per side, with the same fallbacks as in GetClientREUGData.
                Sideable<string> p1Rationales = ClientEngine.Helper.GetP1RationaleNames(session);
                Sideable<InstrumentSelectionData> instrumentSelection = session.InstrumentSelection;
                // The instrument fallback works as in GetClientREUGData: a side without its own
                // instrument uses the key carried over from before.
                var anInstrument = GetAnInstrument(session);
                foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                {
                    if (instrumentSelection != null && instrumentSelection.HasSide(side))
                    {
                        anInstrument = instrumentSelection.Value(side).InstrumentKey;
                    }

                    // Each side is computed with ear canal correction and in-situ substitution
                    // enabled; see CreateCorrectedAudiogram.
                    var audiogram = CreateCorrectedAudiogram(anInstrument, side, session.ClientData.ClinicalPatient, GetARational(session, p1Rationales, side));
                    correctedAudiogram.Assign(side, audiogram);
                }
            }

            return correctedAudiogram;
        }

        /// <summary>
        /// Stores the delivered client corrected to reference equivalent threshold audiogram (CREDP)
        /// for a given fitting session. Also store the client audiogram criteria in use.
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <param name="correctedAudiogram">The Right and Left corrected audiograms and the used client criteria</param>
        public void SetCorrectedAudiogram(string fittingSessionId, Sideable<CorrectedAudiogram> correctedAudiogram)
        {
            // Nothing is read from the corrected curves themselves; the setter works on the
            // measurement setup.
            using var s = PerformanceSensor();
            // An unknown session makes the call return without effect.
            if (!sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var sessionWriteTransaction))
            {
                return;
            }

            using (sessionWriteTransaction)
            {

                // Created on demand so FittingMode can be read below.
                if (sessionWriteTransaction.Session.FittingControlState == null)
                {
                    sessionWriteTransaction.Session.FittingControlState = new FittingControlState();
                }

                var fittingMode = sessionWriteTransaction.Session.FittingControlState.FittingMode;
                var changedSides = new List<StrictSide>();
                // The cause is the prefitting cause in Prefitting and ClientAudiogramChanged
                // otherwise. Programs are added per side below.
                var represcriptionCase = new ReprescriptionCase(
                    fittingMode == FittingMode.Prefitting ? ReprescriptionCause.LocalFittingForFutureIntendedHCPParameters : ReprescriptionCause.ClientAudiogramChanged,
                    new Sideable<ProgramSlot[]>());
                // Set when a side's represcription is skipped because the in-situ audiogram is in
                // use for that side.
                bool inSituPreServed = false;
                // The audiometry setup is a single value for the patient, not one per side. It is
                // captured before the loop, so each side is compared with the setup stored before
                // this call, not with one written by the other side's iteration.
                var previousMeasurementSetup = sessionWriteTransaction.Session.ClientData.ClinicalPatient.Audiometry;
                foreach (var side in correctedAudiogram.StrictSides())
                {
                    // Only MeasurementSetup is read from each side's corrected audiogram, and the
                    // corrected curves are not written by this method.
                    var newMeasurementSetup = correctedAudiogram.Value(side).MeasurementSetup;
                    // The comparison uses ==, so it follows whatever equality Audiometry defines.
                    // An equal setup skips the side entirely.
                    if (previousMeasurementSetup == newMeasurementSetup)
                    {
                        continue;
                    }

                    // When the two sides carry different setups, the setup written by the later
                    // iteration is the one kept.
                    sessionWriteTransaction.Session.ClientData.ClinicalPatient.Audiometry = newMeasurementSetup;
                    // ABR measured in dBeHL takes a copy of the HCP preference ABR corrections;
                    // any other setup clears them.
                    if (sessionWriteTransaction.Session.ClientData.ClinicalPatient.Audiometry.AudiometryMethod == AudiometryMethod.Abr &&
                        sessionWriteTransaction.Session.ClientData.ClinicalPatient.Audiometry.AudiometryUnit == AudiometryUnit.dBeHL)
                    {
                        // A session without HCP preferences or ABR corrections stores null here
                        // through the null-conditional chain.
                        sessionWriteTransaction.Session.ClientData.ClinicalPatient.ABRCorrections = sessionWriteTransaction.Session?.HcpPreferences?.ABRCorrections?.Copy();
                    }
                    else
                    {
                        sessionWriteTransaction.Session.ClientData.ClinicalPatient.ABRCorrections = null;
                    }

                    // The side is recorded as changed once its setup differed from the previous
                    // one, regardless of fitting mode.
                    changedSides.Add(side);
                    // Represcription decisions apply only in Verification mode and only for a side
                    // with a selected instrument.
                    if (fittingMode == FittingMode.Verification && sessionWriteTransaction.Session.InstrumentSelection.HasSide(side))
                    {
                        // If the in-situ audiogram is used for this side, the new setup does not
                        // reach it, so no programs are represcribed and the skip is reported after
                        // Commit.
                        if (GetUseInSituAudiogramSetting(fittingSessionId, side))
                        {
                            inSituPreServed = true;
                        }
                        else
                        {
                            represcriptionCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
                        }
                    }
                }

                // With no differing setup, nothing is committed or raised.
                if (!changedSides.Any())
                {
                    return;
                }

                sessionWriteTransaction.Session.IsSaved = false;
                sessionWriteTransaction.Commit();
                // Listeners learn about the changed sides before any represcription suggestion.
                OnAudiogramChanged(fittingSessionId, changedSides.ToArray());

                // A represcription suggestion takes precedence, and the in-situ skip notice is
                // sent only when no side was represcribed.
                if (represcriptionCase.Programs.StrictSides().Any())
                {
                    OnReprescriptionSuggested(fittingSessionId, represcriptionCase);
                }
                else if(inSituPreServed)
                {
                    callback?.ReprescriptionSkippedDueToInSitu(fittingSessionId);
                }
            }
        }

        /// <summary>
        /// Returns the available audiometry setups, not including the combinations
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <returns></returns>
        public Audiometry[] GetValidAudiometrySetups(string fittingSessionId)
        {
            // Which setups are valid depends on the session's rationales, so an unknown session
            // yields null.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session != null)
            {
                // AudiometrySetups holds 13 combinations. With only DSL rationales, a clone of all
                // 13 is returned; otherwise the BoneSimulator entry is removed, leaving 12. The
                // clone is a new array, but it shares the Audiometry objects with the static
                // table.
                return HasOnlyDslRationale(session)
                    ? (Audiometry[])AudiometrySetups.Clone()
                    : AudiometrySetups.Where(setup => setup.AudiometryTransducer != AudiometryTransducer.BoneSimulator).ToArray();
            }

            // Null, not an empty array, signals an unknown session.
            return null;

        }

        /// <summary>
        /// Returns all combinations of audiometry setups, including not valid setups
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <returns></returns>
        public Audiometry[] GetAllCombinationsOfAudiometrySetups(string fittingSessionId)
        {
            using var s = PerformanceSensor();

            // The session is not consulted, and a new array over the same 13 Audiometry objects is
            // returned.
            return (Audiometry[])AudiometrySetups.Clone();
        }

        /// <summary>
        /// Returns the REUG measurement setups offered for the session: every enum value when
        /// HasOnlyDslRationale holds, otherwise all but the 90 degree insert setup, and null for an
        /// unknown session.
        /// </summary>
        public REUGMeasurementSetup[] GetValidReugMeasurementSetup(string fittingSessionId)
        {
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session != null)
            {
                // Enum.GetValues builds a new array on each call, so returning it directly shares
                // nothing between callers.
                var reugMeasurementSetups = (REUGMeasurementSetup[])Enum.GetValues(typeof(REUGMeasurementSetup));
                // The DSL check mirrors GetValidAudiometrySetups, where the bone simulator is
                // likewise kept only in that case.
                return HasOnlyDslRationale(session)
                    ? reugMeasurementSetups
                    : reugMeasurementSetups.Where(setup => setup != REUGMeasurementSetup.RealEar_MicrophonePointedToward90Degrees_Insert_12_mm).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Gets the basic profile information of user and/or patient. The measured audiogram and questionnaire is included in the profile.
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <returns>The client measured information</returns>
        public BasicPersonalProfile GetBasicPersonalProfile(string fittingSessionId)
        {
            // Read-only; the returned profile comes from the engine, not from a cached copy here.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            // Profile assembly is delegated to the clinical data engine, and an unknown session
            // gives null.
            return session == null ? null : clinicalDataEngine.Value.GetBasicPersonalProfile(session);
        }

        /// <summary>
        /// Sets the personal profile information of user and/or patient. The profile contains the measured audiogram and questionnaire
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <param name="personalProfile">The client measured information</param>
        public void SetBasicPersonalProfile(string fittingSessionId, BasicPersonalProfile personalProfile)
        {
            using var s = PerformanceSensor();
            // A null profile is logged as an error and ignored before any session lookup.
            if (personalProfile == null)
            {
                this.Log().Error("SetBasicPersonalProfile: null personalProfile passed to {0}. call ignored", fittingSessionId);
                return;
            }

            // An unknown session is logged as an error, with its id, and ignored.
            if (!sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var sessionWriteTransaction))
            {
                this.Log().Error("SetBasicPersonalProfile: invalid session {0}. call ignored", fittingSessionId);
                return;
            }

            using (sessionWriteTransaction)
            {
                var cp = sessionWriteTransaction.Session.ClientData.ClinicalPatient;
                // Age and gender are captured before the engine call, so their changes can be
                // reported afterwards.
                var prevAge = cp.AgeInMonths;
                var prevGender = cp.Gender;

                // Child safety is reported only on the transition from not applicable to
                // applicable. Going the other way raises nothing.
                var isPreviousAgeChildSafe = pediatricFittingModeEngine.Value.IsChildSafetyApplicable(cp.AgeInMonths);
                var isNewAgeChildSafe = pediatricFittingModeEngine.Value.IsChildSafetyApplicable(personalProfile.AgeInMonths);
                var changedChildSafetyState = !isPreviousAgeChildSafe && isNewAgeChildSafe;

                // A child cannot keep ACT-based personalization, so it is switched to
                // questionnaire based before the engine stores the profile.
                if (ClientEngine.Helper.IsChild(personalProfile.AgeInMonths) &&
                    cp.SelectedPersonalizationMethod == PersonalizationMethod.ActBased)
                {
                    cp.SelectedPersonalizationMethod = PersonalizationMethod.QuestionnaireBased;
                }

                // The engine writes the profile into the session and returns the represcription
                // cases the change caused, possibly none.
                var prescriptionType = clinicalDataEngine.Value.SetBasicPersonalProfile(sessionWriteTransaction.Session, personalProfile);
                // Committed before any event, so the handlers below read the new profile.
                sessionWriteTransaction.Commit();
                OnQuestionnaireChanged(fittingSessionId,
                    "Root"); //Just send something unknown to indicate questionnaire has been  cleared, client should just re-read the root

                // In Prefitting with at least one selected instrument, a separate represcription
                // with the future intended HCP parameters cause is suggested before the engine's
                // cases.
                if (sessionWriteTransaction.Session.FittingControlState.FittingMode == FittingMode.Prefitting)
                {
                    PrescribeSettingsInPreFitting(sessionWriteTransaction.Session);
                }

                // All cases from the engine are sent together in one suggestion.
                if (prescriptionType.Any())
                {
                    OnReprescriptionSuggested(fittingSessionId, prescriptionType.ToArray());

                    // A questionnaire version or personalization method change can change the
                    // active program, so it is read again and reported.
                    if (prescriptionType.Any(x =>
                            x.Cause == ReprescriptionCause.QuestionnaireVersionChanged ||
                            x.Cause == ReprescriptionCause.PersonalizationMethodChanged))
                    {
                        var activeProgram = programEngine.Value.GetActiveProgram(sessionWriteTransaction.Session);
                        callback?.ActiveProgramChanged(fittingSessionId, activeProgram);
                    }
                }

                // Uses the transition computed before the engine call, from the old and new ages.
                if (changedChildSafetyState)
                {
                    callback?.ChildSafetyApplicable(fittingSessionId);
                }

                // Sent on every accepted update after the events above. The age and gender events
                // follow only when those values differ from before.
                callback?.BasicPersonalProfileUpdated(fittingSessionId);

                // Read after the engine call, so it reflects what the engine actually stored
                // rather than the requested profile.
                var newAge = sessionWriteTransaction.Session.ClientData.ClinicalPatient.AgeInMonths;
                if (prevAge != newAge)
                {
                    callback?.ClientAgeChanged(fittingSessionId);
                }

                var newGender = sessionWriteTransaction.Session.ClientData.ClinicalPatient.Gender;
                if (prevGender != newGender)
                {
                    callback?.ClientGenderChanged(fittingSessionId);
                }
            }
        }

        /// <summary>
        /// Proposes a fitting session Left and Right measured audiograms in 32 Bit inter frequency configuration from the clinical fitting session client audiogram
        /// </summary>
        /// <param name="fittingSessionId">Id of the session</param>
        /// <returns>Proposed measured audiograms for both ears</returns>
        public Sideable<AudiogramSet> GetMeasuredAudiogram(string fittingSessionId)
        {
            // Runs the validation in the audiogram engine on every call; nothing is cached.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            // An unknown session or a missing clinical patient yields null rather than an empty
            // Sideable, unlike the corrected audiogram getter.
            if (session == null)
            {
                return null;
            }

            if (session.ClientData?.ClinicalPatient == null)
            {
                return null;
            }

            var result = new Sideable<AudiogramSet>();
            var currentClient = session.ClientData.ClinicalPatient;
            // Both sides are requested, whether or not an instrument is selected on them.
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // The engine returns the validated measured audiograms for the side from a
                // ClinicalPatientData conversion made per side.
                var audiogramSet = audiogramProcessingEngine.Value.GetMeasuredValidatedAudiograms(currentClient.ToClinicalPatientData(), side);
                result.Assign(side, audiogramSet);
            }

            return result;

        }

        /// <summary>
        /// Returns the severity of one ear, or null for an unknown session. The instrument key is
        /// null when no instrument is selected on that side, and the rationale comes from
        /// GetARational.
        /// </summary>
        public string GetMonauralSeverity(string fittingSessionId, StrictSide side)
        {
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                return null;
            }

            // With no rationale names at all, GetARational uses the HCP default for a child or an
            // adult.
            var p1Rationales = ClientEngine.Helper.GetP1RationaleNames(session);
            var p1Rationale = GetARational(session, p1Rationales, side);
            var iea = audiogramProcessingEngine.Value;
            var monauralSeverity = iea.GetMonauralSeverity(session.InstrumentSelection?.Value(side)?.InstrumentKey, session.ClientData.ClinicalPatient.ToClinicalPatientData(), p1Rationale, side);
            return monauralSeverity;
        }

        /// <summary>
        /// The delivered severity of the patient. Loudness growth is not included in calculation.
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <returns>the severity</returns>
        public string GetSeverity(string fittingSessionId)
        {
            // Unlike GetMonauralSeverity, no rationale is passed to the engine.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                return null;
            }

            // Severity across both ears is computed by the engine from the patient data and the
            // whole instrument selection.
            return audiogramProcessingEngine.Value.GetSeverity(session.ClientData.ClinicalPatient.ToClinicalPatientData(), session.InstrumentSelection);
        }

        /// <summary>
        /// The delivered AudiogramShape of the patient. Loudness growth included in calculation.
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <returns>the shape</returns>
        public string GetAudiogramShape(string fittingSessionId, StrictSide side)
        {
            // Built on the corrected audiograms, so its result depends on the same in-situ and ear
            // canal settings.
            using var s = PerformanceSensor();

            SessionData session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                return null;
            }

            // Instrument keys per side; a side without an instrument gets a null key.
            Sideable<HipcConfiguration> hiKeys = new Sideable<HipcConfiguration>
                {Left = session.InstrumentSelection?.Left?.InstrumentKey, Right = session.InstrumentSelection?.Right?.InstrumentKey};
            // Reuses GetCorrectedAudiogram, so the AC, BC and UCL here carry ear canal correction
            // and in-situ substitution. The session is read a second time and a nested performance
            // sensor is created.
            Sideable<CorrectedAudiogram> correctedAudiograms = GetCorrectedAudiogram(fittingSessionId);
            // A side missing from the corrected audiograms gives null curves for that side through
            // ?.
            Sideable<Audiogram> ac = new Sideable<Audiogram> {Left = correctedAudiograms.Left?.ACCorrected, Right = correctedAudiograms.Right?.ACCorrected};
            Sideable<Audiogram> bc = new Sideable<Audiogram> {Left = correctedAudiograms.Left?.BCCorrected, Right = correctedAudiograms.Right?.BCCorrected};
            Sideable<Audiogram> ucl = new Sideable<Audiogram> {Left = correctedAudiograms.Left?.UCLCorrected, Right = correctedAudiograms.Right?.UCLCorrected};
            // Both sides' keys and curves are passed along with the requested side.
            string shape = audiogramProcessingEngine.Value.GetAudiogramShape(side, hiKeys, ac, bc, ucl);
            return shape;
        }

        /// <summary>
        /// Gets if a fitting session uses the in situ audiogram, optionally only when it is defined for the given side.
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <param name="side">The side that must have an in situ audiogram, or null for no side check</param>
        public bool GetUseInSituAudiogramSetting(string fittingSessionId, StrictSide? side = null)
        {
            // Defaults to false for an unknown session.
            using var s = PerformanceSensor();

            var useInSituAudiogram = false;
            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session != null)
            {
                // Any missing level on the path to InSituAudiometry reads as false.
                useInSituAudiogram = session.ClientData?.ClinicalPatient?.InSituAudiometry?.UseInSituAudiogram ?? false;
                // When a side is given, true also requires an in-situ audiogram stored for that
                // side.
                if (useInSituAudiogram && side.HasValue)
                {
                    // Reached only when the flag is true, so InSituAudiometry is known to exist
                    // here.
                    useInSituAudiogram &= session.ClientData.ClinicalPatient.InSituAudiometry.Audiogram.HasSide(side.Value);
                }
            }

            return useInSituAudiogram;
        }

        /// <summary>
        /// Returns the stored in-situ audiogram as the session holds it, or null when the session
        /// or any level of the path is absent.
        /// </summary>
        public Sideable<Audiogram> GetInSituAudiogram(string fittingSessionId)
        {
            using var s = PerformanceSensor();

            // No copy is made here; callers get the Sideable object the session holds.
            return sessionStorage.Value.GetSessionForRead(fittingSessionId)?.ClientData?.ClinicalPatient?.InSituAudiometry?.Audiogram;
        }

        /// <summary>
        /// Returns AC, BC and UCL per side without corrections. An unknown session gives an empty
        /// Sideable, and a missing clinical patient is logged and also gives an empty one.
        /// </summary>
        public Sideable<NonCorrectedAudiogram> GetNonCorrectedAudiogram(string fittingSessionId)
        {
            using var s = PerformanceSensor();

            var nonCorrectedAudiogram = new Sideable<NonCorrectedAudiogram>();
            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session != null)
            {
                // Checked once before the loop, so both sides share the same patient data source.
                var clinicalPatient = session.ClientData?.ClinicalPatient;
                if (clinicalPatient == null)
                {
                    this.Log().Error("GetNonCorrectedAC: ClinicalPatient is null in session {0}. Empty audiogram returned.", fittingSessionId);
                    return nonCorrectedAudiogram;
                }

                foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                {
                    // A missing InstrumentSelection, or a side without an
                    // instrument, passes a null key.
                    var hiKey = session.InstrumentSelection?.Value(side)?.InstrumentKey;
                    // AC and BC are requested with no rationale and no processing configuration.
                    var ac = audiogramProcessingEngine.Value.GetNonCorrectedAC(hiKey, clinicalPatient.ToClinicalPatientData(), null, side, null);
                    var bc = audiogramProcessingEngine.Value.GetNonCorrectedBC(hiKey, clinicalPatient.ToClinicalPatientData(), null, side, null);
                    // UCL alone gets a configuration, which asks for estimation from the
                    // thresholds.
                    var uclConfiguration = new AudiogramProcessingConfiguration() { UCLEstimationMethod = UCLEstimationMethod.EstimatedFromThresholds };
                    var ucl = audiogramProcessingEngine.Value.GetNonCorrectedUCL(hiKey, clinicalPatient.ToClinicalPatientData(), null, side, uclConfiguration);
                    nonCorrectedAudiogram.Assign(side, new NonCorrectedAudiogram() { AC = ac, BC = bc, UCL = ucl });
                }
            }

            return nonCorrectedAudiogram;
        }

        /// <summary>
        /// Builds the language code list from component configuration, without consulting the
        /// session.
        /// </summary>
        public string[] GetIsoLanguageCodes(string fittingSessionId)
        {
            using var s = PerformanceSensor();

            // The first entry is the placeholder code for no selection.
            var isoLanguageCodes = new List<string> { LanguageHelper.PlaceHolderCodeForNoSelection };
            // Codes keep the order of the elements returned by LanguageHelper.
            foreach (XElement languageElement in LanguageHelper.GetLanguageElements(componentConfiguration.Value))
            {
                // An element's internal attribute takes precedence over its ISO code attribute,
                // and an element with neither is skipped. Example: an element with internal x and
                // one with only iso y give [placeholder, x, y].
                var attribute = languageElement.Attribute(LanguageHelper.InternalAttributeName);
                if (attribute != null)
                {
                    isoLanguageCodes.Add(attribute.Value);
                }
                else
                {
                    attribute = languageElement.Attribute(LanguageHelper.IsoCodeAttributeName);
                    if (attribute != null)
                    {
                        isoLanguageCodes.Add(attribute.Value);
                    }
                }
            }

            return isoLanguageCodes.ToArray();
        }

        /// <summary>
        /// Sets if a fitting session shall use in situ audiogram.
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        public void SetUseInSituAudiogramSetting(string fittingSessionId, bool useInSituAudiogram, bool blockReprescriptionSuggested = false)
        {
            // The blocking flag only suppresses the represcription suggestion; audiogram and
            // response events are still raised.
            using var s = PerformanceSensor();
            if (sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var sessionWriteTransaction))
            {
                using (sessionWriteTransaction)
                {
                    // Read before any null check on the patient, because it is needed only in the
                    // flag change branch.
                    var fittingMode = sessionWriteTransaction.Session.FittingControlState.FittingMode;
                    var clinicalPatient = sessionWriteTransaction.Session.ClientData?.ClinicalPatient;
                    // A missing clinical patient is logged and the call is ignored without Commit.
                    if (clinicalPatient == null)
                    {
                        this.Log().Error("SetUseInSituAudiogramSetting: ClinicalPatient is null in session {0}. Call ignored.", fittingSessionId);
                        return;
                    }

                    var inSituAudiometryDataExisted = clinicalPatient.InSituAudiometry;
                    // Switching on is refused with a warning when neither side has an in-situ
                    // audiogram.
                    if (useInSituAudiogram && inSituAudiometryDataExisted?.Audiogram?.Left == null && inSituAudiometryDataExisted?.Audiogram?.Right == null)
                    {
                        this.Log().Warn("SetUseInSituAudiogramSetting: Can't switch to InSitu audiogram with none defined in session {0}. Call ignored.", fittingSessionId);
                        return;
                    }

                    var inSituAudiometryData = inSituAudiometryDataExisted;
                    // After the check above, this branch is reached only when switching off. An
                    // object with the flag off is created and committed, and no audiogram or
                    // represcription events are sent for it.
                    if (inSituAudiometryData == null)
                    {
                        inSituAudiometryData = new InSituAudiometryData { UseInSituAudiogram = false };
                        clinicalPatient.InSituAudiometry = inSituAudiometryData;

                        sessionWriteTransaction.Session.IsSaved = false;
                        sessionWriteTransaction.Commit();
                    }
                    else if (useInSituAudiogram != inSituAudiometryData.UseInSituAudiogram)
                    {
                        // A real change of the flag is committed. Then listeners are told that
                        // audiograms and goal responses changed on every side that has an
                        // instrument.
                        inSituAudiometryData.UseInSituAudiogram = useInSituAudiogram;
                        sessionWriteTransaction.Session.IsSaved = false;
                        sessionWriteTransaction.Commit();

                        if (sessionWriteTransaction.Session.InstrumentSelection != null)
                        {
                            var sidesSet = sessionWriteTransaction.Session.InstrumentSelection.StrictSides().ToArray();
                            OnAudiogramChanged(fittingSessionId, sidesSet);
                            OnResponseChanged(fittingSessionId, sidesSet, CurveType.GoalResponse);
                            // In Verification mode, all user programs on those sides are suggested
                            // for represcription unless the caller blocked it.
                            if (fittingMode == FittingMode.Verification && !blockReprescriptionSuggested)
                            {
                                var represcriptionCase = new ReprescriptionCase(ReprescriptionCause.ClientAudiogramInSituChanged, new Sideable<ProgramSlot[]>());
                                foreach (var side in sidesSet)
                                {
                                    represcriptionCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
                                }

                                OnReprescriptionSuggested(fittingSessionId, represcriptionCase);
                            }
                        }
                    }

                    // Reached on every path past the checks above, including when the flag did not
                    // change. OnInSituAudiogramSettingChanged sends the event only if an in-situ
                    // audiogram is stored.
                    OnInSituAudiogramSettingChanged(fittingSessionId, inSituAudiometryData);
                }
            }
        }

        /// <summary>
        /// Stores the given per-side in-situ audiogram, creating the in-situ data if absent, and
        /// commits. Audiogram and goal response events go to the sides with instruments only while
        /// the in-situ audiogram is in use; the use flag itself is left as it is.
        /// </summary>
        public void SetInSituAudiogram(string fittingSessionId, Sideable<Audiogram> audiogram)
        {
            using var s = PerformanceSensor();
            if (sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var sessionWriteTransaction))
            {
                using (sessionWriteTransaction)
                {
                    var cp = sessionWriteTransaction.Session.ClientData?.ClinicalPatient;
                    if (cp == null)
                    {
                        this.Log().Error("SetUseInSituAudiogramSetting: ClinicalPatient is null in session {0}. Call ignored.", fittingSessionId);
                        return;
                    }

                    // Creates and attaches the in-situ container on first use; the use flag keeps
                    // its existing or initial value.
                    var inSituAudiometryData = cp.InSituAudiometry ?? (cp.InSituAudiometry = new InSituAudiometryData());
                    inSituAudiometryData.Audiogram = audiogram;
                    sessionWriteTransaction.Session.IsSaved = false;
                    sessionWriteTransaction.Commit();

                    // While the in-situ audiogram is not in use, storing it changes nothing that
                    // listeners compute from, so no event is raised.
                    if (inSituAudiometryData.UseInSituAudiogram)
                    {
                        OnAudiogramChanged(fittingSessionId, sessionWriteTransaction.Session.InstrumentSelection.StrictSides().ToArray());
                        OnResponseChanged(fittingSessionId, sessionWriteTransaction.Session.InstrumentSelection.StrictSides().ToArray(), CurveType.GoalResponse);
                    }
                }
            }
        }

        /// <summary>
        /// The delivered clients single side deafness for a given fitting session. The client SSD
        /// is used e.g. to determine the settings used in wired preferences or in the tinnitus noise for a client 
        /// with tinnitus.
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        public Sideable<bool> GetClientSSD(string fittingSessionId)
        {
            // Both sides read as false in the returned default Sideable when nothing is stored.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session != null)
            {
                // Absent flags give an empty Sideable; otherwise a new Sideable with both sides
                // copied is returned.
                var hasSsd = session.ClientData?.ClinicalPatient?.HasSSD;
                if (hasSsd == null)
                {
                    return new Sideable<bool>();
                }
                else
                {
                    return new Sideable<bool>() { Left = session.ClientData.ClinicalPatient.HasSSD.Left, Right = session.ClientData.ClinicalPatient.HasSSD.Right };
                }
            }

            return new Sideable<bool>();
        }

        /// <summary>
        /// Stores a clients single side deafness for a given fitting session
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <param name="setting">The setting of the clients single side deafness</param>
        public void SetClientSSD(string fittingSessionId, StrictSide side, bool setting)
        {
            // The setting is per side, but writing one side can clear the other.
            using var s = PerformanceSensor();
            if (sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var sessionWriteTransaction))
            {
                using (sessionWriteTransaction)
                {
                    if (sessionWriteTransaction.Session.ClientData?.ClinicalPatient == null)
                    {
                        this.Log().Error("SetClientSSD: ClinicalPatient is null in session {0}. Call ignored.", fittingSessionId);
                        return;
                    }

                    // Absent flags start as false on both sides.
                    if (sessionWriteTransaction.Session.ClientData.ClinicalPatient.HasSSD == null)
                    {
                        sessionWriteTransaction.Session.ClientData.ClinicalPatient.HasSSD = new Sideable<bool> { Left = false, Right = false };
                    }

                    if (sessionWriteTransaction.Session.FittingControlState == null)
                    {
                        sessionWriteTransaction.Session.FittingControlState = new FittingControlState();
                    }

                    // Read after FittingControlState is ensured above.
                    var fittingMode = sessionWriteTransaction.Session.FittingControlState.FittingMode;
                    bool sessionChanged = false;
                    // The cause is fixed to HasSSDChanged, and no programs are assigned.
                    var represcriptionCase = new ReprescriptionCase(ReprescriptionCause.HasSSDChanged, new Sideable<ProgramSlot[]>());
                    var hasSSD = new Sideable<bool>();
                    hasSSD.Assign(side, setting);
                    // Setting one side to true forces the other to false, so this call leaves at
                    // most one side flagged. Setting false keeps the other side's flag. Example:
                    // with stored Left=true and Right=false, SetClientSSD(Right, true) stores
                    // Left=false and Right=true and reports a change.
                    var hasSsdOtherSide = sessionWriteTransaction.Session.ClientData.ClinicalPatient.HasSSD.Value(side.Flip());
                    if (setting)
                    {
                        hasSsdOtherSide = false;
                    }

                    hasSSD.Assign(side.Flip(), hasSsdOtherSide);
                    // Change is detected per side against the stored flags, before they are
                    // replaced.
                    if (sessionWriteTransaction.Session.ClientData.ClinicalPatient.HasSSD.Left != hasSSD.Left)
                    {
                        sessionChanged = true;
                    }

                    if (sessionWriteTransaction.Session.ClientData.ClinicalPatient.HasSSD.Right != hasSSD.Right)
                    {
                        sessionChanged = true;
                    }

                    // The new Sideable replaces the stored one even when equal, but Commit and the
                    // events follow only a change.
                    sessionWriteTransaction.Session.ClientData.ClinicalPatient.HasSSD = hasSSD;
                    if (sessionChanged)
                    {
                        sessionWriteTransaction.Session.IsSaved = false;
                        sessionWriteTransaction.Commit();

                        // A represcription is suggested only in Verification mode, while the SSD
                        // event is sent in any mode.
                        if (fittingMode == FittingMode.Verification)
                        {
                            OnReprescriptionSuggested(fittingSessionId, represcriptionCase);
                        }

                        OnSSDChanged(fittingSessionId, sessionWriteTransaction.Session.ClientData.ClinicalPatient.HasSSD);
                    }
                }
            }
        }

        /// <summary>
        /// The delivered pediatric client for a given fitting session.
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>      
        /// <returns>The pediatric client</returns>
        public PediatricClient GetPediatricClient(string fittingSessionId)
        {
            // Delegates entirely to the pediatric engine.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            // Null for an unknown session; otherwise the pediatric engine builds the client from
            // the session.
            return session != null ? pediatricFittingModeEngine.Value.GetPediatricClient(session) : null;
        }

        /// <summary>
        /// Calls <see cref="PediatricFittingMode.Engines.IPediatricFittingModeEngine.ExitPediatricFittingMode">ExitPediatricFittingMode</see> 
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        public void ExitPediatricFittingMode(string fittingSessionId)
        {
            // This and the two following pediatric mode calls share one shape: read the session,
            // log an error for an unknown id, otherwise delegate.
            using var s = PerformanceSensor();

            // A read session is passed to the engine; no write transaction is opened or committed
            // here.
            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                this.Log().Error("No session with this Id is present");
                return;
            }

            // Any session change or event comes from the engine itself.
            pediatricFittingModeEngine.Value.ExitPediatricFittingMode(session);
        }

        /// <summary>
        /// Calls <see cref="PediatricFittingMode.Engines.IPediatricFittingModeEngine.UnconditionallyExitPediatricFittingMode">UnconditionallyExitPediatricFittingMode</see> 
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        public void UnconditionallyExitPediatricFittingMode(string fittingSessionId)
        {
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                this.Log().Error("No session with this Id is present");
                return;
            }

            pediatricFittingModeEngine.Value.UnconditionallyExitPediatricFittingMode(session);
        }

        /// <summary>
        /// Calls <see cref="PediatricFittingMode.Engines.IPediatricFittingModeEngine.TryToEnterPediatricFittingMode">TryToEnterPediatricFittingMode</see> 
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        public void TryToEnterPediatricFittingMode(string fittingSessionId)
        {
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                this.Log().Error("No session with this Id is present");
                return;
            }

            pediatricFittingModeEngine.Value.TryToEnterPediatricFittingMode(session);
        }

        /// <summary>
        /// Calls <see cref="PediatricFittingMode.Engines.IPediatricFittingModeEngine.IsChildSafetyApplicable">IsChildSafetyApplicable</see> 
        /// </summary>
        /// <param name="fittingSessionId">The id of the used fitting session</param>
        /// <returns>The pediatric client</returns>
        public bool IsChildSafetyApplicable(string fittingSessionId)
        {
            // Answers from the stored client data, unlike SetBasicPersonalProfile, which asks by
            // age in months.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            // The lookup is null-safe, so for an unknown session the engine receives null client
            // data.
            return pediatricFittingModeEngine.Value.IsChildSafetyApplicable(session?.ClientData);
        }

        /// <summary>
        /// True if a measured BC threshold is used, otherwise false
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsBCAudiogramUsed(string sessionId)
        {
            using var s = PerformanceSensor();

            // A missing session, client data or clinical patient is replaced by a new object. A
            // new ClinicalPatient has BC excluded on both sides, so the result is false.
            var sessionData = sessionStorage.Value.GetSessionForRead(sessionId) ?? new SessionData();
            var clientData = sessionData.ClientData ??= new ClientData();
            var clinicalPatient = clientData.ClinicalPatient ??= new ClinicalPatient() { IsBCAudiogramExcluded = new Sideable<bool> { Left = true, Right = true } };
            // An existing patient without exclusion flags counts as not excluded on both sides.
            Sideable<bool> isBCAudiogramExcluded = clinicalPatient.IsBCAudiogramExcluded ?? new Sideable<bool> { Left = false, Right = false };
            // A side has BC when its measured BC audiogram has at least one value.
            Sideable<bool> hasBc = new Sideable<bool>
            {
                Left = clinicalPatient.MeasuredAudiograms?.Left?.BCAudiogram?.Values?.Length > 0,
                Right = clinicalPatient.MeasuredAudiograms?.Right?.BCAudiogram?.Values?.Length > 0
            };

            // With BC on both sides, the exclusion flags must agree, and differing flags throw
            // InvalidOperationException.
            if (hasBc.Left && hasBc.Right && isBCAudiogramExcluded.Left != isBCAudiogramExcluded.Right)
            {
                throw new InvalidOperationException("Inconsistent isBcAudiogramExcluded state");
            }

            // The left flag decides when the left ear has BC, otherwise the right flag does, even
            // if the right ear has no BC either. Example: no left BC and right BC not excluded
            // gives true; no BC at all with the default false flags also gives true.
            return hasBc.Left ? !isBCAudiogramExcluded.Left : !isBCAudiogramExcluded.Right;
        }

        /// <summary>
        /// Get the AudibleContrastThreshold value from the client data from a given fitting session
        /// </summary>
        /// <param name="sessionId">the id of the used fitting session</param>
        /// <returns>Returns the ACT value or when it never has been set returns null</returns>
        public double? GetAudibleContrastThresholdValue(string sessionId)
        {
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(sessionId);
            // Null when the session, patient or ACT data is absent, or when the stored value is
            // null.
            return session?.ClientData?.ClinicalPatient?.AudibleContrastThreshold?.ActValue;
        }

        /// <summary>
        /// Stores the AudibleContrastThreshold value in the client data from a given fitting session and 
        /// changes the PersonalizationMethod to ACTBased if the value is not null, otherwise the PersonalizationMethod returns to 
        /// QuestionnaireBased because the ACT value is removed
        /// </summary>
        /// <param name="fittingSessionId">the id of the used fitting session</param>
        /// <param name="actValue">the AudibleContrastThreshold value that is about to be stored</param>
        /// <param name="date">Date that ACT is measured</param>
        public void SetAudibleContrastThresholdValue(string fittingSessionId, double? actValue, DateTime date)
        {
            // The date is stored as given; it is not checked against the current time.
            using var s = PerformanceSensor();
            if (sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var sessionWriteTransaction))
            {
                using (sessionWriteTransaction)
                {
                    // A null patient is logged and the call is ignored without Commit.
                    var cp = sessionWriteTransaction?.Session?.ClientData?.ClinicalPatient;

                    if (cp == null)
                    {
                        this.Log().Error("SetAudibleContrastThresholdValue: ClinicalPatient is null in session {0}. Call ignored.", fittingSessionId);
                        return;
                    }

                    // ACT data is created on first use, and the value and date are written even
                    // when actValue is null.
                    var audibleContrastThreshold = cp.AudibleContrastThreshold ?? (cp.AudibleContrastThreshold = new AudibleContrastThresholdData());
                    audibleContrastThreshold.ActValue = actValue;
                    audibleContrastThreshold.ModificationDate = date;

                    var oldPersonalizationMethod = cp.SelectedPersonalizationMethod;
                    // A null value falls back to questionnaire-based personalization; any value
                    // selects ACT-based.
                    cp.SelectedPersonalizationMethod = actValue == null ? PersonalizationMethod.QuestionnaireBased : PersonalizationMethod.ActBased;
                    // Flagged before the commit in either branch below, so it is saved together
                    // with the ACT value.
                    sessionWriteTransaction.Session.ClientData.ClinicalPatient.PersonalizationProfileUpdated = true;
                    sessionWriteTransaction.Session.IsSaved = false;

                    // Rules are recalculated on the write session before committing, so they are
                    // saved with the ACT value.
                    CalculatePersonalizationRules(sessionWriteTransaction.Session);

                    // Represcription happens when ACT is supported by the selected instrument or
                    // no instrument is selected, and IsACTValueApplicable reports the value as
                    // differing. The helper then commits; otherwise Commit is called in the else
                    // branch.
                    if (IsActSupportedForSelectedInstruments(fittingSessionId) && IsACTValueApplicable(fittingSessionId, actValue))
                    {
                        var represcriptionType = ReprescriptionCause.ClientActChanged;
                        PersonalizationMethodHelper.ReprescribeAndCommit(fittingSessionId, sessionWriteTransaction, prescriptionEngine.Value, represcriptionType, callback);
                    }
                    else
                    {
                        sessionWriteTransaction.Commit(); //To save personalization Rules and Act modification Date 
                    }

                    // The ACT event goes out in both branches, and the method change event only
                    // when the method actually changed.
                    callback?.AudibleContrastThresholdChanged(fittingSessionId, actValue, date);

                    if (oldPersonalizationMethod != cp.SelectedPersonalizationMethod)
                    {
                        callback?.PersonalizationMethodChanged(fittingSessionId, cp.SelectedPersonalizationMethod);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the selected personalization method off the patient from a given fitting session
        /// </summary>
        /// <param name="sessionId">the id of the used fitting session</param>
        /// <returns>A PersonalizationMethod enum value</returns>
        public PersonalizationMethod GetSelectedPersonalizationMethod(string sessionId)
        {
            // No session is created or changed on read.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(sessionId);
            // Defaults to questionnaire based when the session or patient is absent.
            return session?.ClientData?.ClinicalPatient?.SelectedPersonalizationMethod ?? PersonalizationMethod.QuestionnaireBased;
        }

        /// <summary>
        /// Sets the personalizationMethod off the user but only if the personalization method is different than the old one.
        /// And also changes the PersonalizationProfileUpdated boolean to true for the clinical patient from a given fitting session.
        /// </summary>
        /// <param name="sessionId">the id of the used fitting session</param>
        /// <param name="method">The PersonalizationMethod enum to set</param>
        public void SetPersonalizationMethod(string sessionId, PersonalizationMethod method)
        {
            // An unknown session makes this a silent no-op.
            using var s = PerformanceSensor();

            if (!sessionStorage.Value.TryGetSessionForWrite(sessionId, out var sessionWriteTransaction))
            {
                return;
            }

            using (sessionWriteTransaction)
            {
                var clinicalPatient = sessionWriteTransaction?.Session?.ClientData?.ClinicalPatient;
                // An absent patient or an unchanged method means nothing is written or raised.
                if (clinicalPatient == null || clinicalPatient.SelectedPersonalizationMethod == method)
                {
                    return;
                }

                // ACT-based is refused while no ACT value is stored, leaving the previous method
                // in place.
                if (method == PersonalizationMethod.ActBased && clinicalPatient.AudibleContrastThreshold?.ActValue == null)
                {
                    return;
                }

                // Rules are recalculated only after the new method is set, since they depend on
                // it.
                clinicalPatient.SelectedPersonalizationMethod = method;

                CalculatePersonalizationRules(sessionWriteTransaction.Session);

                sessionWriteTransaction.Session.IsSaved = false;
                sessionWriteTransaction.Session.ClientData.ClinicalPatient.PersonalizationProfileUpdated = true;

                // Switching to questionnaire based represcribes through the helper, which commits.
                if (method == PersonalizationMethod.QuestionnaireBased)
                {
                    var represcriptionType = ReprescriptionCause.ClientPersonalizationMethodChangedToQB;
                    PersonalizationMethodHelper.ReprescribeAndCommit(sessionId, sessionWriteTransaction, prescriptionEngine.Value, represcriptionType, callback);
                }
                else if (method == PersonalizationMethod.ActBased && IsActSupportedForSelectedInstruments(sessionId))
                {
                    // Switching to ACT-based represcribes only if the instruments support ACT or
                    // none is selected.
                    var represcriptionType = ReprescriptionCause.ClientPersonalizationMethodChangedToAB;
                    PersonalizationMethodHelper.ReprescribeAndCommit(sessionId, sessionWriteTransaction, prescriptionEngine.Value, represcriptionType, callback);
                }
                else
                {
                    // Any other case, including the Act method and unsupported ACT-based, is
                    // committed without represcription.
                    sessionWriteTransaction.Commit(); //To save PersonalizationProfileUpdated property
                }

                // Raised after the commit in all three branches.
                callback?.PersonalizationMethodChanged(sessionId, method);
            }

        }

        /// <summary>
        /// Recalculates Personalization rules for session and if they aren't changing it saves session data to keep session saved status
        /// </summary>
        /// <param name="sessionId">the id of the used fitting session</param>
        public void RecalculatePersonalizationRules(string sessionId)
        {
            // Unlike the setters above, this method raises no event.
            using var s = PerformanceSensor();

            if (sessionStorage.Value.TryGetSessionForWrite(sessionId, out var sessionWriteTransaction))
            {
                using (sessionWriteTransaction)
                {
                    var clinicalPatient = sessionWriteTransaction?.Session?.ClientData?.ClinicalPatient;
                    if (clinicalPatient == null)
                    {
                        return;
                    }

                    // Rules are not recalculated while ACT-based is selected without an ACT value,
                    // and nothing is committed.
                    if (clinicalPatient.SelectedPersonalizationMethod == PersonalizationMethod.ActBased &&
                        clinicalPatient.AudibleContrastThreshold?.ActValue == null)
                    {
                        return;
                    }

                    // For a saved session, the old rules are kept from a copy of the patient. The
                    // session stays saved only if the recalculated rules are equal element by
                    // element, so an unchanged result does not mark it dirty.
                    if (sessionWriteTransaction.Session.IsSaved)
                    {
                        var hasRulesChanged = clinicalPatient.Copy().PersonalizationRules;
                        CalculatePersonalizationRules(sessionWriteTransaction.Session);
                        sessionWriteTransaction.Session.IsSaved = hasRulesChanged.SequenceEqual(clinicalPatient.PersonalizationRules);
                    }
                    else
                    {
                        // An already unsaved session stays unsaved, so no comparison is needed.
                        CalculatePersonalizationRules(sessionWriteTransaction.Session);
                    }

                    // Commit happens in both branches, also when the saved state was kept.
                    sessionWriteTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Replaces the patient's personalization rules with those the engine computes from the
        /// client data and instrument selection. It works on the given SessionData without
        /// committing; the callers in this class hold a write transaction and commit it.
        /// </summary>
        public void CalculatePersonalizationRules(SessionData sessionData)
        {
            var personalizationRules = personalizationEngine.Value.GetPersonalizationRules(sessionData.ClientData, sessionData.InstrumentSelection);
            sessionData.ClientData.ClinicalPatient.PersonalizationRules = personalizationRules;
        }

        /// <summary>
        /// Gets the AudibleContrastThreshold modification date from the client data from a given fitting session
        /// </summary>
        /// <param name="sessionId">the id of the used fitting session</param>
        /// <returns>returns DateTime object containing ACT measurement date</returns>
        public DateTime GetActModificationDate(string sessionId)
        {
            // No session is created or changed on read.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(sessionId);
            // DateTime.MinValue is returned when no ACT date is stored.
            return session?.ClientData?.ClinicalPatient?.AudibleContrastThreshold?.ModificationDate ?? DateTime.MinValue;
        }

        /// <summary>
        /// Classifies the client as adult from the stored age in months through
        /// ClientEngine.Helper.IsAdult.
        /// </summary>
        public bool IsAdult(string sessionId)
        {
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(sessionId);
            var ageInMonths = session.ClientData.ClinicalPatient.AgeInMonths;
            return ClientEngine.Helper.IsAdult(ageInMonths);
        }

        /// <summary>
        /// Returns null for an unknown session or a missing clinical patient.
        /// </summary>
        public int? GetClientAgeInMonths(string sessionId)
        {
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(sessionId);
            return session?.ClientData?.ClinicalPatient?.AgeInMonths;
        }

        /// <summary>
        /// <seealso cref="IPersonalizationEngine.IsPersonalizationDone(SessionData)"/>
        /// </summary>
        /// <param name="sessionId">the id of the used fitting session</param>
        /// <returns></returns>
        public bool IsPersonalizationDone(string sessionId)
        {
            // Thin wrapper; the decision is made by the personalization engine.
            using var s = PerformanceSensor();

            var session = sessionStorage.Value.GetSessionForRead(sessionId);
            // The read session is passed as it is, including null for an unknown session.
            return personalizationEngine.Value.IsPersonalizationDone(session);
        }

        /// <summary>
        /// Determines whether the selection of a given personalization method should trigger a warning
        /// </summary>
        /// <param name="method">the personalization method to check</param>
        /// <param name="fittingSessionId">ID of the currently active fitting session</param>
        /// <returns>True if selecting the personalization method results would not would conform to the instrument data</returns>
        public bool ShouldShowPersonalizationMethodWarning(string fittingSessionId, PersonalizationMethod method)
        {
            // No performance sensor is created here, unlike the other public methods.
            switch (method)
            {
                // A questionnaire-based method warns when no questionnaire applies to the session.
                case PersonalizationMethod.QuestionnaireBased:
                    return !questionnairesManager.Value.IsQuestionnaireApplicable(fittingSessionId);
                // Both ACT variants share the same check.
                case PersonalizationMethod.ActBased:
                case PersonalizationMethod.Act:
                    return ShouldShowActWarning(fittingSessionId);
                default:
                    // Only the questionnaire and ACT methods handled above are accepted. Any other value throws.
                    throw new ArgumentException($"Personalization method {method} not found.");
            }
        }

        /// <summary>
        /// Rounds each value to a whole number with midpoints away from zero, e.g. 2.5 to 3 and
        /// -2.5 to -3. Frequencies keep the same array reference, and a null or empty curve is
        /// returned unchanged.
        /// </summary>
        private static Spectrum ToStandardCurve(Spectrum curve)
        {
            if (curve.IsNullOrEmpty())
            {
                return curve;
            }
            // A new Spectrum is returned, so the input's Values array is left as it was.
            Spectrum roundedSpectrum = new Spectrum()
            {
                Frequencies = curve.Frequencies,
                Values = curve.Values.Select(v => Math.Round(v, MidpointRounding.AwayFromZero)).ToArray()
            };
            return roundedSpectrum;
        }

        /// <summary>
        /// Reduces a measured curve to audiological frequencies. Each input frequency is mapped to
        /// the nearest entry of AudiologicalConstants.AudFrequencies, and one rounded value is kept
        /// per distinct nearest frequency, ordered by first appearance.
        /// </summary>
        private Spectrum ToMeasuredStandardCurve(Spectrum curve)
        {
            if (curve.IsNullOrEmpty())
            {
                return curve;
            }

            // The output frequencies are drawn only from this list, never from the input curve.
            var audiologicalFrequencies = AudiologicalConstants.AudFrequencies;
            var measuredFrequencies = new List<double>();
            var nearestValues = new List<double>();
            var measures = new List<double>();
            // The three lists run in parallel: index i holds an audiological frequency, its value
            // and the distance of the input frequency that chose it.
            foreach (var frequency in curve.Frequencies)
            {
                // Nearest is judged by absolute distance. On a tie OrderBy is stable, so the
                // earlier entry in AudFrequencies wins.
                var nearestFrequency = audiologicalFrequencies.OrderBy(f => Math.Abs(f - frequency)).First();
                // The value is read at the audiological frequency, not at the input frequency, so
                // it depends only on nearestFrequency.
                var value = curve.GetValue(nearestFrequency);
                var measure = Math.Abs(nearestFrequency - frequency);

                // Example: inputs 980 and 1010 both map to 1000 if that is the nearest
                // audiological frequency. The first creates the entry, and the second replaces it
                // because 10 is less than 20, writing the same value again.
                if (!measuredFrequencies.Contains(nearestFrequency))
                {
                    // Rounded to an integer away from zero before being stored as a double.
                    nearestValues.Add((int)Math.Round(value, MidpointRounding.AwayFromZero));
                    measuredFrequencies.Add(nearestFrequency);
                    measures.Add(measure);
                }
                else
                {
                    var index = measuredFrequencies.FindIndex(f => f.Equals(nearestFrequency));
                    // Equal distances keep the earlier input.
                    if (measure < measures[index])
                    {
                        nearestValues[index] = (int)Math.Round(value, MidpointRounding.AwayFromZero);
                        measuredFrequencies[index] = nearestFrequency;
                        measures[index] = measure;
                    }
                }
            }

            var standardCurve = new Spectrum()
            {
                Frequencies = measuredFrequencies.ToArray(),
                Values = nearestValues.ToArray(),
            };

            return standardCurve;
        }

        /// <summary>
        /// Builds the client REUG view for one side. The measured curve comes from the stored data
        /// and the predicted curve from the real ear engine, and both carry the stored REUG
        /// modification date.
        /// </summary>
        private ClientREUGData RealEarDataToClientREUGData(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, string rationaleName, bool downsampleToAudiologicalFrequencies)
        {
            // Null side data is treated as an empty measurement of unknown origin, and its other
            // fields keep the RealEarData initial values.
            if(realEarData == null)
            {
                realEarData = new RealEarData()
                {
                    MeasuredREUG = EmptySpectrum(),
                    DataOriginREUG = RealEarDataOrigin.Unknown,
                }; 
            }

            // The stored angle is turned back into a setup with
            // FreeFieldAngleToREUGMeasurementSetup.
            var clientREUG = new ClientREUGData()
            {
                MeasurementSetup = FreeFieldAngleToREUGMeasurementSetup(realEarData.FreeFieldAngle),
            };

            clientREUG.Measured = new REUGData()
            {
                Data = GetMeasuredCurve(realEarData, downsampleToAudiologicalFrequencies),
                ModificationDate = realEarData.ModificationDateREUG
            };

            // The predicted REUG depends on instrument, age, rationale and the stored free field
            // angle, and its copy is rounded by ToStandardCurve.
            var realEarPredictedTarget = realEarEngine.Value.GetPredictedREUG(hipcConfiguration, ageInMonths, rationaleName, realEarData.FreeFieldAngle);
            clientREUG.Predicted = new REUGData()
            {
                Data = ToStandardCurve(realEarPredictedTarget.Copy()),
                ModificationDate = realEarData.ModificationDateREUG
            };

            // The origin chosen by the user is reported unchanged, whatever the measured curve
            // holds.
            clientREUG.SelectedDataOrigin = realEarData.DataOriginREUG;
            return clientREUG;
        }

        /// <summary>
        /// Returns a copy of the stored measured REUG, downsampled to audiological frequencies when
        /// asked, or null when there is no data or no curve.
        /// </summary>
        private Spectrum GetMeasuredCurve(RealEarData realEarData, bool downsampleToAudiologicalFrequencies)
        {
            if (realEarData == null)
            {
                return null;
            }

            // Downsampling works on a copy, so the session's curve is not touched.
            if (downsampleToAudiologicalFrequencies)
            {
                return ToMeasuredStandardCurve(realEarData.MeasuredREUG?.Copy());
            }
            return realEarData.MeasuredREUG?.Copy();
        }

        /// <summary>
        /// Maps the three known setups to azimuth 0, 45 and 90 degrees. An unknown value is logged
        /// and mapped to 0 degrees.
        /// </summary>
        private FreeFieldAngle REUGMeasurementSetupToFreeFieldAngle(REUGMeasurementSetup measurementSetup)
        {
            FreeFieldAngle angle = FreeFieldAngle.Azimuth0Degrees;
            switch (measurementSetup)
            {
                case REUGMeasurementSetup.RealEar_MicrophonePointedToward0Degrees_BTE:
                    angle = FreeFieldAngle.Azimuth0Degrees;
                    break;
                case REUGMeasurementSetup.RealEar_MicrophonePointedToward45Degrees_BTE:
                    angle = FreeFieldAngle.Azimuth45Degrees;
                    break;
                case REUGMeasurementSetup.RealEar_MicrophonePointedToward90Degrees_Insert_12_mm:
                    angle = FreeFieldAngle.Azimuth90Degrees;
                    break;
                default:
                    this.Log().Error("Unknown REUGMeasurementSetup");
                    break;
            }

            return angle;
        }

        /// <summary>
        /// Inverse of REUGMeasurementSetupToFreeFieldAngle. An unknown angle is logged and mapped
        /// to the 0 degree BTE setup.
        /// </summary>
        private REUGMeasurementSetup FreeFieldAngleToREUGMeasurementSetup(FreeFieldAngle angle)
        {
            REUGMeasurementSetup setup = REUGMeasurementSetup.RealEar_MicrophonePointedToward0Degrees_BTE;
            switch (angle)
            {
                case FreeFieldAngle.Azimuth0Degrees:
                    setup = REUGMeasurementSetup.RealEar_MicrophonePointedToward0Degrees_BTE;
                    break;
                case FreeFieldAngle.Azimuth45Degrees:
                    setup = REUGMeasurementSetup.RealEar_MicrophonePointedToward45Degrees_BTE;
                    break;
                case FreeFieldAngle.Azimuth90Degrees:
                    setup = REUGMeasurementSetup.RealEar_MicrophonePointedToward90Degrees_Insert_12_mm;
                    break;
                default:
                    this.Log().Error("Unknown FreeFieldAngle");
                    break;
            }

            return setup;
        }

        /// <summary>
        /// Builds one side's corrected audiogram; both GetCorrectedAudiogram and, through it,
        /// GetAudiogramShape use it.
        /// </summary>
        private CorrectedAudiogram CreateCorrectedAudiogram(HipcConfiguration hiKey, StrictSide side, ClinicalPatient clinicalPatient, string rationaleName)
        {
            // Ear canal correction is applied, and the in-situ audiogram replaces AC where it is
            // in use.
            var processingConfiguration = new AudiogramProcessingConfiguration() { ProcessingFlags = ProcessingFlags.UseEarCanalCorrection | ProcessingFlags.UseInSituIfUsedInsteadOfAC };
            var ac = audiogramProcessingEngine.Value.GetAC(hiKey, clinicalPatient.ToClinicalPatientData(), rationaleName, side, processingConfiguration);
            var bc = audiogramProcessingEngine.Value.GetBCSensorineural(hiKey, clinicalPatient.ToClinicalPatientData(), rationaleName, side, processingConfiguration);
            var ucl = audiogramProcessingEngine.Value.GetUCL(hiKey, clinicalPatient.ToClinicalPatientData(), rationaleName, side, processingConfiguration);
            // Copies of the engine results are stored, and a null curve stays null.
            // MeasurementSetup is the patient's single audiometry setup, shared by both sides.
            var corrected = new CorrectedAudiogram()
            {
                ACCorrected = ac?.Copy(),
                BCCorrected = bc?.Copy(),
                UCLCorrected = ucl?.Copy(),
                MeasurementSetup = clinicalPatient.Audiometry
            };

            return corrected;
        }

        /// <summary>
        /// True when the data origin or angle differs, or when the measured curve differs and the
        /// new origin is Measured. Example: the same origin and angle with a new curve gives false
        /// for a non-Measured origin and true for Measured.
        /// </summary>
        private bool REUGDataChanged(RealEarData destination, ClientREUGData source, bool spectrumsEqual)
        {
            // Despite its name, this holds whether the origin differs.
            bool actualDataOrigin = destination.DataOriginREUG != source.SelectedDataOrigin;
            bool angleChanged = destination.FreeFieldAngle != REUGMeasurementSetupToFreeFieldAngle(source.MeasurementSetup);
            // Uses the comparison result computed by the caller, so the curve is compared only
            // once per side.
            bool isEmptyMeasuredButSetToMeasured = !spectrumsEqual && source.SelectedDataOrigin == RealEarDataOrigin.Measured;
            return actualDataOrigin || angleChanged || isEmptyMeasuredButSetToMeasured;
        }

        /// <summary>
        /// Like REUGDataChanged without the curve condition; its only use here refreshes the REUG
        /// modification date.
        /// </summary>
        private bool REUGMeasurementChanged(RealEarData destination, ClientREUGData source)
        {
            return destination.DataOriginREUG != source.SelectedDataOrigin || destination.FreeFieldAngle != REUGMeasurementSetupToFreeFieldAngle(source.MeasurementSetup);
        }

        /// <summary>
        /// Two nulls count as equal and a single null as different; otherwise Spectrum.Equals
        /// decides.
        /// </summary>
        private static bool SpectrumsEqual(Spectrum spectrum, REMData remData)
        {
            var remSpectrum = remData?.Data;
            var bothNull = spectrum == null && remSpectrum == null;
            var bothNotNull = spectrum != null && remSpectrum != null;
            // && binds tighter than ||, so Equals is evaluated only when both spectra are
            // non-null.
            return bothNull || bothNotNull && spectrum.Equals(remSpectrum);
        }

        /// <summary>
        /// A new empty spectrum is built on each call, so no two callers share its arrays.
        /// </summary>
        private static Spectrum EmptySpectrum()
        {
            return new Spectrum()
            {
                Frequencies = Array.Empty<double>(),
                Values = Array.Empty<double>()
            };
        }
        
        /// <summary>
        /// Defaults for a side without real ear data: unknown origins, a 0 degree angle, the BTE
        /// RECD setup and empty curves.
        /// </summary>
        private static RealEarData DefaultRealEarData()
        {
            return new RealEarData()
            {
                DataOriginRECD = RealEarDataOrigin.Unknown,
                DataOriginREUG = RealEarDataOrigin.Unknown,
                FreeFieldAngle = FreeFieldAngle.Azimuth0Degrees,
                MeasuredRECD = EmptySpectrum(),
                MeasuredREUG = EmptySpectrum(),
                RECDMeasurementSetup = RECDMeasurementSetup.BTE,
            };
        }

        /// <summary>
        /// Returns the key of the first non-null instrument in the selection, or null when there is
        /// none.
        /// </summary>
        private static HipcConfiguration GetAnInstrument(SessionData sessionData)
        {
            HipcConfiguration hi = null;
            if (sessionData.InstrumentSelection != null && sessionData.InstrumentSelection.AsEnumerable().Any())
            {
                // The null filter skips an unselected side, so a right-only selection still yields
                // its key.
                hi = sessionData.InstrumentSelection.AsEnumerable().FirstOrDefault(i => i != null)?.InstrumentKey;
            }

            return hi;
        }

        /// <summary>
        /// Picks the rationale for a side: its own name, or the other side's when only that one
        /// exists. With no names at all, the HCP default rationale for a child or an adult is used
        /// and the fallback is logged at info level. The result can be null.
        /// </summary>
        private string GetARational(SessionData sessionData, Sideable<string> rationaleNames, StrictSide side)
        {
            string rational;

            if (rationaleNames.AsEnumerable().Any())
            {
                // Reached only when at least one side has a name, so the flip lands on a side that
                // has one when this side has none.
                rational = rationaleNames.HasSide(side) ? rationaleNames.Value(side) : rationaleNames.Value(side.Flip());
            }
            else
            {
                // Child or adult is decided by the clinical data engine from the client data.
                rational = clinicalDataEngine.Value.IsChild(sessionData?.ClientData)
                    ? sessionData?.HcpPreferences?.ChildDefaultRationale
                    : sessionData?.HcpPreferences?.AdultDefaultRationale;
                this.Log().Info("GetARational returns a rational from the HCP preference instead of clinical data");
            }

            return rational;
        }

        /// <summary>
        /// Suggests a prefitting represcription when at least one instrument is selected, and
        /// nothing when there is no selection.
        /// </summary>
        private void PrescribeSettingsInPreFitting(SessionData sessionData)
        {
            if (sessionData.InstrumentSelection == null)
            {
                return;
            }

            if (!sessionData.InstrumentSelection.AsEnumerable().Any())
            {
                return;
            }

            // No programs are assigned, so the case carries only its cause.
            var represcriptionCase = new ReprescriptionCase(ReprescriptionCause.LocalFittingForFutureIntendedHCPParameters, new Sideable<ProgramSlot[]>());
            OnReprescriptionSuggested(sessionData.SessionId, represcriptionCase);
        }

        /// <summary>
        /// CallerMemberName supplies the calling method's name, which labels the timing together
        /// with the class name.
        /// </summary>
        private IPerformanceSensor PerformanceSensor([CallerMemberName] string callerName = null)
        {
            return this.Log().CreatePerformanceSensor("ClinicalDataManager", callerName);
        }

        /// <summary>
        /// No selected instrument means no warning; otherwise the warning shows when the instrument
        /// does not support ACT.
        /// </summary>
        private bool ShouldShowActWarning(string fittingSessionId)
        {
            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session.InstrumentSelection?.Any() != true)
            {
                return false;
            }

            return !IsActSupportedByHi(session);
        }

        /// <summary>
        /// Answers for a single instrument rather than checking both sides.
        /// </summary>
        private bool IsActSupportedByHi(SessionData sessionData)
        {
            // Left is checked when present, otherwise Right.
            var selectedInstrument = sessionData.InstrumentSelection?.Left ?? sessionData.InstrumentSelection?.Right;
            var hearingDeviceConfiguration = 
                selectedInstrument?.InstrumentKey?.ToHearingDeviceConfiguration();
            // A missing key passes a null configuration to the ACT engine.
            return actEngine.Value.InstrumentSupportingPersonalizationMethod(hearingDeviceConfiguration);
        }

        /// <summary>
        /// Sends one set of changed curve types, shared by every listed side.
        /// </summary>
        private void OnResponseChanged(string fittingSessionId, StrictSide[] sides, params CurveType[] curveTypes)
        {
            if (callback != null)
            {
                // One array object is assigned to each side, so both sides refer to the same curve
                // list.
                var changedResponseCurve = curveTypes.Select(p => new ChangedResponseCurve { CurveType = p }).ToArray();
                Sideable<ChangedResponseCurve[]> mysides = new Sideable<ChangedResponseCurve[]>();
                foreach (var side in sides)
                {
                    mysides.Assign(side, changedResponseCurve);
                }

                callback.ResponseChanged(fittingSessionId, mysides);
            }
        }

        private void OnRemDataChanged(string fittingSessionId, StrictSide[] sides, REMDataKind remDataKind)
        {
            callback?.RemDataChanged(fittingSessionId, sides, remDataKind);
        }

        private void OnAutoFitDataRemoved(string fittingSessionId)
        {
            this.callback?.AutoFitResultsRemoved(fittingSessionId);
        }

        private void OnAudiogramChanged(string fittingSessionId, StrictSide[] sides)
        {
            callback?.AudiogramChanged(fittingSessionId, sides);
        }

        /// <summary>
        /// The setting event is suppressed when no in-situ audiogram is stored.
        /// </summary>
        private void OnInSituAudiogramSettingChanged(string fittingSessionId, InSituAudiometryData inSituAudiometryData)
        {
            if (inSituAudiometryData.Audiogram != null)
            {
                callback?.UseInSituAudiogramSettingChanged(fittingSessionId);
            }
        }

        private void OnInstrumentSettingsRequerySuggested(string fittingSessionId)
        {
            callback?.InstrumentSettingsRequerySuggested(fittingSessionId);
        }

        /// <summary>
        /// Tells the reason for a recommended represcription 
        /// 
        /// This will be 0 or more, Yes, more than once for the same reason, will be possible too.
        /// </summary>
        /// <param name="info">The information about the reason(s)</param>
        private void OnReprescriptionSuggested(string fittingSessionId, params ReprescriptionCase[] info)
        {
            // All cases are wrapped and sent as one XML string. Passing none sends an empty set,
            // and a cause may repeat.
            var represcriptionCases = new ReprescriptionCases() {Represcriptions = info};
            callback?.ReprescriptionSuggested(fittingSessionId, represcriptionCases.ToXmlString());
        }

        private void OnQuestionnaireChanged(string fittingSessionId, string questionnaireElementId)
        {
            callback?.QuestionnaireChanged(fittingSessionId, questionnaireElementId);
        }

        /// <summary>
        /// Sends a new Sideable with both flags copied from the stored value.
        /// </summary>
        private void OnSSDChanged(string fittingSessionId, Sideable<bool> hasSsd)
        {
            Sideable<bool> mysides = new Sideable<bool>() { Left = hasSsd.Left, Right = hasSsd.Right };
            callback?.SSDChanged(fittingSessionId, mysides);
        }

        private void OnTinnitusShapingLevelChanged(string fittingSessionId, TinnitusValidationResult validationResult)
        {
            // Only sides whose shaping level change flag is true are reported, and nothing is sent
            // when there are none.
            var changedSides = validationResult.ShapingLevelChanged.SidesWhere(isChanged => isChanged == true).ToArray();
            if(changedSides.Any())
            {
                callback?.TinnitusShapingLevelChangedOnValidation(fittingSessionId, changedSides);
            }
        }

        /// <summary>
        /// True when actValue and the value read back for the session are not equal within 0.01, as
        /// EqualsWithTolerance decides.
        /// </summary>
        private bool IsACTValueApplicable(string fittingSessionId, double? actValue)
        {
            return !actValue.EqualsWithTolerance(GetAudibleContrastThresholdValue(fittingSessionId), 0.01);
        }

        /// <summary>
        /// True with no selected instrument; otherwise it is whether the selected instrument
        /// supports ACT.
        /// </summary>
        private bool IsActSupportedForSelectedInstruments(string fittingSessionId)
        {
            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            return session.InstrumentSelection?.Any() != true || IsActSupportedByHi(session);
        }

        /// <summary>
        /// Shared table of 13 audiometry setups: six manual ones in dBHL; six ABR ones in dBnHL or
        /// dBeHL for air conduction, insert and headphones; and sound field with no transducer or
        /// unit. Arrays returned from it share these objects.
        /// </summary>
        private static readonly Audiometry[] AudiometrySetups = new[]
        {
            new Audiometry 
            {
                // The order of entries here is the order callers receive, minus the bone simulator
                // when it is filtered out.
                AudiometryMethod = AudiometryMethod.Manual,
                AudiometryTransducer = AudiometryTransducer.AirConduction,
                AudiometryUnit = AudiometryUnit.dBHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Manual,
                AudiometryTransducer = AudiometryTransducer.Insert,
                AudiometryUnit = AudiometryUnit.dBHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Manual,
                AudiometryTransducer = AudiometryTransducer.Headphones,
                AudiometryUnit = AudiometryUnit.dBHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Manual,
                AudiometryTransducer = AudiometryTransducer.BoneConductionMastoid,
                AudiometryUnit = AudiometryUnit.dBHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Manual,
                AudiometryTransducer = AudiometryTransducer.BoneConductionForehead,
                AudiometryUnit = AudiometryUnit.dBHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Manual,
                AudiometryTransducer = AudiometryTransducer.BoneSimulator,
                AudiometryUnit = AudiometryUnit.dBHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Abr,
                AudiometryTransducer = AudiometryTransducer.AirConduction,
                AudiometryUnit = AudiometryUnit.dBnHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Abr,
                AudiometryTransducer = AudiometryTransducer.AirConduction,
                AudiometryUnit = AudiometryUnit.dBeHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Abr,
                AudiometryTransducer = AudiometryTransducer.Insert,
                AudiometryUnit = AudiometryUnit.dBnHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Abr,
                AudiometryTransducer = AudiometryTransducer.Insert,
                AudiometryUnit = AudiometryUnit.dBeHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Abr,
                AudiometryTransducer = AudiometryTransducer.Headphones,
                AudiometryUnit = AudiometryUnit.dBnHL
            },
            new Audiometry 
            {
                AudiometryMethod = AudiometryMethod.Abr,
                AudiometryTransducer = AudiometryTransducer.Headphones,
                AudiometryUnit = AudiometryUnit.dBeHL
            },
            new Audiometry
            {
                AudiometryMethod = AudiometryMethod.SoundField,
                AudiometryTransducer = AudiometryTransducer.None,
                AudiometryUnit = AudiometryUnit.None
            },
        };
    }
}
