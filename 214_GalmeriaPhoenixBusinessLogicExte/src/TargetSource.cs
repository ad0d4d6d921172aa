/*
 * Chooses the fitting rationale for an auto-fit session and computes its target spectra, either by
 * asking the REM system (source Rem) or by simulating responses with the response engine on a copy
 * of the session (source Default). The rationale lists and the selection live in an
 * AutoFitManagerState, and the computed targets in an AutoFitGraphData, both held in the session's
 * temporary data, so this singleton keeps no per-session state in its fields. RequestRemRationales
 * passes the names the REM system reports to SetRemRationales, which picks a default rationale.
 * SetRationale and SetDefaultRationale then call RefreshRemTargets, which calculates, stores and
 * announces the targets through the event broker. In the other direction, TryGetPrescriptionData
 * and TryGetTargetData answer the REM module when the instrument uses a rationale outside the four
 * mapped ones. A REM connection for the session must exist before any refresh, because setting the
 * vocal effort throws without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager
{
    /// <summary>
    /// Exported as a singleton, so one instance serves every session; anything specific to a
    /// session has to go through the SessionData argument rather than instance fields.
    /// </summary>
    [Export(new[] { typeof(ITargetSource) }, IsSingleton = true)]
    internal class TargetSource : ITargetSource
    {
        // Pairs the computed targets with a status, so RefreshRemTargets can report whether the
        // bone-conduction setting had to be overridden.
        private class TargetCalculationResult
        {
            public TargetCalculationStatus Status { get; set; }
            /// <summary>
            /// May be a lazy sequence; for internal targets nothing is computed until
            /// SaveRemTargets materializes it.
            /// </summary>
            public IEnumerable<AutoFitSpectrum> RemTarget { get; set; }
        }

        private enum TargetCalculationStatus
        {
            Ok,
            /// <summary>
            /// Set when the REM system returned no target with bone conduction excluded, but did
            /// return one once bone conduction was included.
            /// </summary>
            BcExclusionIgnored
        }

        // Maps each temporary-session type to the section name it is stored under;
        // GetTemporarySession rejects any type missing here, so a new stored type needs an entry.
        private static readonly Dictionary<Type, string> TemporarySessionNameDictionary = new Dictionary<Type, string>
        {
            { typeof(AutoFitManagerState), nameof(AutoFitManagerState) },
            { typeof(AutoFitGraphData), nameof(AutoFitGraphData) },
            { typeof(AutoFitMeasuringState), nameof(AutoFitMeasuringState) }
        };

        private readonly Lazy<IProgramEngine> programEngine;
        private readonly Lazy<IResponseEngine> responseEngine;
        private readonly Lazy<IFittingEngineEventBroker> eventBroker;
        private readonly Lazy<IFrequencyRangeProvider> frequencyRangeProvider;
        private readonly Lazy<IRemSystemManager> remSystemManager;
        private readonly Lazy<IRemConnectionStorage> remConnectionStorage;
        private readonly Lazy<IQueryConstantsModel> constantsModel;
        private readonly Lazy<IRealEarEngine> realEarEngine;
        private readonly ILogging logging;

        // The fixed values below are copied into every RemTargetParameters request built by
        // PrepareTargetParameters.
        private const string DSLPaediatric = "DSLv5Paed";
        private const string DSL = "DSLv5";
        private const string AdultClientType = "Adult";
        private const string PaediatricClientType = "Pediatric";
        private const string ProgramType = "Quiet";
        private const string VerificationSignal = "NormalSpeech";
        private const string MPOVerificationSignal = "Tone";
        private const string CircuitType = "NonLinear";
        private const int WidebandCompressionSignal = 52;
        private const string MicrophonePosition = "FreeField";
        private const int Direction = 0;
        private const string Limiting = "Wideband";
        private const string Experience = "Experienced";
        private const string CompressionSpeed = "Fast";
        // Age in whole years from which a non-DSL rationale is treated as Adult in
        // ResolveClientAgeType.
        private const int LimitAgeForPaediatric = 15;
        private const string InsertionGain = "InsertionGain";
        private const string REAR = "REAR";

        // Keys are REM-side rationale names, matched case-insensitively; values are the internal
        // names used in sessions. SetRemRationales translates keys to values,
        // ConvertRationaleNameToRemSpecific translates back, and a rationale whose internal name
        // is not among the values is treated as proprietary.
        private readonly Dictionary<string, string> supportedRationaleNamesDictionary =
            new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase) {
                { DSL, "FVM.FittingRationale.DSL50aAdult" },
                { DSLPaediatric, "FVM.FittingRationale.DSL50aPaed" },
                { "NAL_NL1", "FVM.FittingRationale.NALNL1" },
                { "NAL_NL2", "FVM.FittingRationale.NALNL2" },
            };
        // Input levels in dB offered to the REM module for proprietary targets; TryGetTargetData
        // skips requested levels outside this list.
        private readonly int[] supportedLevels = { 45, 50, 55, 60, 65, 70, 75, 80, 85, 90 };
        // Target types offered to the REM module; GetCalculatedTarget handles exactly these two.
        private readonly string[] supportedTargetTypes = { REAR, InsertionGain };

        // Dependencies arrive as Lazy so they are resolved on first use; the logger is optional
        // and may be null.
        [ImportingConstructor]
        internal TargetSource(
            Lazy<IProgramEngine> programEngine,
            Lazy<IResponseEngine> responseEngine,
            Lazy<IFrequencyRangeProvider> frequencyRangeProvider,
            Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<IRemSystemManager> remSystemManager,
            Lazy<IRemConnectionStorage> remConnectionStorage,
            Lazy<IQueryConstantsModel> constantsModel,
            Lazy<IRealEarEngine> realEarEngine,
            [Instance(IsOptional = true)] ILogging<TargetSource> logging = null)
        {
            this.programEngine = programEngine;
            this.responseEngine = responseEngine;
            this.eventBroker = eventBroker;
            this.frequencyRangeProvider = frequencyRangeProvider;
            this.remSystemManager = remSystemManager;
            this.remConnectionStorage = remConnectionStorage;
            this.constantsModel = constantsModel;
            this.realEarEngine = realEarEngine;
            this.logging = logging;
        }

        // Builds the rationale list for the UI by merging the supported REM rationales with every
        // rationale the program engine offers, without duplicates. Entries first get source
        // Default; those also reported by the REM system are then switched to Rem, so a name both
        // sides know is served by the REM system.
        public AutoFitRationale[] GetAvailableRationales(SessionData sessionData)
        {
            // Only REM names already translated to internal names survive the filter; untranslated
            // names from the REM system are dropped.
            var remRationaleNames = FilterUnsupportedRationales(GetRemRationaleNames(sessionData));
            if (remRationaleNames == null) {
                return Array.Empty<AutoFitRationale>();
            }

            // Null programs, null rationale lists and null names are skipped so the merge sees
            // only real names.
            var programEngineRationaleNames = programEngine.Value
                .GetAvailablePrograms(sessionData)
                .Where(a => a?.Rationales != null)
                .SelectMany(a => a.Rationales.Select(b => b.Name))
                .Where(a => a != null)
                .Distinct();

            var rationaleNames = new List<string>();
            rationaleNames.AddRange(remRationaleNames);
            rationaleNames.AddRange(programEngineRationaleNames);

            var availableRationales = rationaleNames.Distinct().Select(rationaleName => new AutoFitRationale
            {
                Source = AutoFitTargetSource.Default,
                Name = rationaleName
            }).ToList();

            // Example: REM names {NALNL2} and program names {NALNL2, X} give NALNL2 with source
            // Rem and X with source Default.
            foreach (var rationale in availableRationales.Where(rationale =>
                         remRationaleNames.Contains(rationale.Name)))
            {
                rationale.Source = AutoFitTargetSource.Rem;
            }

            return availableRationales.ToArray();
        }

        // Stores the chosen rationale in the session's manager state and recalculates the targets
        // for it immediately.
        public void SetRationale(SessionData sessionData, AutoFitRationale autoFitRationale)
        {
            var autoFitManagerState = GetOrAddTemporarySession<AutoFitManagerState>(sessionData);

            autoFitManagerState.SelectedRationale = autoFitRationale;

            RefreshRemTargets(sessionData);
        }

        // Chooses the rationale the first program of the left instrument uses, or of the right one
        // when the left has none; its source is Rem when the REM system listed that name. Only
        // when no instrument supplies a name does the first available rationale become the
        // default. With keepPrevious, a current selection whose name is still available is kept;
        // in every case the targets are recalculated.
        public void SetDefaultRationale(SessionData sessionData, bool keepPrevious = false)
        {
            var autoFitRationaleName = sessionData.InstrumentSelection.Left?.Programs?.ProgramSetups[0]?.RationaleName ??
                                       sessionData.InstrumentSelection.Right?.Programs?.ProgramSetups[0]?.RationaleName;
            // This looks the name up in the stored REM list itself, not in the filtered list
            // GetAvailableRationales builds.
            var autoFitTargetSource = GetRemRationaleNames(sessionData).Contains(autoFitRationaleName) ? AutoFitTargetSource.Rem : AutoFitTargetSource.Default;

            var availableRationales = GetAvailableRationales(sessionData);
            // The instrument's rationale is used even when it does not appear in
            // availableRationales.
            var defaultRationale = autoFitRationaleName != null
                ? new AutoFitRationale { Name = autoFitRationaleName, Source = autoFitTargetSource }
                : availableRationales.FirstOrDefault();

            var autoFitManagerState = GetOrAddTemporarySession<AutoFitManagerState>(sessionData);

            var selectedRationale = autoFitManagerState?.SelectedRationale;

            // Only the name is compared, so a kept selection keeps its earlier source even if the
            // REM list has changed.
            if (keepPrevious && selectedRationale != null && availableRationales.Any(x => x.Name == selectedRationale.Name)) {
                RefreshRemTargets(sessionData);
            }
            else {
                autoFitManagerState.SelectedRationale = defaultRationale;
                RefreshRemTargets(sessionData);
            }

        }

        // Returns null when no manager state exists for the session yet.
        public AutoFitRationale GetSelectedRationale(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitManagerState>(sessionData)?.SelectedRationale;
        }

        // Succeeds only when the instrument's rationale is proprietary, meaning it is not one of
        // the four mapped internal names. That single rationale is then offered together with the
        // fixed levels and target types. On failure the returned data is empty but not null.
        public bool TryGetPrescriptionData(SessionData sessionData, out RemSetPrescriptionData prescriptionData)
        {
            prescriptionData = new RemSetPrescriptionData();

            if (TryGetProprietaryRationale(sessionData, out var proprietaryRationaleCandidate))
            {
                prescriptionData.SupportedRationales = new[] { proprietaryRationaleCandidate };
                prescriptionData.SupportedLevels = supportedLevels;
                prescriptionData.SupportedTargetTypes = supportedTargetTypes;
                return true;
            }

            return false;
        }

        // Answers a target request from the REM module for the proprietary rationale. For each
        // requested side it stores the REUG in the session, adds that side's audiograms, then
        // computes one curve per requested level that is in supportedLevels. The first failure
        // returns false, leaving targetData only partly filled.
        public bool TryGetTargetData(SessionData sessionData, RequestTargetInfo targetInfo,
            out RemSetTargetData targetData)
        {

            targetData = new RemSetTargetData { Audiograms = new List<RemRequestAudiogram>(), Targets = new List<RemRequestTarget>(), TargetType = targetInfo.TargetType, Rationale = targetInfo.Rationale };

            // Fails when the instrument's rationale is one of the mapped ones, or when the REM
            // module asks for a different rationale than the instrument uses.
            if (!TryGetProprietaryRationale(sessionData, out var proprietaryRationaleCandidate)|| targetInfo.Rationale != proprietaryRationaleCandidate)
            {
                return false;
            }

            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                if (targetInfo.Sides.Value(side))
                {
                    // For InsertionGain a REUG is required, and an unrecognised REUG orientation
                    // also aborts the request.
                    if(!UpdateReugDataInSession(sessionData, targetInfo, side))
                    {
                        return false;
                    }

                    UpdateAudiogramsFromSession(sessionData, targetData, side);

                    foreach (var level in targetInfo.Levels)
                    {
                        // Unsupported levels are skipped without failing; a request that contains
                        // only such levels succeeds with audiograms but no targets.
                        if (supportedLevels.Contains(level))
                        {
                            var target = GetCalculatedTarget(sessionData, targetInfo, side, level);

                            if (target == null) {
                                return false;
                            }

                            targetData.Targets.Add(
                                new RemRequestTarget { Curve = target, Side = side.ToString(), Level = level });
                        }
                    }
                }
            }

            return true;
        }

        // Returns the stored target for the loud input level on the given side, or null when no
        // targets have been stored. SingleOrDefault throws if more than one target matches.
        public Spectrum GetTargetForGainAdjustment(SessionData sessionData, StrictSide side)
        {
            var remTarget = GetTemporarySession<AutoFitGraphData>(sessionData)
                ?.RemTargets
                ?.SingleOrDefault(a => a.Id.InputLevel == AutoFitInputLevel.Loud && a.Id.Side == side);

            return remTarget?.Spectrum;
        }

        public AutoFitSpectrum[] GetRemTargets(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitGraphData>(sessionData).RemTargets;
        }

        // Asks the REM system for its rationales unless running standalone or no REM connection
        // exists; in those cases the empty list leaves the stored REM rationales unchanged.
        // Listeners are told the available rationales changed either way.
        public void RequestRemRationales(SessionData sessionData, bool isStandalone)
        {
            remConnectionStorage.Value.TryFindRemConnectionId(sessionData.SessionId, out var remSessionId);

            var availableRationales = isStandalone || remSessionId == null ?
                Array.Empty<string>() :
                remSystemManager.Value.GetSupportedRationales(remSessionId);

            // keepPreviousRationale is true whenever SetRemRationales gets past its empty check,
            // because standalone mode always yields an empty list.
            SetRemRationales(sessionData, availableRationales, !isStandalone);
            eventBroker.Value.AutoFitAvailableRationalesChanged(sessionData.SessionId);
        }

        // False when no graph data or targets exist for the session; a target counts as supplied
        // whenever one matches both the level and the side.
        public bool IsTargetSupplied(SessionData sessionData, AutoFitInputLevel inputLevel, StrictSide side)
        {
            return GetTemporarySession<AutoFitGraphData>(sessionData)?
                .RemTargets?
                .Any(t => t.Id.InputLevel == inputLevel && t.Id.Side == side) == true;
        }

        // Stores the REM system's rationale names in internal form and then picks a default
        // rationale. DSLv5 gets a paediatric variant added, since the REM system reports one DSL
        // name and the age split happens here. Example: ["dslv5", "NAL_NL2"] becomes the adult
        // DSL, NALNL2 and paediatric DSL internal names. Names not in the dictionary are kept
        // unchanged, and FilterUnsupportedRationales removes them later.
        private void SetRemRationales(SessionData sessionData, string[] rationaleNames, bool keepPreviousRationale)
        {
            // An empty list returns before anything is stored or refreshed, so the earlier REM
            // names and selection stay in place.
            if (!rationaleNames.Any())
            {
                return;
            }

            var rems = GetOrAddTemporarySession<AutoFitManagerState>(sessionData);

            if (rationaleNames.Contains(DSL, StringComparer.OrdinalIgnoreCase)) {
                rationaleNames = rationaleNames.Append(DSLPaediatric).ToArray();
            }

            for (int i = 0; i < rationaleNames.Length; i++)
            {
                if (supportedRationaleNamesDictionary.ContainsKey(rationaleNames[i]))
                {
                    rationaleNames[i] = supportedRationaleNamesDictionary[rationaleNames[i]];
                }
            }

            rems.RemRationaleNames = rationaleNames;
            SetDefaultRationale(sessionData, keepPreviousRationale);
        }

        // Writes the rationale into the first program setup of every instrument present;
        // CalculateInternalTargets calls this only on a copy of the session.
        private void SetInstrumentsRationale(SessionData sessionData, AutoFitRationale rationale)
        {
            if (sessionData.InstrumentSelection.Left != null)
                sessionData.InstrumentSelection.Left.Programs.ProgramSetups[0].RationaleName = rationale.Name;
            if (sessionData.InstrumentSelection.Right != null)
                sessionData.InstrumentSelection.Right.Programs.ProgramSetups[0].RationaleName = rationale.Name;
        }

        // Recalculates the targets for the selected rationale and stores them. It then tells
        // listeners that both FIR-fit curves of Program1 changed on both sides, and reports the
        // selected rationale along with whether bone-conduction exclusion was ignored.
        public void RefreshRemTargets(SessionData sessionData)
        {
            var result = CalculateRemTargets(sessionData);
            // Materializing the targets here is what runs the response-engine calculation for
            // internal targets.
            SaveRemTargets(sessionData, result.RemTarget);
            var responseCurve = new[]
            {
                new ChangedResponseCurve
                {
                    CurveType = CurveType.RemFirFit,
                    Programs = new[] { ProgramSlot.Program1 }
                },
                new ChangedResponseCurve
                {
                    CurveType = CurveType.RemFirFitWithBackgroundNoise,
                    Programs = new[] { ProgramSlot.Program1 }
                }
            };

            var bcExclusionIgnored = result.Status == TargetCalculationStatus.BcExclusionIgnored;

            eventBroker.Value.ResponseChanged(sessionData.SessionId, new Sideable<ChangedResponseCurve[]>
            {
                Left = responseCurve,
                Right = responseCurve
            });

            var aftManagerState = GetOrAddTemporarySession<AutoFitManagerState>(sessionData);

            var rationale = aftManagerState.SelectedRationale;
            
            eventBroker.Value.AutoFitRationaleChanged(sessionData.SessionId, rationale, bcExclusionIgnored);
        }

        // Sets the REM vocal effort for the selected rationale, then computes targets by its
        // source: Default simulates them with the response engine, Rem asks the REM system. A null
        // selection or another source throws.
        private TargetCalculationResult CalculateRemTargets(SessionData sessionData)
        {
            var aftManagerState = GetOrAddTemporarySession<AutoFitManagerState>(sessionData);

            var rationale = aftManagerState.SelectedRationale;

            SetRemVocalEffort(sessionData, rationale);

            switch (rationale.Source)
            {
                case AutoFitTargetSource.Default:
                    return CalculateInternalTargets(sessionData, rationale,
                        AutoFitConverter.ToAutoFitProcedure(aftManagerState.RemProcedure));
                case AutoFitTargetSource.Rem:
                    return CalculateExternalTargets(sessionData);
                default:
                    throw new ArgumentException("Other target sources not implemented");
            }
        }

        // Asks the REM system for a target at each of the four input levels, once per side. When a
        // spectrum comes back empty, the request is repeated with the bone-conduction flag
        // inverted. If that retry yields a spectrum and bone conduction had been excluded, the
        // status becomes BcExclusionIgnored. Only non-empty spectra are kept.
        private TargetCalculationResult CalculateExternalTargets(SessionData sessionData)
        {
            var status = TargetCalculationStatus.Ok;

            if (!remConnectionStorage.Value.TryFindRemConnectionId(sessionData.SessionId, out var remSessionId))
            {
                throw new ArgumentException("There is no REM session for given fitting session id");
            }
            
            var targetCollection = new List<RemTarget>();

            foreach (var inputLevel in GetInputLevelsWithMpo(sessionData))
            {
                foreach (var targetParameters in PrepareTargetParameters(sessionData, inputLevel))
                {
                    var targetResult = remSystemManager.Value.GetRemTarget(remSessionId, targetParameters);

                    // A null result or spectrum does not trigger the retry; it is simply left out
                    // below.
                    if (targetResult?.Spectrum?.IsEmpty() == true)
                    {
                        var useBCValue = targetParameters.UseBC;

                        targetParameters.UseBC = !targetParameters.UseBC;

                        targetResult = remSystemManager.Value.GetRemTarget(remSessionId, targetParameters);

                        // A retry in the other direction (BC first used, then excluded) never
                        // changes the status.
                        if(targetResult?.Spectrum?.IsEmpty() != true && useBCValue == false)
                        {
                            status = TargetCalculationStatus.BcExclusionIgnored;
                        }
                    }

                    if (targetResult?.Spectrum?.IsEmpty() == false)
                    {
                        targetCollection.Add(targetResult);
                    }
                }
            }

            // Every target from the REM system is tagged as a Usp-procedure RemoteTarget;
            // conversion happens lazily when the sequence is enumerated.
            var remTarget = targetCollection
                .Where(t => t != null)
                .Select(t => new AutoFitSpectrum
                {
                    Id = new AutoFitSpectrumId
                    {
                        InputLevel = AutoFitConverter.ConvertToAutoFitInputLevel(t.InputLevel),
                        InputLevelValue = t.InputLevel,
                        Procedure = AutoFitProcedure.Usp,
                        Side = t.Side,
                        SpectrumType = AutoFitSpectrumType.RemoteTarget
                    },
                    Spectrum = t.Spectrum
                });

            return new TargetCalculationResult()
            {
                Status = status,
                RemTarget = remTarget
            };
        }

        // Works on a copy of the session with the selected rationale written into its instruments,
        // so the response engine simulates that rationale while the real session's instruments
        // stay unchanged.
        private TargetCalculationResult CalculateInternalTargets(SessionData sessionData,
            AutoFitRationale selectedRationale, AutoFitProcedure procedure)
        {
            var sessionDataCopy = sessionData.Copy();

            SetInstrumentsRationale(sessionDataCopy, selectedRationale);

            return new TargetCalculationResult()
            {
                Status = TargetCalculationStatus.Ok,
                RemTarget = GetInternalRemTargets(sessionDataCopy, selectedRationale.Name, procedure)
            };
        }

        // Yields one spectrum per side for each of the four input levels, using the MPO curve at
        // 90 dB and the speech curve otherwise. As an iterator it runs only when enumerated, which
        // happens in SaveRemTargets.
        private IEnumerable<AutoFitSpectrum> GetInternalRemTargets(SessionData sessionData, string rationaleName,
            AutoFitProcedure procedure)
        {
            var sides = sessionData.InstrumentSelection.StrictSides();

            foreach (var side in sides)
            {
                foreach (var inputLevel in GetInputLevelsWithMpo(sessionData))
                {
                    var curveType = inputLevel == 90 ? CurveType.Mpo : CurveType.Speech;
                    var target = GetTargetFromResponseEngine(sessionData, side, inputLevel, curveType, rationaleName,
                        procedure);

                    yield return CreateAutoFitSpectrum(inputLevel, side, target, procedure);
                }
            }
        }

        // Builds the spectrum id and picks the spectrum type from the procedure: gain-based
        // procedures give RemoteFirFit, output-based ones give RemoteTarget. Any other procedure
        // throws.
        private static AutoFitSpectrum CreateAutoFitSpectrum(int inputLevel, StrictSide side, Spectrum spectrum,
            AutoFitProcedure procedure)
        {
            var autoFitSpectrum = new AutoFitSpectrum
            {
                Id = new AutoFitSpectrumId
                {
                    InputLevel = AutoFitConverter.ConvertToAutoFitInputLevel(inputLevel),
                    InputLevelValue = inputLevel,
                    Side = side,
                    Procedure = procedure
                },
                Spectrum = spectrum
            };

            switch (procedure)
            {
                case AutoFitProcedure.FirFit:
                case AutoFitProcedure.InsertionGain:
                    autoFitSpectrum.Id.SpectrumType = AutoFitSpectrumType.RemoteFirFit;
                    break;
                case AutoFitProcedure.Usp:
                case AutoFitProcedure.Speechmapping:
                    autoFitSpectrum.Id.SpectrumType = AutoFitSpectrumType.RemoteTarget;
                    break;
                default:
                    throw new ArgumentException($"Unsupported procedure: {procedure}", nameof(procedure));
            }

            return autoFitSpectrum;
        }

        // Replaces the stored targets with a materialized array, or with null when no sequence is
        // given, creating the graph data section if it is missing.
        private void SaveRemTargets(SessionData sessionData, IEnumerable<AutoFitSpectrum> remTargets)
        {
            var graphData = GetOrAddTemporarySession<AutoFitGraphData>(sessionData);

            graphData.RemTargets = remTargets?.ToArray();
        }

        // Simulates one response curve at 0° for the given level: a pure tone for MPO, speech
        // otherwise. FirFit and InsertionGain ask for a gain response; Usp and Speechmapping ask
        // for an output response in SPL. Either result is then clipped to the frequency range for
        // that response type, curve, stimulus and rationale.
        private Spectrum GetTargetFromResponseEngine(SessionData sessionData, StrictSide side, double stimulus,
            CurveType curveType, string rationaleName, AutoFitProcedure procedure)
        {
            var gainStimulusType = curveType == CurveType.Mpo ? StimuliType.Pure : StimuliType.Speech;
            var signalDefinitions = new List<SignalDefinition>
            {
                new SignalDefinition
                {
                    FreeFieldAngle = FreeFieldAngle.Angle0,
                    StimuliType = gainStimulusType,
                    Stimulus = stimulus
                }
            };

            FrequencyRange frequencyRange;
            Spectrum response;

            switch (procedure)
            {
                case AutoFitProcedure.FirFit:
                case AutoFitProcedure.InsertionGain:
                    frequencyRange = frequencyRangeProvider.Value.GetFrequencyRange(ResponseType.Gain, curveType,
                        gainStimulusType, rationaleName);
                    response = responseEngine.Value.GetGainResponse(sessionData, signalDefinitions.ToArray(),
                            curveType, SimulationEnvironmentType.Reag, BroadbandGrid.Limited, side,
                            ProgramSlot.Program1, true, false)
                        .SingleOrDefault()
                        ?.Values;
                    break;
                case AutoFitProcedure.Usp:
                case AutoFitProcedure.Speechmapping:
                    frequencyRange = frequencyRangeProvider.Value.GetFrequencyRange(ResponseType.Output, curveType,
                        gainStimulusType, rationaleName);
                    response = responseEngine.Value.GetOutputResponse(sessionData, signalDefinitions.ToArray(),
                            curveType, SimulationEnvironmentType.Reag, BroadbandGrid.Limited, side,
                            ProgramSlot.Program1, AcousticalUnit.Spl, true)
                        .SingleOrDefault()
                        ?.Values;
                    break;
                default:
                    throw new ArgumentException($"Unsupported procedure: {procedure}", nameof(procedure));
            }

            return frequencyRangeProvider.Value.ApplyFrequencyRange(response,
                frequencyRange);
        }

        // Returns the stored REM rationale names, or an empty array when none are stored, so
        // callers never see null.
        private string[] GetRemRationaleNames(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitManagerState>(sessionData)?.RemRationaleNames
                ?? Array.Empty<string>();
        }

        // Builds one REM request per side at the given input level. Client type, rationale and
        // bone-conduction use come from the session, the remaining settings from the class
        // constants.
        private List<RemTargetParameters> PrepareTargetParameters(SessionData sessionData, int inputLevel)
        {
            var clinicalPatientData = sessionData.ClientData.ClinicalPatient;
            var sides = sessionData.InstrumentSelection.StrictSides();
            var selectedRationale = GetSelectedRationale(sessionData).Name;

            return sides.Select((side) =>
            {
                var targetParameter = new RemTargetParameters
                {
                    ClientType = ResolveClientAgeType(selectedRationale, clinicalPatientData.AgeInMonths),
                    Language = clinicalPatientData.LanguageCategory.ToString(),
                    Experience = Experience,
                    BinauralFitting = sessionData.InstrumentSelection.HasBoth(),
                    Rationale = ConvertRationaleNameToRemSpecific(selectedRationale),
                    InputLevel = inputLevel,
                    Side = side.ToString(),
                    UseBC = !(clinicalPatientData.IsBCAudiogramExcluded?.Value(side) ?? false),
                    CircuitType = CircuitType,
                    CompressionThreshold = WidebandCompressionSignal,
                    CompressionSpeed = CompressionSpeed,
                    Limiting = Limiting,
                    ReferenceOrientation = Direction,
                    ProgramType = ProgramType,
                    ReferencePosition = MicrophonePosition,
                    VerificationSignal = inputLevel == 90 ? MPOVerificationSignal : VerificationSignal
                };

                return targetParameter;
            }).ToList();
        }

        // Keeps only names that already appear as internal values in the dictionary; the
        // comparison is exact, unlike the case-insensitive key lookup.
        private List<string> FilterUnsupportedRationales(string[] remRationaleNames)
        {
            if (remRationaleNames == null)
            {
                return null;
            }

            return remRationaleNames.Where(r => supportedRationaleNamesDictionary.ContainsValue(r)).ToList();
        }

        // The two DSL rationales fix the client type directly. Any other rationale goes by age,
        // using whole years from integer division: 179 months gives 14 and Pediatric, 180 months
        // gives 15 and Adult.
        private string ResolveClientAgeType(string rationaleName, int ageInMonths)
        {
            switch (rationaleName)
            {
                case "FVM.FittingRationale.DSL50aAdult":
                    return AdultClientType;

                case "FVM.FittingRationale.DSL50aPaed":
                    return PaediatricClientType;

                default:
                    break;
            }

            var ageInYears = ageInMonths / 12;

            return ageInYears >= LimitAgeForPaediatric
                ? AdultClientType
                : PaediatricClientType;
        }

        // Reverse lookup from an internal name to its REM key, with an empty string when nothing
        // matches. The paediatric DSL key collapses to DSLv5, because the REM system knows one DSL
        // name and the client type carries the age split. Example: the DSL50aPaed name becomes
        // DSLv5Paed, then DSLv5.
        private string ConvertRationaleNameToRemSpecific(string rationaleName)
        {
            var rationaleNameConverted = string.Empty;

            for (int i = 0; i < supportedRationaleNamesDictionary.Count; i++)
            {
                var elementAt = supportedRationaleNamesDictionary.ElementAt(i);

                if (elementAt.Value == rationaleName)
                {
                    rationaleNameConverted = elementAt.Key;
                    break;
                }
            }

            if (rationaleNameConverted.Equals(DSLPaediatric, StringComparison.OrdinalIgnoreCase))
            {
                rationaleNameConverted = DSL;
            }

            return rationaleNameConverted;
        }

        // Tells the REM system to use low vocal effort only for a DSL rationale served by the REM
        // system, and the default effort otherwise. This throws when the session has no REM
        // connection, which stops any target refresh.
        private void SetRemVocalEffort(SessionData sessionData, AutoFitRationale rationale)
        {
            if (!remConnectionStorage.Value.TryFindRemConnectionId(sessionData.SessionId, out var remSessionId))
            {
                throw new ArgumentException("There is no REM session for given fitting session id");
            }

            var isDslRationale = rationale.Name == supportedRationaleNamesDictionary[DSL] ||
                                 rationale.Name == supportedRationaleNamesDictionary[DSLPaediatric];
            var vocalEffort = rationale.Source == AutoFitTargetSource.Rem & isDslRationale ?
                VocalEffort.Low : VocalEffort.Default;

            remSystemManager.Value.SetRemVocalEffort(remSessionId, vocalEffort);
        }

        // Input levels in fixed order: the preferred soft level, 65, the preferred loud level,
        // then 90. Callers treat exactly 90 as the MPO level.
        private int[] GetInputLevelsWithMpo(SessionData sessionData)
        {
            var inputLevels = new int[]
            {
                sessionData.HcpPreferences.RemSoftInputLevel, 65,
                sessionData.HcpPreferences.RemLoudInputLevel, 90
            };

            return inputLevels;
        }

        // Takes the rationale of the first program on the left instrument, or on the right one
        // when the left has none. Any name outside the four mapped internal names counts as
        // proprietary and returns true.
        private bool TryGetProprietaryRationale(SessionData sessionData, out string proprietaryRationaleCandidate)
        {
            proprietaryRationaleCandidate = sessionData.InstrumentSelection.Left?.Programs?.ProgramSetups[0]
                                             ?.RationaleName
                                         ?? sessionData
                                             .InstrumentSelection.Right?.Programs?.ProgramSetups[0]
                                             ?.RationaleName;

            return !supportedRationaleNamesDictionary.ContainsValue(proprietaryRationaleCandidate);
        }

        // Builds the HL-to-SPL conversion for one side. The RETSPL constant for the instrument's
        // configuration is turned into a spectrum, the corrected RECD for the patient's real-ear
        // data, age, gender and rationale is resampled onto its frequencies, and the two are
        // added. The RETSPL spectrum with the sum is returned.
        private Spectrum GetHLSPLConversionVector(SessionData sessionData, StrictSide side)
        {
            var instrumentKey = sessionData.InstrumentSelection.Value(side).InstrumentKey;

            var instrumentConfiguration = instrumentKey.ToHearingDeviceConfiguration();

            var constantRetspl = constantsModel.Value.GetConstant<double[][]>("ASTHI.RETSPL", instrumentConfiguration);

            var retsplConstantInSpectrum = constantRetspl.ToSpectrum();

            var realEarData = sessionData.ClientData;

            var recidLevel = realEarEngine.Value.GetCorrectedRECDD(instrumentKey, realEarData.ClinicalPatient.RealEarData?.Value(side),
                realEarData.ClinicalPatient.AgeInMonths,
                realEarData.ClinicalPatient.Gender, sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups[0].RationaleName);

            var frequencyLevelInSpectrum = recidLevel.ToFrequencies(retsplConstantInSpectrum.Frequencies);

            retsplConstantInSpectrum.Add(frequencyLevelInSpectrum);

            return retsplConstantInSpectrum;
        }

        // Computes the proprietary target at one speech level for one side: insertion gain for
        // InsertionGain, output in SPL for REAR. An unknown type logs a warning and returns null,
        // which makes TryGetTargetData fail; First throws when the response engine returns no
        // curve.
        private Spectrum GetCalculatedTarget(SessionData sessionData, RequestTargetInfo targetInfo, StrictSide side, int level)
        {
            var signalDefinitions = new List<SignalDefinition>
            {
                new SignalDefinition
                {
                    FreeFieldAngle = FreeFieldAngle.Angle0,
                    StimuliType = StimuliType.Speech,
                    Stimulus = level
                }
            };

            AcousticalCurve targetCurve;

            switch (targetInfo.TargetType)
            {
                case InsertionGain:
                    targetCurve = responseEngine.Value
                        .GetGainResponse(sessionData, signalDefinitions.ToArray(), CurveType.Speech,
                            SimulationEnvironmentType.Reag, BroadbandGrid.Limited, side,
                            ProgramSlot.Program1, true, true).First();
                    break;
                case REAR:
                    targetCurve = responseEngine.Value
                        .GetOutputResponse(sessionData, signalDefinitions.ToArray(), CurveType.Speech,
                            SimulationEnvironmentType.Reag, BroadbandGrid.Limited, side,
                            ProgramSlot.Program1, AcousticalUnit.Spl, true).First();
                    break;
                default:
                    logging.Warn("Invalid TargetType data received from REM module.");
                    return null;
            }

            return targetCurve.Values;
        }

        // Adds the side's measured AC, BC and UCL audiograms to the request, together with that
        // side's HL-to-SPL conversion.
        private void UpdateAudiogramsFromSession(SessionData sessionData, RemSetTargetData requestTarget, StrictSide side)
        {
            var audiograms = sessionData.ClientData.ClinicalPatient.MeasuredAudiograms;

            requestTarget.Audiograms.Add(new RemRequestAudiogram
            {
                AC = (Spectrum)audiograms.Value(side).ACAudiogram,
                BC = (Spectrum)audiograms.Value(side).BCAudiogram,
                UCL = (Spectrum)audiograms.Value(side).UCLAudiogram,
                Side = side.ToString(),
                HLSPLConversion = GetHLSPLConversionVector(sessionData, side)
            });
        }

        // Copies a REUG sent by the REM module into the session's real-ear data for the side. An
        // InsertionGain request without a REUG fails; any other request without one succeeds and
        // leaves the session untouched. The REUG is stored before the orientation is checked, so
        // an orientation other than 0, 45 or 90 returns false with the new REUG already in place.
        private bool UpdateReugDataInSession(SessionData sessionData, RequestTargetInfo targetInfo, StrictSide side)
        {
            var reugEmpty = targetInfo.Reug == null || targetInfo.Reug.IsEmpty();

            if (targetInfo.TargetType == InsertionGain && reugEmpty)
            {
                return false;
            }

            if (reugEmpty)
            {
                return true;
            }

            var realEarData = sessionData.ClientData.ClinicalPatient.RealEarData;

            realEarData.Value(side).MeasuredREUG = targetInfo.Reug;

            switch (targetInfo.ReugReferenceOrientation)
            {
                case 0:
                    realEarData.Value(side).FreeFieldAngle = FreeFieldAngle.Angle0;
                    break;
                case 45:
                    realEarData.Value(side).FreeFieldAngle = FreeFieldAngle.Angle45;
                    break;
                case 90:
                    realEarData.Value(side).FreeFieldAngle = FreeFieldAngle.Angle90;
                    break;
                default:
                    logging.Warn("Invalid ReugReferenceOrientation data received from REM module.");
                    return false;
            }

            return true;
        }

        // Returns the existing section for T, or creates one and stores it under the same name for
        // both sides. When the session has no temporary data, the new object is returned without
        // being stored.
        private static T GetOrAddTemporarySession<T>(SessionData sessionData)
            where T : class, IGenericDataObject, new()
        {
            var temporarySession = GetTemporarySession<T>(sessionData);

            if (temporarySession != null) {
                return temporarySession;
            }

            temporarySession = new T();

            sessionData.TemporaryData
                ?.SetBinauralValue(temporarySession, TemporarySessionNameDictionary[typeof(T)], sessionData.SessionId);

            return temporarySession;
        }

        // Throws for any type with no entry in TemporarySessionNameDictionary. Returns null when
        // the session has no temporary data, no value under that name, or a value of another type.
        private static T GetTemporarySession<T>(SessionData sessionData)
            where T : class, IGenericDataObject
        {
            if (!TemporarySessionNameDictionary.TryGetValue(typeof(T), out string sectionName))
            {
                throw new ArgumentException(
                    $"{nameof(GetTemporarySession)} method doesn't handle type {typeof(T).Name}. Please add new entry if required");
            }

            return sessionData.TemporaryData?.GetBinauralValue(sectionName) as T;
        }
    }
}
