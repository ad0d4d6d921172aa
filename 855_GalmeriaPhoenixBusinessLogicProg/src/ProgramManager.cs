/*
 * Carries out program-slot operations on one fitting session at a time, by reading or opening the
 * session in storage and delegating to the program engine. Reads go through Read, which logs a
 * missing session and returns null; several readers turn that into false or an empty result.
 * Changes go through Write, which commits the session with IsSaved = false only when the change
 * returns true; the callers then raise an event on the optional event broker. Edit, Swap and Move
 * also forward any represcription cases the engine reports, once the write is over.
 */
namespace Galmeria.Phoenix.BusinessLogic.ProgramManager
{
	using System;
	using System.Linq;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.BusinessLogic.EventBroker;
	using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
	using Galmeria.Phoenix.BusinessLogic.SessionStorage;
	using Galmeria.Phoenix.Composition;
	using global::Phoenix.Serialize;

	/// <summary>
	/// The program manager of the business logic: a single shared instance serves all sessions; the session is read
	/// from session storage and the program engine answers from it. The application's cached layer wraps it through
	/// the "Implementation" export.
	/// </summary>
	[Export("Implementation", typeof(IProgramManager), IsSingleton = true)]
	public sealed class ProgramManager : IProgramManager, ILoggable
	{
		/// <summary>
		/// Lazy, like the next two fields: each is created at its first .Value, not when this
		/// singleton is built.
		/// </summary>
		private readonly Lazy<ISessionStorage> sessionStorage;
		private readonly Lazy<IProgramEngine> programEngine;
		private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
		/// <summary>
		/// Optional import: it is null when no broker is present, and every event below is then
		/// skipped through ?.
		/// </summary>
		private readonly IFittingEngineEventBroker callback;

		/// <summary>
		/// Set once from the optional constructor argument, so it may be null.
		/// </summary>
		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public ProgramManager(Lazy<ISessionStorage> sessionStorage,
			Lazy<IProgramEngine> programEngine,
			Lazy<IMediumConnectionStorage> mediumConnectionStorage,
			[Instance(IsOptional = true)] IFittingEngineEventBroker callback = null,
			[Instance(IsOptional = true)] ILogging<ProgramManager> logging = null)
		{
			this.sessionStorage = sessionStorage;
			this.programEngine = programEngine;
			this.mediumConnectionStorage = mediumConnectionStorage;
			this.callback = callback;
			this.Logging = logging;
		}

		/// <summary>
		/// The program slot that is active in the session (None when the session is not there).
		/// </summary>
		public ProgramSlot GetActiveProgram(string fittingSessionId)
		{
			SessionData session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
			// GetActiveProgram does its own read so that it can return ProgramSlot.None for a
			// missing session.
			if (session == null)
			{
				this.Log().Error("GetActiveProgram: Session data for fittingSessionId:<{0}> is null", fittingSessionId);
				return ProgramSlot.None;
			}

			return this.programEngine.Value.GetActiveProgram(session);
		}

		public void SetActiveProgram(string fittingSessionId, ProgramSlot slotId)
		{
			// The engine tells no refusal (a slot the instruments do not have): the slot is stored when it is active afterwards.
			if (Write(fittingSessionId, data => { this.programEngine.Value.SetActiveProgram(data, slotId); return this.programEngine.Value.GetActiveProgram(data) == slotId; }))
			{
				// Raised only after a committed write. A session that cannot be opened, or a slot
				// that is not active afterwards, means nothing is committed and nothing is raised.
				this.callback?.ActiveProgramChanged(fittingSessionId, slotId);
			}
		}

		/// <summary>
		/// No null guard here: Read logs a missing session, which then reaches the engine as null.
		/// </summary>
		public Sideable<InstrumentPrograms> GetCurrentConfiguration(string fittingSessionId) =>
			this.programEngine.Value.GetCurrentConfiguration(Read(fittingSessionId, nameof(GetCurrentConfiguration)));

		public ProgramConfig[] GetAvailablePrograms(string fittingSessionId) =>
			this.programEngine.Value.GetAvailablePrograms(Read(fittingSessionId, nameof(GetAvailablePrograms)));

		public bool GetProgramLinking(string fittingSessionId)
		{
			SessionData session = Read(fittingSessionId, nameof(GetProgramLinking));
			// A missing session reads as unlinked programs.
			return session != null && this.programEngine.Value.GetProgramLinking(session);
		}

		public void SetProgramLinking(string fittingSessionId, bool linkPrograms)
		{
			// The change always reports success, so every session that can be opened is committed
			// and the event is raised.
			if (Write(fittingSessionId, data => { this.programEngine.Value.SetProgramLinking(data, linkPrograms); return true; }))
			{
				this.callback?.ProgramLinkingChanged(fittingSessionId, linkPrograms);
			}
		}

		public SlotDescription[] GetSlotDescriptions(string fittingSessionId, bool standardProgramsOnly = false)
		{
			SessionData session = Read(fittingSessionId, nameof(GetSlotDescriptions));
			return session == null ? Array.Empty<SlotDescription>() : this.programEngine.Value.GetSlotDescriptions(session, standardProgramsOnly);
		}

		/// <summary>
		/// Label writes commit only when the engine returns true, and they raise
		/// ProgramLabelsUpdated rather than ProgramManagerStateChanged.
		/// </summary>
		public bool SetSlotDescriptions(string fittingSessionId, params SlotDescription[] slotDescriptions) =>
			WriteAndNotifyLabels(fittingSessionId, data => this.programEngine.Value.SetSlotDescriptions(data, slotDescriptions));

		public bool SetDefaultLabel(string fittingSessionId, string label) =>
			WriteAndNotifyLabels(fittingSessionId, data => this.programEngine.Value.SetDefaultLabel(data, label));

		public Sideable<SlotDescription[]> GetProgramLabelMismatch(string fittingSessionId, bool standardProgramsOnly)
		{
			SessionData session = Read(fittingSessionId, nameof(GetProgramLabelMismatch));
			return session == null ? new Sideable<SlotDescription[]>() : this.programEngine.Value.GetProgramLabelMismatch(session, standardProgramsOnly);
		}

		/// <summary>
		/// The change always reports success, so Add commits whenever the session opens; callers
		/// get no result.
		/// </summary>
		public void Add(string fittingSessionId, Sideable<SlotConfiguration> configuration, ProgramSlot baseProgram = ProgramSlot.None) =>
			WriteAndNotify(fittingSessionId, ProgramManagerOperation.Add, data => { this.programEngine.Value.Add(data, configuration, baseProgram); return true; });

		public bool Edit(string fittingSessionId, Sideable<SlotConfiguration> configuration, ProgramSlot slotId, ProgramSlot? baseProgram = null)
		{
			// Filled through the out parameter inside the change. It stays null when the session
			// cannot be opened, because the change never runs.
			ReprescriptionCases cases = null;
			bool edited = WriteAndNotify(fittingSessionId, ProgramManagerOperation.Edit,
				data => this.programEngine.Value.Edit(data, configuration, slotId, out cases, baseProgram));
			// Runs whatever the write returned: cases the engine set are forwarded even when the
			// change reported false and nothing was committed.
			SuggestReprescription(fittingSessionId, cases);
			return edited;
		}

		/// <summary>
		/// Copy, Delete and Move pass no operation, so their state-changed event carries null.
		/// </summary>
		public bool Copy(string fittingSessionId, ProgramSlot source, ProgramSlot destination) =>
			WriteAndNotify(fittingSessionId, null, data => this.programEngine.Value.Copy(data, source, destination));

		public bool Delete(string fittingSessionId, ProgramSlot slotId) =>
			WriteAndNotify(fittingSessionId, null, data => this.programEngine.Value.Delete(data, slotId));

		public bool Swap(string fittingSessionId, ProgramSlot source, ProgramSlot destination)
		{
			ReprescriptionCases cases = null;
			// The medium connection is looked up while the write transaction is open; it is null
			// when the session has none.
			bool swapped = WriteAndNotify(fittingSessionId, ProgramManagerOperation.Swap,
				data => this.programEngine.Value.Swap(data, source, destination, MediumConnection(fittingSessionId), out cases));
			SuggestReprescription(fittingSessionId, cases);
			return swapped;
		}

		public bool Move(string fittingSessionId, ProgramSlot source, ProgramSlot destination)
		{
			ReprescriptionCases cases = null;
			bool moved = WriteAndNotify(fittingSessionId, null,
				data => this.programEngine.Value.Move(data, source, destination, MediumConnection(fittingSessionId), out cases));
			SuggestReprescription(fittingSessionId, cases);
			return moved;
		}

		public bool CanCopy(string fittingSessionId, ProgramSlot source, ProgramSlot destination) =>
			Can(fittingSessionId, data => this.programEngine.Value.CanCopy(data, source, destination));

		public bool CanDelete(string fittingSessionId, ProgramSlot slotId) =>
			Can(fittingSessionId, data => this.programEngine.Value.CanDelete(data, slotId));

		public bool CanSwap(string fittingSessionId, ProgramSlot source, ProgramSlot destination) =>
			Can(fittingSessionId, data => this.programEngine.Value.CanSwap(data, source, destination));

		public bool CanMove(string fittingSessionId, ProgramSlot source, ProgramSlot destination) =>
			Can(fittingSessionId, data => this.programEngine.Value.CanMove(data, source, destination));

		/// <summary>
		/// Shared read for the members below: it returns the stored session or null, and logs the
		/// null with the calling operation's name.
		/// </summary>
		private SessionData Read(string fittingSessionId, string operation)
		{
			SessionData session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
			if (session == null)
			{
				this.Log().Error("{0}: Session data for fittingSessionId:<{1}> is null", operation, fittingSessionId);
			}

			return session;
		}

		/// <summary>
		/// Every Can* check is false for a missing session, without asking the engine.
		/// </summary>
		private bool Can(string fittingSessionId, Func<SessionData, bool> check)
		{
			SessionData session = Read(fittingSessionId, "Can");
			return session != null && check(session);
		}

		private MediumConnectionSession MediumConnection(string fittingSessionId) =>
			this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession mediumConnection) ? mediumConnection : null;

		/// <summary>
		/// Runs a change on the session; it is stored only when the change reports success.
		/// </summary>
		private bool Write(string fittingSessionId, Func<SessionData, bool> change)
		{
			// When the session cannot be opened for writing, the change is never invoked and the
			// caller sees false.
			if (!this.sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction transaction))
			{
				this.Log().Error("Session data for fittingSessionId:<{0}> can not be written", fittingSessionId);
				return false;
			}

			// The transaction is disposed on both exits, including the false return that skips
			// Commit.
			using (transaction)
			{
				if (!change(transaction.Session))
				{
					return false;
				}

				// Marked before Commit, so the committed session carries IsSaved = false.
				transaction.Session.IsSaved = false;
				transaction.Commit();
				return true;
			}
		}

		private bool WriteAndNotify(string fittingSessionId, ProgramManagerOperation? operation, Func<SessionData, bool> change)
		{
			if (!Write(fittingSessionId, change))
			{
				return false;
			}

			// Raised after the transaction is disposed, and only for committed changes.
			this.callback?.ProgramManagerStateChanged(fittingSessionId, operation);
			return true;
		}

		private bool WriteAndNotifyLabels(string fittingSessionId, Func<SessionData, bool> change)
		{
			if (!Write(fittingSessionId, change))
			{
				return false;
			}

			this.callback?.ProgramLabelsUpdated(fittingSessionId);
			return true;
		}

		private void SuggestReprescription(string fittingSessionId, ReprescriptionCases cases)
		{
			// Suggests only when at least one represcription exists; null cases or a null or empty
			// list raise nothing. The cases reach listeners as an XML string.
			if (cases?.Represcriptions?.Any() == true)
			{
				this.callback?.ReprescriptionSuggested(fittingSessionId, cases.ToXmlString());
			}
		}
	}
}
