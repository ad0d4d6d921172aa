namespace Galmeria.Phoenix.BusinessLogic.TinnitusManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.BusinessLogic.EventBroker;
	using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
	using Galmeria.Phoenix.BusinessLogic.SessionStorage;
	using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
	using Galmeria.Phoenix.Composition;
	using Syrora.MpConfig;

	/// <summary>
	/// The tinnitus manager of the business logic: a single shared instance serves all sessions; the session is read from
	/// session storage and the tinnitus engine answers from it. Support comes from the instruments' variability
	/// (FVM.TinnitusTreatment, FVM.TinnitusReliefSounds), the on state from the sound generator registers, and the mute
	/// state from the medium connection (the hardware abstraction's utility facade sets it and reports the change).
	/// </summary>
	[Export(typeof(ITinnitusManager), IsSingleton = true)]
	public sealed class TinnitusManager : ITinnitusManager, ILoggable
	{
		private const string FvmTinnitus = "FVM.TinnitusTreatment";
		private const string FvmTinnitusAvailable = "FVM.TinnitusTreatment.Available";
		private const string FvmReliefSounds = "FVM.TinnitusReliefSounds";
		private const string ShapedToAudiogram = "ShapedToAudiogram";
		private const string NatureSoundPrefix = "Ocean";

		/// <summary>
		/// The engine's full-day limit: the stimulus may be worn all day (24 hours) below the safety level.
		/// </summary>
		private const double FullDayHours = 24;

		private readonly Lazy<ISessionStorage> sessionStorage;
		private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
		private readonly Lazy<ITinnitusEngine> tinnitusEngine;
		private readonly Lazy<IQueryVariabilityModel> variabilityModel;
		private readonly Lazy<IUtilityManagerFacade> utilityManagerFacade;
		private readonly IFittingEngineEventBroker callback;

		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public TinnitusManager(Lazy<ISessionStorage> sessionStorage,
			Lazy<IMediumConnectionStorage> mediumConnectionStorage,
			Lazy<ITinnitusEngine> tinnitusEngine,
			Lazy<IQueryVariabilityModel> variabilityModel,
			Lazy<IUtilityManagerFacade> utilityManagerFacade,
			[Instance(IsOptional = true)] IFittingEngineEventBroker callback = null,
			[Instance(IsOptional = true)] ILogging<TinnitusManager> logging = null)
		{
			this.sessionStorage = sessionStorage;
			this.mediumConnectionStorage = mediumConnectionStorage;
			this.tinnitusEngine = tinnitusEngine;
			this.variabilityModel = variabilityModel;
			this.utilityManagerFacade = utilityManagerFacade;
			this.callback = callback;
			this.Logging = logging;
		}

		/// <summary>
		/// Supported when every selected instrument has tinnitus treatment: with one side only, the binaural validation turns
		/// tinnitus off (detect/connect's TinnitusInBinauralSettings).
		/// </summary>
		public bool IsTinnitusSupported(string fittingSessionId)
		{
			SessionData session = Read(fittingSessionId, nameof(IsTinnitusSupported));
			StrictSide[] sides = SelectedSides(session);
			return sides.Length > 0 && sides.All(side => Supports(session, side));
		}

		public bool IsTinnitusConfigurable() => this.tinnitusEngine.Value.IsTinnitusConfigurable();

		public bool IsTinnitusReadOnly(string fittingSessionId) =>
			Read(fittingSessionId, nameof(IsTinnitusReadOnly)) != null && this.tinnitusEngine.Value.IsTinnitusReadOnly();

		/// <summary>
		/// On when the sound generator is on in any program of any side.
		/// </summary>
		public bool IsTinnitusOn(string fittingSessionId)
		{
			SessionData session = Read(fittingSessionId, nameof(IsTinnitusOn));
			Sideable<HIProdRegs> prodRegs = session?.HISystemConfiguration?.HIProdRegs;
			return prodRegs != null && prodRegs.AsEnumerable().Any(p => p != null && this.tinnitusEngine.Value.IsTinnitusEnabledForAnyProgram(p));
		}

		/// <summary>
		/// The instruments set and report the state per side (utility facade); the medium connection keeps it.
		/// </summary>
		public void SetTinnitusMutedState(string fittingSessionId, bool muted)
		{
			if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession mediumConnection))
			{
				this.Log().Warn("SetTinnitusMutedState: no medium connection for fittingSessionId:<{0}>", fittingSessionId);
				return;
			}

			foreach (StrictSide side in ConnectedSides(mediumConnection))
			{
				this.utilityManagerFacade.Value.SetTinnitusMuted(mediumConnection, side, muted);
			}
		}

		public bool IsTinnitusMuted(string fittingSessionId)
		{
			if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession mediumConnection))
			{
				return false;
			}

			return ConnectedSides(mediumConnection).Any(side => mediumConnection.ConnectionState.Value(side).IsTinnitusMuted);
		}

		/// <summary>
		/// Supported in a program when tinnitus is supported and every side's program template in that slot allows it.
		/// </summary>
		public bool IsTinnitusSupportedInProgram(string fittingSessionId, ProgramSlot programSlot)
		{
			SessionData session = Read(fittingSessionId, nameof(IsTinnitusSupportedInProgram));
			StrictSide[] sides = SelectedSides(session);
			return sides.Length > 0 && sides.All(side => Supports(session, side) && SupportsProgram(session, side, programSlot));
		}

		public bool IsTinnitusSupportedOnSide(string fittingSessionId, StrictSide side)
		{
			SessionData session = Read(fittingSessionId, nameof(IsTinnitusSupportedOnSide));
			return SelectedSides(session).Contains(side) && Supports(session, side);
		}

		public bool DoesAnyInstrumentSupportTinnitus(string fittingSessionId)
		{
			SessionData session = Read(fittingSessionId, nameof(DoesAnyInstrumentSupportTinnitus));
			return SelectedSides(session).Any(side => Supports(session, side));
		}

		/// <summary>
		/// Exceeded on a side when the engine limits the program's wearing time to less than a full day.
		/// </summary>
		public Sideable<bool> IsSafetyLevelExceeded(string fittingSessionId, ProgramSlot programSlot, bool atMaxVolumeControl = false)
		{
			var result = new Sideable<bool>();
			SessionData session = Read(fittingSessionId, nameof(IsSafetyLevelExceeded));
			foreach (StrictSide side in SelectedSides(session).Where(side => Supports(session, side) && SupportsProgram(session, side, programSlot)))
			{
				result.Assign(side, this.tinnitusEngine.Value.GetMaxWearingTime(session, side, programSlot, atMaxVolumeControl) < FullDayHours);
			}

			return result;
		}

		public bool IsTinnitusFSVMReadOnly() => this.tinnitusEngine.Value.IsTinnitusReadOnly();

		/// <summary>
		/// The engine's corrections are stored with the session; changed shaping levels are reported per side.
		/// </summary>
		public void PerformMandatoryTinnitusAdjustment(string fittingSessionId)
		{
			if (!this.sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction transaction))
			{
				this.Log().Error("Session data for fittingSessionId:<{0}> can not be written", fittingSessionId);
				return;
			}

			TinnitusValidationResult result;
			using (transaction)
			{
				result = this.tinnitusEngine.Value.PerformMandatoryAdjustment(transaction.Session, null);
				if (!result.SomethingChanged)
				{
					return;
				}

				transaction.Session.IsSaved = false;
				transaction.Commit();
			}

			StrictSide[] changedSides = result.ShapingLevelChanged.SidesWhere(changed => changed).ToArray();
			if (changedSides.Any())
			{
				this.callback?.TinnitusShapingLevelChangedOnValidation(fittingSessionId, changedSides);
			}
		}

		/// <summary>
		/// The ocean sounds (the noise type trimmer's Ocean1..3) all selected instruments offer.
		/// </summary>
		public string[] GetNatureSounds(string fittingSessionId) =>
			ReliefSounds(fittingSessionId, nameof(GetNatureSounds)).Where(IsNatureSound).ToArray();

		/// <summary>
		/// The broadband noises (the noise type trimmer's Shaped, White, Pink, Red) all selected instruments offer.
		/// </summary>
		public string[] GetBroadbandSounds(string fittingSessionId) =>
			ReliefSounds(fittingSessionId, nameof(GetBroadbandSounds)).Where(sound => !IsNatureSound(sound)).ToArray();

		private static bool IsNatureSound(string sound) => sound.StartsWith(NatureSoundPrefix, StringComparison.Ordinal);

		/// <summary>
		/// The relief-sound variants as the noise type trimmer names them (ShapedToAudiogram is its Shaped).
		/// </summary>
		private IEnumerable<string> ReliefSounds(string fittingSessionId, string operation)
		{
			SessionData session = Read(fittingSessionId, operation);
			StrictSide[] sides = SelectedSides(session);
			if (sides.Length == 0)
			{
				return Array.Empty<string>();
			}

			return sides
				.Select(side => (IEnumerable<string>)(this.variabilityModel.Value.GetVariants(
					session.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration(), FvmReliefSounds) ?? Array.Empty<string>()))
				.Aggregate((common, next) => common.Intersect(next))
				.Select(variant => variant.Substring(FvmReliefSounds.Length + 1))
				.Select(sound => sound == ShapedToAudiogram ? "Shaped" : sound)
				.ToList();
		}

		private bool Supports(SessionData session, StrictSide side)
		{
			HipcConfiguration instrument = session.InstrumentSelection.Value(side).InstrumentKey;
			return instrument != null && this.variabilityModel.Value.GetVariants(instrument.ToHearingDeviceConfiguration(), FvmTinnitus)?.Contains(FvmTinnitusAvailable) == true;
		}

		private bool SupportsProgram(SessionData session, StrictSide side, ProgramSlot programSlot)
		{
			ProgramId programId;
			try
			{
				programId = programSlot.ToProgramId();
			}
			catch (ArgumentOutOfRangeException)
			{
				return false;
			}

			InstrumentSelectionData instrument = session.InstrumentSelection.Value(side);
			ProgramSetup program = instrument.Programs?.ProgramSetups == null ? null : instrument.Programs[programId];
			return program != null && this.tinnitusEngine.Value.IsTinnitusSupportedByProgramTemplate(instrument.InstrumentKey, instrument.InstrumentGeneration, program.ProgramTemplate);
		}

		private static StrictSide[] SelectedSides(SessionData session) =>
			session?.InstrumentSelection == null ? Array.Empty<StrictSide>() : session.InstrumentSelection.StrictSides().ToArray();

		private static IEnumerable<StrictSide> ConnectedSides(MediumConnectionSession mediumConnection) =>
			mediumConnection.ConnectionState.StrictSides().Where(side => mediumConnection.ConnectionState.Value(side).ConnectionStatus == InstrumentConnectionStatus.MainCommunicationConnection);

		private SessionData Read(string fittingSessionId, string operation)
		{
			if (string.IsNullOrEmpty(fittingSessionId))
			{
				return null;
			}

			SessionData session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
			if (session == null)
			{
				this.Log().Error("{0}: Session data for fittingSessionId:<{1}> is null", operation, fittingSessionId);
			}

			return session;
		}
	}
}
