/*
 * Runs the checks and repairs applied to a fitting session around connecting hearing instruments,
 * and keeps a correlation id and an identity resolving key in step between the session and the
 * instruments. The synchronous Fix and Validate methods read and change SessionData in place.
 * Where they change stored settings they set IsSaved to false, and FixProdRegsLegacyDefects
 * returns whether it changed anything instead. The async methods first drop sides that failed to
 * connect and check every remaining instrument's version. They then read HIID properties from each
 * side in parallel through the fitting manager, and correlation ids are also written back. Reads
 * and writes that end in OperationCanceledException are logged and reported as failures instead of
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.AudiologyService;
// using Syrora.AudiologyService.Contracts;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Config.TrimmerSupport;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// Exported as a singleton, so one instance and its injected engines serve every session. The
    /// instance keeps no per-session state of its own: all session data arrives as method
    /// arguments.
    /// </summary>
    [Export(typeof(IConnectSpecificUtilities), IsSingleton = true)]
    internal sealed class ConnectSpecificUtilities : IConnectSpecificUtilities, ILoggable
    {
        private readonly IPrescriptionEngine prescriptionEngine;
        private readonly ITrimmerEngine trimmerEngine;
        private readonly IProgramEngine programEngine;
        private readonly IFittingManager fittingManager;
        private readonly IQueryHardwareAbstractionModel hardwareAbstractionModel;
        private readonly IQueryHipcModel hipcModel;
        private readonly IKnowCorrelationId correlationIdProvider;
        private readonly IInstrumentSelectionEngine instrumentSelectionEngine;
        /// <summary>
        /// HIID property names passed to the fitting manager. The correlation id name is also the
        /// dictionary key and property name when writing.
        /// </summary>
        private const string CorrelationIdHiidName = "HIID.ApplicationStagingInfo.HiCorrelationId";
        private const string SetIdentityResolvingKeyHiidName = "HIID.Wireless.set_identity_resolving_key";

        /// <summary>
        /// Logging is optional and may be null, which is why most log calls below go through
        /// Logging?.
        /// </summary>
        [ImportingConstructor]
        public ConnectSpecificUtilities(
            IPrescriptionEngine prescriptionEngine, 
            ITrimmerEngine trimmerEngine, 
            IProgramEngine programEngine,
            [Instance("ServiceWrapper")] IFittingManager fittingManager,
            IQueryHardwareAbstractionModel hardwareAbstractionModel,
            IQueryHipcModel hipcModel,
            IKnowCorrelationId correlationIdProvider,
            IInstrumentSelectionEngine instrumentSelectionEngine,
            [Instance(IsOptional = true)] ILogging<ConnectSpecificUtilities> logging = null)
        {
            this.prescriptionEngine = prescriptionEngine;
            this.trimmerEngine = trimmerEngine;
            this.programEngine = programEngine;
            this.fittingManager = fittingManager;
            this.hardwareAbstractionModel = hardwareAbstractionModel;
            Logging = logging;
            this.hipcModel = hipcModel;
            this.correlationIdProvider = correlationIdProvider;
            this.instrumentSelectionEngine = instrumentSelectionEngine;
        }

        /// <summary>
        /// Holds the optional logger, which may be null.
        /// </summary>
        public ILogging Logging { get; }

        /// <summary>
        /// The right side may not have active program to change
        /// </summary>
        public bool IsActiveProgramValid(SessionData sessionData)
        {
            // A missing session or fitting control state means there is no active program to
            // compare against, so the answer is false.
            if (sessionData?.FittingControlState == null)
            {
                return false;
            }

            if (sessionData.InstrumentSelection == null)
            {
                return false;
            }

            // True only when every selected side has a program setup whose ProgramId equals the
            // active program. For example, if the active program is Program3 and only the left
            // side has a Program3 setup, the result is false.
            return sessionData.InstrumentSelection.AsEnumerable().All(selectionData => selectionData.Programs.ProgramSetups.Any(e => e.ProgramId == sessionData.FittingControlState.ActiveProgram));
        }

        /// <summary>
        /// For each side, reads the AdaptationManager Mode trimmer and the side's
        /// AdaptationManagerGlobal prod regs. It either records a finished automatic adaptation on
        /// the instrument or clears that record. Each of those names must occur exactly once, or
        /// Single throws.
        /// </summary>
        public void ValidateAdaptationManagerProgress(SessionData sessionData)
        {
            // One trimmer parameter is built from the session and reused for every side, both to
            // read the Mode trimmer and to execute the change to Manual.
            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);
            StrictSide[] strictSides = sessionData.InstrumentSelection.StrictSides().ToArray();

            foreach (var side in strictSides)
            {
                var pcInstrument = sessionData.InstrumentSelection.Value(side);
                // The locator is built with the invariant culture, so the side is formatted the
                // same way on every machine.
                var trimmerPath = TrimmerLocator.Parse(FormattableString.Invariant($@"SystemPart=HearingInstrument\Side={side}\Unit=AdaptationManager\Name=Mode"));
                Trimmer adaptationModeTrimmer = trimmerEngine.GetTrimmers(trimmerParameter, new[] { trimmerPath }).Single();

                //===================
                // Save endStep
                //===================
                if (adaptationModeTrimmer.Value != "Auto")
                {
                    // The AAM functionality has been switched off
                    pcInstrument.CompletedAutomaticAdaptation = null;
                }
                else
                {
                    // The step values live in prod regs, not in trimmers, and are changed in place
                    // on the session's configuration further down.
                    var prodRegUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits.Single(e => e.Name == "AdaptationManagerGlobal");
                    DoubleProdRegs[] prodRegs = prodRegUnit.DoubleValue;

                    DoubleProdRegs endStep = prodRegs.Single(e => e.Name == "EndStep");
                    DoubleProdRegs currentStep = prodRegs.Single(e => e.Name == "CurrentStep");

                    // The instrument's adaptation is treated as complete once CurrentStep has
                    // reached or passed a positive EndStep. Only then is the finished run recorded and the
                    // mode switched away from Auto.
                    if (endStep.Value > 0.0 && currentStep.Value >= endStep.Value)
                    {
                        // AAM is 100% complete. Change state (5) from the specification N.N.
                        DoubleProdRegs startStep = prodRegs.Single(e => e.Name == "StartStep");
                        // Only read when the run is complete, because it is stored only in the
                        // completed-adaptation record.
                        DoubleProdRegs timePerStep = prodRegs.Single(e => e.Name == "AdaptationTimePerStep");
                        // Adding 0.5 before the int cast rounds non-negative values to the nearest
                        // whole step. For example, 2.6 becomes 3.1 and then 3, while 2.4 becomes
                        // 2.9 and then 2.
                        AutomaticAdaptationInfo completedAutomaticAdaptation = new AutomaticAdaptationInfo
                        {
                            StartStep = (int)(startStep.Value + 0.5),
                            EndStep = (int)(endStep.Value + 0.5),
                            TimePerStep = (int)(timePerStep.Value + 0.5)
                        };

                        pcInstrument.CompletedAutomaticAdaptation = completedAutomaticAdaptation;

                        // Switch off AAM - no need to preserve the 'Auto' value
                        this.Log().Debug("{0}: Switch off AAM on {1}", nameof(ValidateAdaptationManagerProgress), side);
                        // The trimmer object is changed first and then converted to an action, so
                        // the executed action carries "Manual". The result of Execute is not kept
                        // here.
                        adaptationModeTrimmer.Value = "Manual";
                        this.trimmerEngine.Execute(trimmerParameter, ToTrimmerActions(new[] { adaptationModeTrimmer }));

                        // Ensure that we preserve the endStep
                        startStep.Value = endStep.Value;
                        // Setting StartStep and CurrentStep to EndStep pins the finished state.
                        // With EndStep 2 and CurrentStep 2.3, both become 2 before the increment
                        // below.
                        currentStep.Value = endStep.Value;

                        // +1 so we can determine if this is a AAM proceeding a NAL from an AAM
                        // that has reached 100 %
                        if (endStep.Value <= 2.0)
                        {
                            // For example, an EndStep of 2 becomes 3 while StartStep and
                            // CurrentStep stay at 2. An EndStep of 3 or more is left unchanged.
                            endStep.Value += 1.0; 
                            this.Log().Debug("{0}: Increment endStep {1} on {2}", nameof(ValidateAdaptationManagerProgress), endStep.Value, side);
                        }

                        // The prod regs and the instrument record were changed in place, so the
                        // session is flagged as having unsaved changes.
                        sessionData.IsSaved = false;
                    }
                    else
                    {
                        // AAM is not yet complete - this includes EndStep <= 0.0
                        pcInstrument.CompletedAutomaticAdaptation = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one action per trimmer, carrying its current value and a cloned locator.
        /// </summary>
        private static TrimmerAction[] ToTrimmerActions(Trimmer[] trimmers) =>
            trimmers.Select(e => new TrimmerAction
            {
                Value = e.Value,
                Locator = e.Locator.Clone()
            }).ToArray();

        /// <summary>
        /// Repairs settings whose trimmer values the trimmer engine reports as invalid. It takes
        /// default values for exactly those trimmers from a fresh Step1 prescription and then
        /// executes them against the current session.
        /// </summary>
        public void FixTrimmerLegacyDefects(SessionData sessionData)
        {
            TrimmerParameter parameter = new TrimmerParameter(sessionData); 
            // A null or empty result means nothing is invalid, and the method leaves the session
            // untouched.
            TrimmerLocator[] trimmerPaths = trimmerEngine.GetInvalidTrimmerLocators(parameter);

            if (trimmerPaths != null && trimmerPaths.Length > 0)
            {
                // There were invalid trimmers.
                // Calculate default values for all trimmers because we don't know what has been invalid - and we need legal values
                ClinicalPatientData clinicalPatientData = sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData();

                // The prescription uses the client's clinical data, which is null when there is no
                // client data. The prescribed configuration is used only to look up default
                // trimmer values and is not stored in the session.
                SystemProdRegs prodRegs = this.prescriptionEngine.PrescribeProdRegs(
                    clinicalPatientData, 
                    sessionData.InstrumentSelection,
                    sessionData.HcpPreferences,
                    AdaptationStep.Step1, 
                    null);

                // Reading the trimmers through a parameter whose configuration is the prescribed
                // one yields the prescribed values for the invalid locators.
                TrimmerParameter p = new TrimmerParameter(sessionData) { HISystemConfiguration = prodRegs };
                Trimmer[] trimmers = trimmerEngine.GetTrimmers(p, trimmerPaths);
                // Here the locators are passed on as they are, without the cloning done by
                // ToTrimmerActions.
                TrimmerAction[] actions = trimmers.Select(trimmer => new TrimmerAction {Locator = trimmer.Locator, Value = trimmer.Value}).ToArray();

                // Now calculate legal values
                var result = this.trimmerEngine.Execute(parameter, actions);

                // The session is replaced and marked unsaved only when the engine reports at least
                // one modified trimmer.
                if (result.ModifiedTrimmers?.Any() == true)
                {
                    sessionData.HISystemConfiguration = result.HISystemConfiguration;
                    sessionData.IsSaved = false;
                }
            }
        }

        /// <summary>
        /// Deletes the third to fifth program slots when the instruments have no means to reach
        /// them. It then lets the selection engine handle general and shadow programs for a mixed
        /// wireless pair.
        /// </summary>
        public void FixUnreachableProgramSlotData(SessionData session)
        {
            var instrumentSelection = session.InstrumentSelection;

            // Selects the sides that have more than one program, no push button and no radio of
            // either kind.
            StrictSide[] bothIpnsWithSpcNearclick2 = instrumentSelection
                .SidesWhere(
                    s => s != null && s.Programs.ProgramSetups.Length > 1 &&
                    s.InstrumentKey.PushButton() == "HIPC.PushButton.None" &&
                    !HasAnyRadio(s.InstrumentKey))
                .ToArray();

            StrictSide[] allSides = instrumentSelection.StrictSides().ToArray();
            // Slots are removed when every side matches the filter above, or when no instrument
            // has a push button or wireless RF.
            if (bothIpnsWithSpcNearclick2.Length == allSides.Length || instrumentSelection.All(i => !HasWirelessCapability(i.InstrumentKey)))
            {
                // Slots are tried from the highest down, and each one is deleted only if the
                // program engine allows it.
                ProgramSlot[] programSlots = new ProgramSlot[]{ProgramSlot.Fifth, ProgramSlot.Fourth, ProgramSlot.Third};

                foreach (var side in allSides)
                {
                    foreach (var programSlot in programSlots)
                    {
                        if (this.programEngine.CanDelete(session, programSlot))
                        {
                            this.programEngine.Delete(session, programSlot);
                        }
                    }
                }
            }

            // Applies only to a binaural pair where exactly one instrument has wireless capability
            // and at least one has no NearLink radio.
            if (instrumentSelection.HasBoth() &&
                instrumentSelection.Any(i => HasWirelessCapability(i.InstrumentKey)) &&
                instrumentSelection.Any(i => !HasWirelessCapability(i.InstrumentKey)))
            {
                // one instrument has wireless and other instrument does not
                if (instrumentSelection.Any(i => !HasNearLinkRadio(i.InstrumentKey)))
                {
                    this.instrumentSelectionEngine.HandleGeneralAndShadowPrograms(session);
                }
            }
        }

        /// <summary>
        /// Resets tinnitus volume control settings to "Disable" wherever no user program on a side
        /// turns the tinnitus signal generator on. It returns true if any setter reported a change.
        /// </summary>
        public bool FixProdRegsLegacyDefects(SessionData sessionData)
        {
            bool modified = false;
            // Only these four program ids count as user programs. Setups with other ids are
            // ignored by both branches.
            ProgramId[] userPrograms = new[] { ProgramId.Program1, ProgramId.Program2, ProgramId.Program3, ProgramId.Program4 };

            // Note that this defect has not been corrected with a special "bugfix". Instead it is corrected when entering the FP
            // This policy means that we are potentially changing two setting for no reasons. But it is only changed on missing settings, not on zero value or null
            // if the HI is connected to the PC
            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                // The LocalControl unit and its LocalTinnitusVolumeControlEnable value may both be
                // absent. A missing value selects the per-program branch below.
                var localControlUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits.SingleOrDefault(g => g.Name == "LocalControl");
                var localTinnitusVolumeControlEnable = localControlUnit?.StringValue.SingleOrDefault(sv => sv.Name == "LocalTinnitusVolumeControlEnable");

                // This query is lazy, so each branch enumerates the side's setups again.
                var programs = sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups.Where(p => userPrograms.Contains(p.ProgramId));
                if (localTinnitusVolumeControlEnable == null)
                {
                    // Note that a TinnitusSound value missing means that the program is part of a DMS and hence this
                    // HI does not have anything to do with the primary source.
                    // Due to this fact the fix is not performed in this case.
                    // The fix could be performed if we also check if there is a primary source in the program.
                    foreach (var program in programs)
                    {
                        // Each program whose SignalGeneratorOn is "Off" gets its own local volume
                        // control disabled. Programs with any other value are left unchanged.
                        if (SessionDataHelper.GetProgramStringProdRegs(sessionData, side, program.ProgramId, "TinnitusSound", "SignalGeneratorOn") == "Off")
                        {
                            if (SessionDataHelper.SetProgramStringProdRegs(sessionData, side, program.ProgramId, "TinnitusLocalVolumeControl", "TinnitusLocalVolumeControlEnable", "Disable"))
                            {
                                modified = true;
                                this.Logging?.Info("Tinnitus Volume Control was reset to 'Disable' as Tinnitus is NOT enabled for {0} on {1} side", program.ProgramId, side);
                            }
                        }   
                    }
                }
                else
                {
                    // Reset if no program has tinnitus enabled
                    if (programs.Select(p => SessionDataHelper.GetProgramStringProdRegs(sessionData, side, p.ProgramId, "TinnitusSound", "SignalGeneratorOn"))
                        .All(g => g == "Off"))
                    {
                        // Enumerable.All is true for an empty sequence, so a side with no user
                        // programs also has its general setting reset to "Disable".
                        if (ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, "LocalControl", "LocalTinnitusVolumeControlEnable", "Disable"))
                        {
                            modified = true;
                            this.Log().Info("Tinnitus Volume Control was reset to 'Disable' as Tinnitus is NOT enabled for any program on {0} side", side);
                        }
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// For a binaural pair, makes each pair of programs at the same index agree on
        /// IsProgramLabelDefault. Wherever the two sides differ, both are set to true.
        /// </summary>
        public void FixIncompleteProgramSlotData(SessionData sessionData)
        {
            Sideable<InstrumentSelectionData> instrumentSelection = sessionData.InstrumentSelection;

            if (instrumentSelection.HasBoth())
            {
                // The loop runs over the left side's setup count and indexes the right side with
                // the same index. The right side therefore needs at least as many setups as the
                // left.
                for (int programIndex = 0; programIndex < instrumentSelection.Left.Programs.ProgramSetups.Length; programIndex++)
                {
                    var leftInstrumentProgram = instrumentSelection.Left.Programs.ProgramSetups[programIndex];
                    var rightInstrumentProgram = instrumentSelection.Right.Programs.ProgramSetups[programIndex];
                    if (leftInstrumentProgram.IsProgramLabelDefault != rightInstrumentProgram.IsProgramLabelDefault)
                    {
                        // A mismatch always resolves to true on both sides, never to false.
                        leftInstrumentProgram.IsProgramLabelDefault = true;
                        rightInstrumentProgram.IsProgramLabelDefault = true;
                        this.Log().Info("IsProgramLabelDefault has been fixed for " + leftInstrumentProgram.ProgramId);
                    }
                }
            }
        }

        /// <summary>
        /// Decides the correlation id for the fitting session and writes a new one to the
        /// instruments when one is created. Nothing is decided when any instrument is too old or
        /// when any side failed to connect.
        /// </summary>
        public async Task AssignCorrelationIdAsync(MediumConnectionSession mediumConnectionSession, StrictSide[] successfullyConnectedSides, bool forceNewId)
        {
            Sideable<DetectedInstruments.PhoenixCompleteInstrument> instruments = Utils.GetDetectedInstruments(mediumConnectionSession);

            // first - no need to try to manage CorrelationIds when some instruments failes to connect. We know only about ids on working instruments
            foreach (var side in instruments.StrictSides())
            {
                // Sides that did not connect are blanked out of the detected set, so the later
                // checks, decisions and writes only see working instruments.
                if (!successfullyConnectedSides.Contains(side))
                {
                    instruments.Assign(side, null);
                }
            }

            // Every remaining instrument must pass the hardware generation check, or the method
            // returns without reading or writing.
            if (!instruments.AsEnumerable().All(this.IsCorrelationIdSupportedByHi))
            {
                Logging?.Debug("CorrelationId not supported due to HI generation too low");
                return;
            }

            // When fewer sides connected than the connection state lists, the method stops before
            // any read, so no id is decided from a partial pair.
            if (mediumConnectionSession.ConnectionState.StrictSides().Count() != successfullyConnectedSides.Length)
            {
                Logging?.Debug("No need to manage CorrelationIds when some instruments failed to connect.");
                return;
            }

            // Reads the ids from all connected sides in parallel. Each side's result carries its
            // own success flag.
            Sideable<CorrelationIdReadingResult> hisIds = await this.ReadCorrelationIdsFromHis(mediumConnectionSession, successfullyConnectedSides);

            bool newIdCreated;
            Guid correlationId;

            // A forced id does not depend on the reads, so failed reads do not stop it from being
            // written.
            if (forceNewId)
            {
                correlationId = Guid.NewGuid();
                newIdCreated = true;
                LogNewIdReason("New id forced");
            }
            else
            {
                // Without forcing, one failed read ends the method without recording an id in the
                // provider.
                if (hisIds.Any(x => !x.IsReadSuccessfully))
                {
                    return; 
                }

                // The id already held for this fitting session is compared with the ids read from
                // the instruments. The binaural flag selects the two-sided or the one-sided rules.
                newIdCreated = this.DecideCorrelationId(this.correlationIdProvider.GetCorrelationId(mediumConnectionSession.FittingSessionId), hisIds.Select(x => x.CorrelationId), instruments.HasBoth(), out correlationId);
            }

            if (newIdCreated)
            {
                // A new id is written to every remaining side in parallel. Each write uses the
                // HIID interface version derived from that instrument's product model and release
                // package.
                await Task.WhenAll(instruments.StrictSides().Select(
                        (side) =>
                        {
                            var instrument = instruments.Value(side);
                            var version = this.hardwareAbstractionModel.GetHiidInterfaceVersion(instrument.HipcConfiguration.ProductModel(), instrument.HipcConfiguration.ReleasePackageVersion());
                            var port = mediumConnectionSession.ConnectionState.Value(side)?.CommunicationPort;

                            return this.SetCorrelationIdToHiAsync(mediumConnectionSession.MediumConnectionId, port, version, correlationId);
                        })).ConfigureAwait(false);
            }

            // The provider always receives the final id, whether it is new and the ids as read. A
            // side that was not read gives null here.
            this.correlationIdProvider.SetCorrelationId(mediumConnectionSession.FittingSessionId, newIdCreated, correlationId, hisIds.Left?.CorrelationId.ToString(), hisIds.Right?.CorrelationId.ToString());
        }

        /// <summary>
        /// Starts one reading task per listed side and waits for all of them. It returns the
        /// results in the same left/right shape as the tasks.
        /// </summary>
        private async Task<Sideable<CorrelationIdReadingResult>> ReadCorrelationIdsFromHis(MediumConnectionSession mediumConnectionSession, StrictSide[] sidesToRead)
        {
            Sideable<Task<CorrelationIdReadingResult>> readingTasks = new Sideable<Task<CorrelationIdReadingResult>>();

            foreach (StrictSide side in sidesToRead)
            {
                // Task.Run unwraps the inner async read, so the stored task completes with the
                // reading result itself. A side with no connection state gives a null port, and
                // that read reports failure.
                Task<CorrelationIdReadingResult> readingTask = Task.Run(() =>
                {
                    string port = mediumConnectionSession.ConnectionState.Value(side)?.CommunicationPort;
                    return this.GetCorrelationIdFromHiAsync(mediumConnectionSession.MediumConnectionId, port);
                });
                readingTasks.Assign(side, readingTask);
            }

            await Task.WhenAll(readingTasks.AsEnumerable()).ConfigureAwait(false);

            // All tasks have finished at this point, so reading Result does not block.
            return readingTasks.Select(t => t.Result);
        }

        /// <summary>
        /// Returns true when a new id was generated, with the chosen id in correlationId. An
        /// existing id is reused only when the instruments agree on a non-empty id that matches the
        /// session's id, or when the session has no id yet.
        /// </summary>
        private bool DecideCorrelationId(Guid? currentId, Sideable<Guid?> guids, bool isBinaural, out Guid correlationId)
        {
            bool isNew;

            // this assert asks for redesign of the statemachine, but is a start for now
            if (currentId == Guid.Empty)
            {
                throw new ArgumentException("Current correlationId cannot be empty Guid");
            }

            // Because both ids may not be null, the later code can rely on at least one id being
            // present.
            if (guids.Left == null && guids.Right == null)
            {
                throw new ArgumentException("CorrelationIds from HIs cannot both be null");
            }

            isNew = false;

            if (isBinaural)
            {
                // For example, if both sides report id A, the distinct list is [A]. If they report
                // A and B, it is [A, B].
                Guid?[] distinctIds = guids.AsEnumerable().Distinct().ToArray();
                // One distinct value cannot be null here, since both-null was rejected above. For
                // example, [A] with no session id, or a session id of A, reuses A.
                if (distinctIds.Length == 1 && distinctIds.First() != Guid.Empty)
                {
                    if (distinctIds.First() == currentId || currentId == null)
                    {
                        this.Logging?.Debug(currentId == null
                            ? "CorrelationId - reusing id as it matches in both HIs and there is no id in session (this is first connect in fitting session)"
                            : "CorrelationId - reusing id as it matches in both HIs and in session");
                        correlationId = distinctIds.First().Value;
                    }
                    else
                    {
                        this.LogNewIdReason("Id matches in both HIs but not matches id in session");
                        correlationId = Guid.NewGuid();
                        isNew = true;
                    }
                }
                else
                {
                    // The switch only chooses the log reason. Every case below still creates a new
                    // id.
                    switch (distinctIds.Length)
                    {
                        case 1:
                            this.LogNewIdReason("No id present in both HIs");
                            break;
                        // For example, an empty id on one side and A on the other gives [Empty,
                        // A], which is logged as one empty id and one set id.
                        case 2 when distinctIds.Any(x => x == Guid.Empty):
                            this.LogNewIdReason("One empty id and one set id");
                            break;
                        default:
                            this.LogNewIdReason("Two different ids in two HIs");
                            break;
                    }
                    correlationId = Guid.NewGuid();
                    isNew = true;
                }
            }
            else
            {
                // Takes the first id that is present. For a single instrument that is the one side
                // that was read.
                correlationId = guids.AsEnumerable().First(x => x != null).Value;
                // An all-zero id on the only instrument counts as no id, so a new one is
                // generated.
                if (correlationId == Guid.Empty)
                {
                    this.LogNewIdReason("CorrelationId in single HI is empty");
                    correlationId = Guid.NewGuid();
                    isNew = true;
                }
                else if (correlationId == currentId || currentId == null)
                {
                    this.Logging?.Debug(currentId == null
                        ? "CorrelationId - reusing id taken from single HI as there is no id in session (this is first connect in fitting session)"
                        : "CorrelationId - reusing id taken from single HI as it matches id in session");
                }
                else
                {
                    this.LogNewIdReason("CorrelationId is different in single HI and in session");
                    correlationId = Guid.NewGuid();
                    isNew = true;
                }
            }

            return isNew;
        }

        /// <summary>
        /// Reads the correlation id from one instrument. A missing port or a failed read gives a
        /// failure result, and the read id is returned with a success flag otherwise.
        /// </summary>
        private async Task<CorrelationIdReadingResult> GetCorrelationIdFromHiAsync(string mediumConnectionId, string port)
        {
            // A null or empty port returns failure at once, without calling the fitting manager.
            if (string.IsNullOrEmpty(port))
            {
                return CorrelationIdReadingResult.Failure;
            }
            
            Guid correlationId;
            // The performance sensor covers only the HIID call and the conversion, and it is
            // disposed before the debug log.
            using (this.Log().CreatePerformanceSensor("CorrelationId", "ConnectSpecificUtilities.CorrelationId.HalCall.GetHiidDataAsync"))
            {
                HiidDataReadingResult hiidDataReadingResult = await this.GetHiidPropertiesAsync(mediumConnectionId, port, CorrelationIdHiidName).ConfigureAwait(false);
                if (!hiidDataReadingResult.IsReadSuccessfully)
                {
                    return CorrelationIdReadingResult.Failure;
                }

                // The property holds the id as a list of integers, one per byte.
                correlationId = ToCorrelationId(hiidDataReadingResult.Data);
            }

            this.Logging?.Debug($"CorrelationId read from HI on port /{port}/");
            return new CorrelationIdReadingResult(correlationId, true);
        }

        /// <summary>
        /// Writes the id to one instrument as the correlation id HIID property, tagged with the
        /// given interface version.
        /// </summary>
        private async Task SetCorrelationIdToHiAsync(string mediumConnectionId, string port, Version hiidVersion, Guid correlationId)
        {
            // Each of the Guid's 16 bytes is widened to an int, giving a 16-element vector that
            // ToCorrelationId turns back into the same Guid.
            Dictionary<string, PropertyBase> properties = new Dictionary<string, PropertyBase>
            {
                {
                    CorrelationIdHiidName, new VectorIntProperty
                    {
                        Name = CorrelationIdHiidName, Value = correlationId.ToByteArray().Select(x => (int)x).ToArray()
                    }
                }
            };
            HiidData hiidData = new HiidData { Properties = properties, Version = hiidVersion };
            using (this.Log().CreatePerformanceSensor("CorrelationId", "ConnectSpecificUtilities.CorrelationId.HalCall.SetHiidDataAsync"))
            {

                try
                {
                    // Only OperationCanceledException is caught. Any other exception from the
                    // write reaches the caller and, through Task.WhenAll,
                    // AssignCorrelationIdAsync.
                    await this.fittingManager.SetHiidDataAsync(mediumConnectionId, port, hiidData).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // After a cancelled write the method returns early, so the success debug
                    // message is not logged.
                    this.Log().Error($"{nameof(this.SetCorrelationIdToHiAsync)} failed on port '{port}' for medium connection '{mediumConnectionId}'");
                    return;
                }
            }

            this.Logging?.Debug($"CorrelationId written to HI on port /{port}/");
        }

        /// <summary>
        /// Correlation IDs are supported from HI generation 5.4.
        /// </summary>
        private bool IsCorrelationIdSupportedByHi(DetectedInstruments.PhoenixCompleteInstrument instrument)
        {
            // The generation comes from the HIPC model's version information for the instrument's
            // configuration.
            var hardwareVersion = this.hipcModel.GetVersionInformation(instrument.HipcConfiguration.ToHearingDeviceConfiguration());
            return hardwareVersion.Generation >= new Version(5, 4);
        }

        private void LogNewIdReason(string reason)
        {
            this.Logging?.Debug($"CorrelationId - new id has been created. Reason: {reason}.");
        }

        /// <summary>
        /// Reads the identity resolving key from each connected instrument and stores it on that
        /// side's instrument selection. Nothing is read unless every connected instrument's HIID
        /// interface version passes the check.
        /// </summary>
        public async Task UpdateSessionWithSetIdentityResolvingKeyAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] successfullyConnectedSides)
        {
            Sideable<DetectedInstruments.PhoenixCompleteInstrument> detectedInstruments = Utils.GetDetectedInstruments(mediumConnectionSession);

            foreach (var side in detectedInstruments.StrictSides())
            {
                if (!successfullyConnectedSides.Contains(side))
                {
                    detectedInstruments.Assign(side, null);
                }
            }

            // This gate is on the HIID interface version, unlike the hardware generation check
            // used for correlation ids.
            if (!detectedInstruments.AsEnumerable().All(this.IsSetIdentityResolvingKeySupportedByHi))
            {
                Logging?.Debug("SetIdentityResolvingKey not supported due to HI interface version too low");
                return;
            }

            Sideable<Task<HiidDataReadingResult>> readingTasks = new Sideable<Task<HiidDataReadingResult>>();

            // Reads run in parallel, one per connected side. Unlike the correlation id path, it
            // does not matter here whether every listed side connected.
            foreach (StrictSide side in successfullyConnectedSides)
            {
                Task<HiidDataReadingResult> readingTask = Task.Run(() =>
                {
                    // Each connected side needs a connection state entry, because
                    // CommunicationPort is read here without a null check.
                    string port = mediumConnectionSession.ConnectionState.Value(side).CommunicationPort;
                    return this.GetSetIdentityResolvingKeyFromHiAsync(mediumConnectionSession.MediumConnectionId, port);
                });
                readingTasks.Assign(side, readingTask);
            }

            await Task.WhenAll(readingTasks.AsEnumerable()).ConfigureAwait(false);

            // Sides whose read failed, or which have no task, are skipped and keep their current
            // key.
            foreach (StrictSide side in readingTasks.SidesWhere(task => task?.Result.IsReadSuccessfully == true))
            {
                // Exactly one property was requested, so exactly one is expected back. A value of
                // any other property type leaves the session unchanged.
                VectorIntProperty readValue = readingTasks.Value(side).Result.Data.Properties.Single().Value as VectorIntProperty;

                if (readValue != null)
                {
                    try
                    {
                        // A value outside 0 to 255 makes the checked cast throw. The error is
                        // logged and that side's key is not set.
                        sessionData.InstrumentSelection.Value(side).SetIdentityResolvingKey = ToByteArray(readValue.Value);
                    }
                    catch (OverflowException)
                    {
                        this.Log().Error($"Overflow casting {SetIdentityResolvingKeyHiidName} value to byte[]");
                    }
                }
            }
        }

        /// <summary>
        /// Reads the identity resolving key property from one instrument under a performance
        /// sensor. The debug message is logged even when the read fails.
        /// </summary>
        private async Task<HiidDataReadingResult> GetSetIdentityResolvingKeyFromHiAsync(string mediumConnectionId, string port)
        {
            HiidDataReadingResult readingResult;
            using (this.Log().CreatePerformanceSensor("SetIdentityResolvingKey", "ConnectSpecificUtilities.SetIdentityResolvingKey.HalCall.GetHiidDataAsync"))
            {
                readingResult = await this.GetHiidPropertiesAsync(mediumConnectionId, port, SetIdentityResolvingKeyHiidName).ConfigureAwait(false);
            }

            this.Logging?.Debug($"SetIdentityResolvingKey read from HI on port /{port}/");
            return readingResult;
        }

        /// <summary>
        /// Check if the interface between instrument and HE PC supports the SetIdentityResolvingKey HIID property.
        /// </summary>
        private bool IsSetIdentityResolvingKeySupportedByHi(DetectedInstruments.PhoenixCompleteInstrument instrument)
        {
            // Passes when the interface version for the instrument's product model and release
            // package is 4.0 or higher.
            var hardwareInterfaceVersion = this.hardwareAbstractionModel.GetHiidInterfaceVersion(instrument.HipcConfiguration.ProductModel(), instrument.HipcConfiguration.ReleasePackageVersion());
            return hardwareInterfaceVersion >= new Version(4, 0);
        }

        /// <summary>
        /// Fetches the named HIID properties from one instrument. A cancelled call becomes a
        /// failure result with an error log, and other exceptions reach the caller.
        /// </summary>
        private async Task<HiidDataReadingResult> GetHiidPropertiesAsync(string mediumConnectionId, string port, params string[] hiidPropertyNames)
        {
            try
            {
                var hiidData = await this.fittingManager.GetHiidDataAsync(mediumConnectionId, port, hiidPropertyNames).ConfigureAwait(false);
                return new HiidDataReadingResult(hiidData, true);
            }
            catch (OperationCanceledException)
            {
                this.Log().Error($"{nameof(this.GetHiidPropertiesAsync)} (hiidPropertyNames: {string.Join(", ", hiidPropertyNames)}) failed on port '{port}' for medium connection '{mediumConnectionId}'");
                return HiidDataReadingResult.Failure;
            }
        }

        /// <summary>
        /// True when the instrument has a NearLink radio or wireless RF. A push button alone does
        /// not count here.
        /// </summary>
        internal static bool HasAnyRadio(HipcConfiguration instrumentId) => instrumentId.NearLinkRadio() != "HIPC.NearlinkRadio.None" || instrumentId.WirelessRF() == "HIPC.WirelessRF.Yes";

        internal static bool HasPushButton(HipcConfiguration instrumentId) => instrumentId.PushButton() != "HIPC.PushButton.None";

        internal static bool HasNearLinkRadio(HipcConfiguration instrumentId) => instrumentId.NearLinkRadio() != "HIPC.NearlinkRadio.None";

        /// <summary>
        /// True when the instrument has a push button or wireless RF. A NearLink radio alone does
        /// not count here, unlike in HasAnyRadio.
        /// </summary>
        internal static bool HasWirelessCapability(HipcConfiguration instrumentId) => HasPushButton(instrumentId) || instrumentId.WirelessRF() == "HIPC.WirelessRF.Yes";

        /// <summary>
        /// Converts the first property's integer vector into a Guid. Convert.ToByte throws for
        /// values outside 0 to 255, and the Guid constructor needs exactly 16 bytes.
        /// </summary>
        internal static Guid ToCorrelationId(HiidData hiidData)
            => new Guid((hiidData?.Properties?.First().Value as VectorIntProperty)?.Value?.Select(Convert.ToByte).ToArray() ?? Array.Empty<byte>());

        /// <summary>
        /// Narrows each int to a byte and keeps the order and length of the source.
        /// </summary>
        internal static byte[] ToByteArray(int[] source)
        {
            byte[] target = new byte[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                // The checked context makes an out-of-range value throw OverflowException instead
                // of wrapping: 255 converts, while 256 or -1 throws.
                checked
                {
                    target[i] = (byte) source[i];
                }
            }

            return target;
        }
    }
}
