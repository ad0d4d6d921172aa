/*
 * Decides whether an instrument family or a concrete instrument supports CROS reception, reads and
 * changes the per-side CROS reception trimmer, and sets the per-program CrosSourceMixing value.
 * Its services are lazy imports, so the variability model, HIPC model, trimmer engine and
 * audiogram service are first resolved when a method touches their Value. Writes pass through
 * ValidateWrite, which compares against the current state read by GetCROSReception unless forced,
 * before SetCROSReceptionInternal runs. SetCrosSourceMixingInitial acts only on a monaural session
 * whose instrument supports CROS and already has reception on. It picks MicAndStream or StreamOnly
 * from the side's audiogram via ShouldEnableMic, then executes the collected trimmer action in one
 * call.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.CROSEngine
{
    using System.Collections.Generic;
    using System.Linq;

    using Syrora.AudiologyService;
    using Syrora.MpConfig;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
    using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
    using Galmeria.Phoenix.Composition;

    /// <inheritdoc cref="ICROSEngine"/>
    [Export(typeof(ICROSEngine), IsSingleton = true)]
    public partial class CROSEngine : ICROSEngine, ILoggable
    {
        /// <summary>
        /// Lazy wrappers keep construction cheap: the constructor only stores them, and each
        /// service is created on first Value access inside a method.
        /// </summary>
        private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;
        private readonly Lazy<IQueryHipcModel> queryHipcModel;
        private readonly Lazy<ITrimmerEngine> trimmerEngine;
        private readonly Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine;

        /// <summary>
        /// String representing the para ID of FVM CROS functionality.
        /// </summary>
        private const string FVM_CrosReception = "FVM.CrosReception";

        /// <summary>
        /// String representing the indication that the instrument supports the CROS functionality.
        /// </summary>
        private const string FVM_CrosReception_Available = "FVM.CrosReception.Available";

        /// <summary>
        /// String representing the value for Source Mixing to set Mic to Cros pathway at respective
        /// side as Disable
        /// </summary>
        private const string MicOnlyValue = "MicOnly";

        /// <summary>
        /// String representing the value for Source Mixing to set Mic to Cros pathway at respective
        /// side as Enable
        /// </summary>
        private const string StreamOnlyValue = "StreamOnly";
        /// <summary>
        /// Chosen by SetCrosSourceMixingInitial when ShouldEnableMic returns true; StreamOnlyValue
        /// is written otherwise.
        /// </summary>
        private const string MicAndStreamValue = "MicAndStream";

        /// <summary>
        /// Assigned once from the optional constructor argument; every log line in this class goes
        /// through it.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// String representing the fvm Value CROS Reception is Enabled.
        /// </summary>
        private const string CrosEnableValue = "Cros";

        private const string CrosDisableValue = "Off";

        /// <summary>
        /// String representing the Enable value for Binaural hipc parameter (-#37201/#37202) is: Enable.
        /// </summary>
        private const string EnableValue = "Enable";

        /// <summary>
        /// String representing the Disable value for Binaural hipc parameter (-#37201/#37202) is: Disable.
        /// </summary>
        private const string DisableValue = "Disable";
        
        /// <summary>
        /// ShouldEnableMic counts audiogram values strictly greater than this; exactly 25.0 does
        /// not count.
        /// </summary>
        private const double BiCrosHearingThreshold = 25.0;

        [ImportingConstructor]
        public CROSEngine(
            Lazy<IQueryVariabilityModel> queryVariabilityModel,
            Lazy<IQueryHipcModel> queryHipcModel,
            Lazy<ITrimmerEngine> trimmerEngine,
            Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine,
            [Instance(IsOptional = true)] ILogging<CROSEngine> logging = null)
        {
            // Only stores the lazies, so a failing service surfaces at first use, not at
            // composition.
            this.queryVariabilityModel = queryVariabilityModel;
            this.queryHipcModel = queryHipcModel;
            this.trimmerEngine = trimmerEngine;
            this.audiogramProcessingEngine = audiogramProcessingEngine;
            this.Logging = logging;
        }
        
        /// <inheritdoc cref="ICROSEngine.FamilySupportsCROS"/>
        public bool FamilySupportsCROS(string family, Version releasePackageVersion)
        {
            // A null family cannot match any portfolio entry, so it is rejected before the HIPC
            // model is queried.
            if (family == null)
            {
                return false;
            }

            // Narrows the available portfolio to entries whose InternalInstrumentModel equals the
            // requested family; the sequence stays lazy until FirstOrDefault below.
            var versionedModels = this.queryHipcModel?.Value.GetAvailablePortfolio().Where(p => p.InternalInstrumentModel == family);

            // With a version, Major and Minor must match and the highest Build wins, e.g. request
            // 2.3 with entries 2.3.1 and 2.3.5 picks 2.3.5 and ignores 2.4.0; without a version
            // the highest overall version wins.
            var matchingModel = releasePackageVersion != null
                ? versionedModels?
                    .Where(p =>
                        p.ReleasePackageVersion.Major == releasePackageVersion.Major &&
                        p.ReleasePackageVersion.Minor == releasePackageVersion.Minor)
                    .OrderByDescending(o => o.ReleasePackageVersion.Build)
                    .FirstOrDefault()
                : versionedModels?.OrderByDescending(p => p.ReleasePackageVersion)
                    .FirstOrDefault();


            // No portfolio entry for the family and version means no variant can be looked up.
            if (matchingModel == null)
            {
                return false;
            }

            // The variant might not be defined for the remote fitting family.
            var cros =
                this.queryVariabilityModel.Value.GetVariantsWithoutApplyingHipcRules(
                    matchingModel.InternalInstrumentModel,
                    matchingModel.ReleasePackageVersion,
                    FVM_CrosReception)?.FirstOrDefault();

            // Only the first variant value is compared; a null list, an empty list or any other
            // value gives false.
            return cros == FVM_CrosReception_Available;
        }

        /// <inheritdoc cref="ICROSEngine.InstrumentSupportsCROS(HipcConfiguration)"/>
        public bool InstrumentSupportsCROS(HipcConfiguration instrument)
        {
            // A null instrument, null Properties or an empty Properties collection cannot be
            // turned into a device configuration, so it is logged and reported as unsupported.
            if (instrument?.Properties == null || !instrument.Properties.Any())
            {
                this.Logging.Log().Info($"Invalid HipcConfiguration");
                return false;
            }

            // The variantes might be no defined for the remote fitting family. 
            return this.queryVariabilityModel?.Value.GetVariant(instrument.ToHearingDeviceConfiguration(),
                FVM_CrosReception) == FVM_CrosReception_Available;
        }

        /// <inheritdoc cref="ICROSEngine.GetCROSReception"/>
        public bool GetCROSReception(SessionData sessionData, StrictSide side)
        {
            // The side must be present both in the instrument selection and in HIProdRegs;
            // otherwise the trimmer cannot be read and reception counts as off.
            if (sessionData?.InstrumentSelection == null ||
                !sessionData.InstrumentSelection.HasSide(side) ||
                sessionData?.HISystemConfiguration?.HIProdRegs == null ||
                !sessionData.HISystemConfiguration.HIProdRegs.HasSide(side))
            {
                return false;
            }
            
            // The same parameter object is used for the locator query and for reading the trimmer
            // so both refer to the same session state.
            var trimmerParameter = new TrimmerParameter(sessionData);

            // The locator path embeds the side, e.g. Side=Left gives the left instrument's
            // technical CrosReception trimmer.
            var crosSourceMixingQueryResult = this.trimmerEngine.Value.QueryTrimmerLocator(
                trimmerParameter,
                $"SystemPart=HearingInstrument\\Side={side}\\Unit=Technical\\Name=CrosReception");

            if (crosSourceMixingQueryResult == null)
            {
                return false;
            }

            // Only the first trimmer for the locator is read.
            var crosReceptionTrimmerResult = this.trimmerEngine.Value.GetTrimmers(
                trimmerParameter,
                crosSourceMixingQueryResult)
                .FirstOrDefault();

            if (crosReceptionTrimmerResult == null)
            {
                return false;
            }

            // True only when the value equals "Cros"; "Off" or any other value reads as disabled.
            return crosReceptionTrimmerResult.Value == CrosEnableValue;
        }

        public string[] SetCROSReception(SessionData sessionData, StrictSide side, bool enable, bool forceUpdate = false)
        {
            // Checked here because ValidateWrite dereferences the session without its own null
            // check.
            if (sessionData == null)
            {
                this.Logging.Log().Info($"SetCROSReception: Invalid SessionData is null on side {side}, call ignored.");
                return Array.Empty<string>();
            }

            // Validation failures, including a requested state that already holds, return an empty
            // array rather than null.
            if (!this.ValidateWrite(sessionData, side, enable, forceUpdate))
            {
                return Array.Empty<string>();
            }

            // The returned array reports the modified trimmers; its length is what the log line
            // below counts.
            var ret = this.SetCROSReceptionInternal(sessionData, side, enable);
            
            this.Logging.Log().Info($"Session: {sessionData.SessionId}. {side} side CROS mode set to {enable}, {ret.Count()} modified trimmers.");
            
            return ret;
        }

        /// <inheritdoc cref="ICROSEngine.SetCrosSourceMixingInitial"/>
        public void SetCrosSourceMixingInitial(SessionData sessionData, StrictSide side, ProgramSlot programSlot)
        {
            // A null session or a side with no instrument is logged and ignored.
            if (sessionData?.InstrumentSelection == null ||
                !sessionData.InstrumentSelection.HasSide(side))
            {
                this.Logging.Log().Info($"Session: {sessionData?.SessionId}. Cannot set CrosSourceMixing for {programSlot} on {side} side, no instrument, call ignored.");
                return;
            }

            // CROS needs a single instrument, so a binaural selection is rejected first; then the
            // instrument must support CROS and reception must already be on for this side.
            if (sessionData.InstrumentSelection.HasBoth() ||
                !this.InstrumentSupportsCROS(sessionData.InstrumentSelection.Value(side)?.InstrumentKey) ||
                !this.GetCROSReception(sessionData, side))
            {
                this.Logging.Log().Info($"Session: {sessionData.SessionId}. Cannot set CrosSourceMixing for {programSlot} on {side} side. Either instrument do not support CROS or CROS has not yet been enabled in instrument, call ignored.");
                return;
            }

            // MicAndStream when the side's audiogram shows enough loss per ShouldEnableMic, else
            // StreamOnly.
            var newCrosValue = this.ShouldEnableMic(sessionData, side) ? MicAndStreamValue : StreamOnlyValue;

            // Unlike the reception trimmer, source mixing lives per program slot under the Cros
            // unit.
            var query = $"SystemPart=HearingInstrument\\Side={side}\\ProgramSlot={programSlot.ToLocatorName()}\\Unit=Cros\\Name=CrosSourceMixing";

            var trimmerParameter = new TrimmerParameter(sessionData);
            
            // Keyed by locator so one trimmer gets at most one action; AddTrimmerAction leaves it
            // empty if no locator matches.
            var actions = new Dictionary<TrimmerLocator, TrimmerAction>();
            this.AddTrimmerAction(trimmerParameter, actions, query, newCrosValue);

            // Execute is skipped when no locator was found, so nothing is written.
            if (actions.Any())
            {
                this.trimmerEngine.Value.Execute(trimmerParameter, actions.Values.ToArray());
            }
        }

        /// <summary>
        /// Checks run in order: selection present, side present, no enabling in a binaural session
        /// (disabling there is allowed), then forceUpdate skips the state comparison; otherwise the
        /// current state is read and a request that would change nothing is refused. Callers must
        /// pass a non-null session.
        /// </summary>
        internal bool ValidateWrite(SessionData session, StrictSide side, bool enable, bool forceUpdate)
        {
            if (session.InstrumentSelection == null)
            {
                this.Logging.Log().Info($"Session: {session.SessionId}. Cannot set CROS reception for {side} side, no instrument selection, call ignored.");
                return false;
            }

            if (!session.InstrumentSelection.HasSide(side))
            {
                this.Logging.Log().Info($"Session: {session.SessionId}. Cannot set CROS reception for {side} side, no instrument, call ignored.");
                return false;
            }

            if (enable && session.InstrumentSelection.HasBoth())
            {
                this.Logging.Log()
                    .Info($"Session: {session.SessionId}. Cannot enable CROS reception for {side} side, it is binaural session, call ignored.");
                return false;
            }

            if (forceUpdate)
            {
                this.Logging.Log()
                    .Info($"Session: {session.SessionId}. Force call for {side} side, also if CROS reception is already {(enable ? "Enabled" : "Disabled")}.");
                return true;
            }

            // Costs a trimmer locator query and read, which forceUpdate avoids.
            bool isCROSEnabled = this.GetCROSReception(session, side);
            if (enable == isCROSEnabled)
            {
                this.Logging.Log()
                    .Info($"Session: {session.SessionId}. Call ignored for {side} side, CROS reception is already {(enable ? "Enabled" :"Disabled")}.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves the query to its first locator and records one action setting that trimmer to
        /// the given value; no locator means no action. Adding a second action for a locator
        /// already in the dictionary throws, since Add rejects duplicate keys.
        /// </summary>
        private void AddTrimmerAction(TrimmerParameter trimmerParameter, IDictionary<TrimmerLocator, TrimmerAction> actions, string query, string value)
        {
            var trimmerLocators = this.trimmerEngine.Value.QueryTrimmerLocator(trimmerParameter, query);

            var locator = trimmerLocators.FirstOrDefault();
            if (locator == null)
            {
                return;
            }

            var action = new TrimmerAction()
            {
                Locator = locator,
                Value = value,
            };
            actions.Add(locator, action);
        }

        /// <summary>
        /// Returns true when the bone-conduction sensorineural audiogram for the side has at least
        /// two values above BiCrosHearingThreshold at frequencies present in the AC or BC
        /// audiogram.
        /// </summary>
        internal bool ShouldEnableMic(SessionData session, StrictSide side)
        {
            var instrumentSelection = session.InstrumentSelection.Value(side);
            // The rationale of the first program is used for all three audiogram requests.
            var rationaleName = instrumentSelection?.Programs?[0]?.RationaleName;

            // Without a rationale, instrument key or audiogram service no audiogram can be
            // requested, so the mic stays off.
            if (rationaleName == null ||
                instrumentSelection.InstrumentKey == null ||
                this.audiogramProcessingEngine == null)
            {
                return false;
            }

            // The patient data is converted once and shared by the three audiogram calls.
            var clinicalPatientData = session.ClientData.ClinicalPatient.ToClinicalPatientData();

            var audiogramBCS = this.audiogramProcessingEngine.Value.GetBCSensorineural(
                instrumentSelection.InstrumentKey,
                clinicalPatientData,
                rationaleName,
                side);

            var audiogramAC = this.audiogramProcessingEngine.Value.GetAC(
                instrumentSelection.InstrumentKey,
                clinicalPatientData,
                rationaleName,
                side);

            var audiogramBC = this.audiogramProcessingEngine.Value.GetBC(
                instrumentSelection.InstrumentKey,
                clinicalPatientData,
                rationaleName,
                side);

            // AC and BC frequencies are merged and deduplicated, e.g. AC {500, 1000} and BC {1000,
            // 2000} give {500, 1000, 2000}.
            var combinedFrequencies = new List<double>();
            if (audiogramAC?.Frequencies != null)
            {
                combinedFrequencies.AddRange(audiogramAC.Frequencies);
            }
            if (audiogramBC?.Frequencies != null)
            {
                combinedFrequencies.AddRange(audiogramBC.Frequencies);
            }

            combinedFrequencies = combinedFrequencies.Distinct().ToList();
            // Fewer than two distinct frequencies can never give the two values the final test
            // needs, so it returns false early.
            if (combinedFrequencies.Count < 2)
            {
                return false;
            }

            // Values and Frequencies of the BCS audiogram are paired by index; a value is kept
            // only if its frequency is in the merged set.
            var binauralValues = audiogramBCS?.Values.Where((_, i) => combinedFrequencies.Contains(audiogramBCS.Frequencies[i]));
            if (binauralValues == null)
            {
                return false;
            }

            // E.g. kept values 30, 20, 40 give two above 25.0, so the mic is enabled; 30, 25, 20
            // give one, so it is not.
            return binauralValues.Count(v => v > BiCrosHearingThreshold) >= 2;
        }
    }
}
