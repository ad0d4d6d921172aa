namespace Galmeria.Phoenix.CommonUI.Support.Tinnitus
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Galmeria.Phoenix;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.CommonUI.Core;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Implements the <see cref="ITinnitusSupport" />.
    /// </summary>
    [Export(typeof(ITinnitusSupport), IsSingleton = true)]
    public sealed class TinnitusSupport : ITinnitusSupport
    {
        /// <summary>
        /// The tinnitus manager.
        /// </summary>
        private readonly Lazy<ITinnitusManager> tinnitusManager;

        /// <summary>
        /// The trimmer manager.
        /// </summary>
        private readonly Lazy<ITrimmerManager> trimmerManager;

        /// <summary>
        /// The program manager.
        /// </summary>
        private readonly Lazy<IProgramManager> programManager;

        /// <summary>
        /// The selection support.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// This caches the nature sound names, filled on first use by NatureNoiseTypes.
        /// </summary>
        private string[] natureNoiseTypes;

        /// <summary>
        /// The order matters: the loops over program counts index into this array, so index 0 is P1
        /// and at most four programs map to slots.
        /// </summary>
        private readonly ProgramSlot[] allSlots =
        {
            ProgramSlot.P1,
            ProgramSlot.P2,
            ProgramSlot.P3,
            ProgramSlot.P4
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="TinnitusSupport" /> class.
        /// </summary>
        /// <param name="tinnitusManager">The tinnitus manager.</param>
        /// <param name="trimmerManager">The trimmer manager.</param>
        /// <param name="programManager">The program manager.</param>
        /// <param name="selectionSupport">The selection support.</param>
        [ImportingConstructor]
        public TinnitusSupport(
            Lazy<ITinnitusManager> tinnitusManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISelectionSupport> selectionSupport)
        {
            // The managers are held as Lazy and resolved only on first use of Value, so
            // constructing this singleton does not create them.
            this.tinnitusManager = tinnitusManager;
            this.trimmerManager = trimmerManager;
            this.programManager = programManager;
            this.selectionSupport = selectionSupport;
        }

        /// <summary>
        /// Gets a value indicating whether Tinnitus is supported.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        ///   <c>true</c> if Tinnitus is supported; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTinnitusSupported(string sessionId)
        {
            return this.tinnitusManager.Value.IsTinnitusSupported(sessionId);
        }

        /// <summary>
        /// Gets a value indicating whether Tinnitus is supported.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="slot">The slot.</param>
        /// <returns><c>true</c> if Tinnitus is supported on the <paramref name="slot" />; otherwise, <c>false</c>.</returns>
        public bool IsTinnitusSupportedOnProgram(string sessionId, ProgramSlot slot)
        {
            return this.tinnitusManager.Value.IsTinnitusSupportedInProgram(sessionId, slot);
        }

        /// <summary>
        /// Determines whether tinnitus is supported in the active program.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns><c>true</c> if Tinnitus is supported on the active program; otherwise, <c>false</c>.</returns>
        public bool IsTinnitusSupportedOnActiveProgram(string sessionId)
        {
            var programSlot = this.programManager.Value.GetActiveProgram(sessionId);
            return this.IsTinnitusSupportedOnProgram(sessionId, programSlot);
        }

        /// <summary>
        /// Determines whether tinnitus's "Maximum doses per 24 hours" parameter is read only.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is tinnitus FSVM read only]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTinnitusFSVMReadOnly()
        {
            return this.tinnitusManager.Value.IsTinnitusFSVMReadOnly();
        }

        /// <summary>
        /// Gets a value indicating whether TinnitusReadOnly.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        ///   <c>true</c> if IsTinnitusReadOnly; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTinnitusReadOnly(string sessionId)
        {
            return this.tinnitusManager.Value.IsTinnitusReadOnly(sessionId);
        }

        /// <summary>
        /// Gets if tinnitus is configurable.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if Tinnitus is configurable; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTinnitusConfigurable()
        {
            return this.tinnitusManager.Value.IsTinnitusConfigurable();
        }

        /// <summary>
        /// Determines whether tinnitus is on in any program.
        /// Always check first if tinnitus is supported.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        ///   <c>true</c> if tinnitus is on; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTinnitusOn(string sessionId)
        {
            return this.tinnitusManager.Value.IsTinnitusOn(sessionId);
        }

        /// <summary>
        /// Determines whether tinnitus is on for the given program slot.
        /// Always check first if tinnitus is supported.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="slot">The slot.</param>
        /// <returns>
        ///   <c>true</c> if tinnitus is on for this program; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTinnitusOn(string sessionId, ProgramSlot slot)
        {
            var tinnitusSupported = this.tinnitusManager.Value.IsTinnitusSupportedInProgram(sessionId, slot);
            if (!tinnitusSupported)
            {
                return false;
            }

            var trimmerPath = TrimmerPath.CreateBinaural(SystemPart.Fitting, slot, "Tinnitus", "TinnitusOnOff");
            var tinnitusOnOffPaths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, trimmerPath);
            var tinnitusOnOffTrimmer = this.trimmerManager.Value.GetTrimmers(sessionId, tinnitusOnOffPaths).FirstOrDefault();
            // A read-only on/off trimmer still counts as on when its value is "On". A missing
            // trimmer counts as off.
            return tinnitusOnOffTrimmer != null && tinnitusOnOffTrimmer.Value == "On";
        }

        /// <summary>
        /// Determines whether microphone is muted in any active tinnitus program.
        /// Always check first if tinnitus is supported and on.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        /// <c>true</c> if microphone is muted; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTinnitusMuted(string sessionId)
        {
            // The manager is asked about muting only when tinnitus is on in some program.
            return this.IsTinnitusOn(sessionId) && this.tinnitusManager.Value.IsTinnitusMuted(sessionId);
        }

        /// <summary>
        /// Determines whether microphone is muted in the given tinnitus program.
        /// Always check first if tinnitus is supported and on.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="slot">The slot</param>
        /// <returns>
        /// <c>true</c> if microphone is muted in this program; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMicrophoneMuted(string sessionId, ProgramSlot slot)
        {
            if (this.IsTinnitusOn(sessionId, slot))
            {
                var muteMicrophonePath = TrimmerPath.CreateBinaural(SystemPart.Fitting, slot, "Tinnitus", "MuteMicrophone");
                var tinnitusMuteMicPaths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, muteMicrophonePath);
                var muted = this.trimmerManager.Value.GetTrimmers(sessionId, tinnitusMuteMicPaths).FirstOrDefault();
                // A missing mute trimmer gives null, which is not "On", so the result is false.
                return muted?.Value == "On";
            }

            return false;
        }

        /// <summary>
        /// Determines whether microphone is muted in any active tinnitus program.
        /// Always check first if tinnitus is supported and on.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        /// <c>true</c> if microphone is muted; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMicrophoneMutedInAnyProgram(string sessionId)
        {
            if (this.IsTinnitusOn(sessionId))
            {
                var muteMicrophonePath = TrimmerPath.CreateBinaural(SystemPart.Fitting, trimmerName: "MuteMicrophone");
                var tinnitusMuteMicPaths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, muteMicrophonePath);
                // No program is given, so every program's mute trimmer is matched. One "On" is
                // enough.
                return this.trimmerManager.Value.GetTrimmers(sessionId, tinnitusMuteMicPaths).Any(t => t.Value == "On");
            }

            return false;
        }

        /// <summary>
        /// Gets the active tinnitus program slots where tinnitus is supported.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        /// Programs where tinnitus is supported and enabled.
        /// </returns>
        public IEnumerable<ProgramSlot> GetActiveTinnitusProgramSlots(string sessionId)
        {
            // This returns slots whose on/off trimmer is "On" and whose program supports tinnitus,
            // in ascending enum order.
            return GetTinnitusProgramSlots(sessionId, tinnitusTrimmerValue: "On")
                .Where(slot => this.tinnitusManager.Value.IsTinnitusSupportedInProgram(sessionId, slot))
                .OrderBy(x => x);
        }

        /// <summary>
        /// Gets the tinnitus active program slots where tinnitus is supported.
        /// </summary>
        /// <param name="sessionId">The fitting session id.</param>
        /// <param name="tinnitusTrimmerValue">The tinnitus on off value.</param>
        /// <returns>
        /// Programs where tinnitus is supported and enabled.
        /// </returns>
        private IEnumerable<ProgramSlot> GetTinnitusProgramSlots(string sessionId, string tinnitusTrimmerValue)
        {
            // When tinnitus is unsupported, this list is returned empty.
            var activeTinnitusProgramSlots = new List<ProgramSlot>();
            if (this.IsTinnitusSupported(sessionId))
            {
                // The program part is omitted, so one query returns the on/off trimmer of every
                // program.
                var trimmerPath = TrimmerPath.CreateBinaural(SystemPart.Fitting, trimmerName: "TinnitusOnOff");
                var tinnitusOnOffPaths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, trimmerPath);
                var tinnitusTrimmers = this.trimmerManager.Value.GetTrimmers(sessionId, tinnitusOnOffPaths);

                // The slot is recovered from each trimmer's path, so the same slot can appear more
                // than once if several trimmers for it match.
                activeTinnitusProgramSlots.AddRange(
                    tinnitusTrimmers.Where(t => t.Value == tinnitusTrimmerValue)
                    .Select(trimmer => ProgramManagerHelper.ToProgramSlot(TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Program))));
            }

            return activeTinnitusProgramSlots;
        }

        public IEnumerable<ProgramSlot> GetDeactivatedTinnitusProgramSlots(string sessionId)
        {
            if (!this.IsTinnitusSupported(sessionId))
            {
                return Enumerable.Empty<ProgramSlot>();
            }

            var result = new List<ProgramSlot>();

            var programConfiguration = this.programManager.Value.GetCurrentConfiguration(sessionId);
            var numberOfPrograms = 0;

            // The program count is the larger of the two sides. A side with no programs counts as
            // 0. For example, left 3 and right 4 gives 4, so P1 to P4 are checked.
            if (programConfiguration.Left?.Programs != null)
            {
                numberOfPrograms = programConfiguration.Left.Programs.Length;
            }

            if (programConfiguration.Right?.Programs != null)
            {
                numberOfPrograms = Math.Max(numberOfPrograms, programConfiguration.Right.Programs.Length);
            }

            var tinnitusActiveSlots = this.GetTinnitusProgramSlots(sessionId, "On").ToArray();

            for (var i = 0; i < numberOfPrograms; i++)
            {
                // The loop index maps to allSlots in order, so program 0 is P1.
                var programSlot = this.allSlots[i];

                // A slot is listed when its program does not support tinnitus or its tinnitus is
                // not "On".
                if (
                    !this.tinnitusManager.Value.IsTinnitusSupportedInProgram(sessionId, programSlot)
                    || !tinnitusActiveSlots.Contains(programSlot))
                {
                    result.Add(programSlot);
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether the safety level is exceeded on any program.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="atMaxVolumeControl">if set to <c>true</c> [volume control is at max value].</param>
        /// <returns>
        ///   <c>true</c> if [is safety level exceeded] on any program; otherwise, <c>false</c>.
        /// </returns>
        public Sideable<bool> IsSafetyLevelExceededOnAnyProgramSideable(string sessionId, bool atMaxVolumeControl)
        {
            // Both sides start false and stay false when there are no active tinnitus slots. Each
            // side is ORed across all active programs.
            var result = new Sideable<bool>();
            foreach (var programSlot in this.GetActiveTinnitusProgramSlots(sessionId))
            {
                var safetyLevel = this.tinnitusManager.Value.IsSafetyLevelExceeded(sessionId, programSlot, atMaxVolumeControl);
                result.Left = result.Left || safetyLevel.Left;
                result.Right = result.Right || safetyLevel.Right;
            }

            return result;
        }

        public bool IsSafetyLevelExceededOnAnyProgram(string sessionId, bool atMaxVolumeControl)
        {
            var activeTinnitusProgramSlots = this.GetActiveTinnitusProgramSlots(sessionId);
            var result = false;

            foreach (var programSlot in activeTinnitusProgramSlots)
            {
                var safetyLevel = this.tinnitusManager.Value.IsSafetyLevelExceeded(sessionId, programSlot, atMaxVolumeControl);
                result = result || safetyLevel.Left || safetyLevel.Right;
                // Evaluation stops at the first program where either side exceeds the safety
                // level.
                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Microphone volume control can be locked for any program(s) where the sum of background noise volume (speech maskers, nature sounds or pink noise)
        /// and the microphone volume parameter limit value exceeds the tinnitus "Volume control" max value.
        /// </summary>
        /// <param name="sessionId">The fitting session id.</param>
        /// <returns>The program slots where microhone volume control is locked.</returns>
        public IEnumerable<ProgramSlot> MicrophoneVolumeControlPrograms(string sessionId)
        {
            var result = new List<ProgramSlot>();

            var programConfiguration = this.programManager.Value.GetCurrentConfiguration(sessionId);
            var numberOfPrograms = 0;

            if (programConfiguration.Left?.Programs != null)
            {
                numberOfPrograms = programConfiguration.Left.Programs.Length;
            }

            if (programConfiguration.Right?.Programs != null)
            {
                numberOfPrograms = Math.Max(numberOfPrograms, programConfiguration.Right.Programs.Length);
            }

            var tinnitusActiveSlots = this.GetTinnitusProgramSlots(sessionId, "On").ToArray();
            // This is read once for all programs, because the volume-control trimmer is per side,
            // not per program.
            var volumeControl = this.GetTinnitusVolumeControl(sessionId);
            for (var i = 0; i < numberOfPrograms; i++)
            {
                var programSlot = this.allSlots[i];

                // && binds tighter than ||. A slot is listed when tinnitus is unsupported there,
                // is not "On", or the tinnitus volume control is disabled on both sides. For
                // example, with left "Enable" and right disabled, only the first two conditions
                // can list a slot.
                if (!this.tinnitusManager.Value.IsTinnitusSupportedInProgram(sessionId, programSlot)
                    || !tinnitusActiveSlots.Contains(programSlot)
                    || !volumeControl.Left && !volumeControl.Right)
                {
                    result.Add(programSlot);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets program slot to tinnitus sound name map.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        /// A map of program slots to tinnitus sound names.
        /// </returns>
        public IDictionary<ProgramSlot, string> GetProgramSlotToTinnitusSoundNameMap(string sessionId)
        {
            // With tinnitus unsupported, callers get an empty map rather than one with null
            // values.
            if (!this.IsTinnitusSupported(sessionId))
            {
                return new Dictionary<ProgramSlot, string>();
            }

            var trimmerPath = TrimmerPath.CreateBinaural(SystemPart.Fitting, trimmerName: "NoiseType");
            var tinnitusOnOffPaths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, trimmerPath);
            var tinnitusSetting = this.trimmerManager.Value.GetTrimmers(sessionId, tinnitusOnOffPaths);

            // The keys are always P1 to P4, whatever the device has. A slot with no NoiseType
            // trimmer maps to null. SingleOrDefault throws if two trimmers carry the same program
            // part. The match relies on the path's program part being spelled as the locators write the slot.
            return this.allSlots.ToDictionary(s => s, s => tinnitusSetting.SingleOrDefault(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.Program) == s.ToLocatorName())?.Value);
        }

        public Sideable<bool> GetVolumeControlStatus(string sessionId)
        {
            var paths = new List<string>();
            // Only the sides currently available in the selection are queried. A side that is not
            // available keeps its default in the result.
            foreach (var strictSide in this.selectionSupport.Value.AvailableSides)
            {
                paths.Add(TrimmerPath.Create(SystemPart.Processor, strictSide, "LocalControl", "TinnitusVolumeControlOnOff"));
            }

            var trimmers = this.trimmerManager.Value.GetTrimmers(sessionId, paths.ToArray());

            var result = new Sideable<bool>();
            foreach (var trimmer in trimmers)
            {
                var side = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Side);
                // Enum.Parse throws if the side part of the path is not a StrictSide name.
                var parsedSide = (StrictSide)Enum.Parse(typeof(StrictSide), side);
                // Only "Enable" counts as on. Any other value sets the side to false.
                result.Assign(parsedSide, trimmer.Value == "Enable");
            }

            return result;
        }

        /// <summary>
        /// Gets the tinnitus wearing times.
        /// </summary>
        /// <param name="sessionId">The fitting session id.</param>
        /// <returns>List of <see cref="TinnitusWearingTimes" />.</returns>
        public IEnumerable<TinnitusWearingTimes> GetWearingTimes(string sessionId)
        {
            var result = new List<TinnitusWearingTimes>();

            var tinnitusWearingTimePaths = new List<string>();
            // The program part is left null, so the query matches the wearing-time trimmers of
            // every program on each side.
            foreach (var strictSide in new[] { StrictSide.Right, StrictSide.Left })
            {
                tinnitusWearingTimePaths.AddRange(
                    this.trimmerManager.Value.QueryTrimmerPaths(
                        sessionId,
                        TrimmerPath.Create(SystemPart.Processor, strictSide, null, "Tinnitus", "MaxWearingTime")));

                tinnitusWearingTimePaths.AddRange(
                    this.trimmerManager.Value.QueryTrimmerPaths(
                        sessionId,
                        TrimmerPath.Create(SystemPart.Processor, strictSide, null, "Tinnitus", "MaxWearingTimeMaxVC")));
            }

            var tinnitusWearingTimeParameters = this.trimmerManager.Value.GetMatrixTrimmers(sessionId, tinnitusWearingTimePaths.ToArray());

            var activeTinnitusProgramSlots = this.GetActiveTinnitusProgramSlots(sessionId).ToArray();

            foreach (var tinnitusWearingTimeParameter in tinnitusWearingTimeParameters)
            {
                var path = tinnitusWearingTimeParameter.Path;
                var programSlot = ProgramManagerHelper.ToProgramSlot(TrimmerPath.GetPart(path, TrimmerPathKey.Program));

                // Parameters of slots where tinnitus is off or unsupported are dropped. The result
                // is empty when no tinnitus program is active.
                if (activeTinnitusProgramSlots.Contains(programSlot))
                {
                    // There is one entry per program slot. The right and left values, and both
                    // trimmer names, for the same slot are merged into it, so up to four reads
                    // land in a single entry.
                    var programWearingTime = result.FirstOrDefault(e => e.ProgramSlot == programSlot);
                    if (programWearingTime == null)
                    {
                        programWearingTime = new TinnitusWearingTimes(programSlot);
                        result.Add(programWearingTime);
                    }

                    var rightSided = TrimmerPath.GetPart(path, TrimmerPathKey.Side) == StrictSide.Right.ToString();
                    // A trimmer named "MaxWearingTime" fills DefaultHours. Any other name matched
                    // here (only "MaxWearingTimeMaxVC" is queried) fills MaximumHours.
                    var time = TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerName) == "MaxWearingTime" ? programWearingTime.DefaultHours : programWearingTime.MaximumHours;
                    if (rightSided)
                    {
                        // Only the first cell of the matrix value is read. Any other cells of the
                        // wearing-time matrix are ignored.
                        time.Right = tinnitusWearingTimeParameter.Value[0][0];
                    }
                    else
                    {
                        time.Left = tinnitusWearingTimeParameter.Value[0][0];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Performs the mandatory tinnitus adjustment as described in SP2-28003.
        /// </summary>
        /// <param name="sessionId">The fitting session id.</param>
        public void PerformMandatoryTinnitusAdjustment(string sessionId)
        {
            this.tinnitusManager.Value.PerformMandatoryTinnitusAdjustment(sessionId);
        }

        private string[] NatureNoiseTypes(string fittingSessionId)
        {
            // The list is fetched once, with the session id of the first call. Later calls reuse
            // it for any session.
            if (this.natureNoiseTypes == null)
            {
                this.natureNoiseTypes = this.tinnitusManager.Value.GetNatureSounds(fittingSessionId);
            }

            return this.natureNoiseTypes;
        }

        public bool IsNatureSoundSelected(string fittingSessionId)
        {
            var tinnitusBuilder = TrimmerPath.CreateBinaural(SystemPart.Fitting, ProgramSlot.Common, trimmerName: "NoiseType");
            var path = this.trimmerManager.Value.QueryTrimmerPaths(fittingSessionId, tinnitusBuilder);
            var trimmerTinnitus = this.trimmerManager.Value.GetTrimmers(fittingSessionId, path).FirstOrDefault();
            // This is false when there is no common-program NoiseType trimmer, or when its value
            // is not one of the nature sounds.
            return trimmerTinnitus != null && this.NatureNoiseTypes(fittingSessionId).Contains(trimmerTinnitus.Value);
        }

        private Sideable<bool> GetTinnitusVolumeControl(string sessionId)
        {
            var result = new Sideable<bool>();

            // When tinnitus is unsupported, both sides stay false.
            if (this.IsTinnitusSupported(sessionId))
            {
                const string LocalControl = "LocalControl";
                const string TinnitusVolumeControlOnOff = "TinnitusVolumeControlOnOff";
                // With the side left null, both sides are queried. Trimmers whose side part is
                // neither Left nor Right are ignored below.
                var paths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, TrimmerPath.Create(SystemPart.Processor, null, LocalControl, TinnitusVolumeControlOnOff));

                var trimmers = this.trimmerManager.Value.GetTrimmers(sessionId, paths);
                foreach (var trimmer in trimmers)
                {
                    var side = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Side);
                    var option = trimmer.Value == "Enable";

                    if (side == StrictSide.Left.ToString())
                    {
                        result.Assign(StrictSide.Left, option);
                    }
                    else if (side == StrictSide.Right.ToString())
                    {
                        result.Assign(StrictSide.Right, option);
                    }
                }
            }

            return result;
        }

        public bool IsTinnitusVolumeChangedForActiveProgram(TrimmerChangedEvent e)
        {
            var activeProgramSlot = this.programManager.Value.GetActiveProgram(e.FittingSessionId);

            // This is true when any changed path is the Tinnitus "OverallVolume" trimmer of the
            // active program. The program part is compared as the slot's enum name.
            return e.TrimmerPath.Where(p => TrimmerPath.GetPart(p, TrimmerPathKey.TrimmerId) == "Tinnitus" && TrimmerPath.GetPart(p, TrimmerPathKey.Program) == activeProgramSlot.ToLocatorName() && TrimmerPath.GetPart(p, TrimmerPathKey.TrimmerName) == "OverallVolume").Any();
        }

    }

    /// <summary>
    /// This holds the default and maximum wearing hours of one program slot, per side, as filled by
    /// GetWearingTimes.
    /// </summary>
    public class TinnitusWearingTimes
    {
        public TinnitusWearingTimes(ProgramSlot programSlot)
        {
            this.ProgramSlot = programSlot;
            // Both start with default side values. A side with no matching trimmer keeps that
            // default.
            this.DefaultHours = new Sideable<double>();
            this.MaximumHours = new Sideable<double>();
        }

        /// <summary>
        /// Gets the ProgramSlot.
        /// </summary>
        /// <value>
        /// The ProgramSlot.
        /// </value>
        public ProgramSlot ProgramSlot { get; }

        /// <summary>
        /// Gets the default value of "Recommended doses in 24 hours".
        /// </summary>
        /// <value>
        /// The default hours.
        /// </value>
        public Sideable<double> DefaultHours { get; }

        /// <summary>
        /// Gets the maximum value of "Maximum doses in 24 hours".
        /// </summary>
        /// <value>
        /// The maximum hours.
        /// </value>
        public Sideable<double> MaximumHours { get; }
    }
}
