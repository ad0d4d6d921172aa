namespace Galmeria.Phoenix.BusinessLogic.ReprescribeManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.BusinessLogic.EventBroker;
	using Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
	using Galmeria.Phoenix.BusinessLogic.SessionStorage;
	using Galmeria.Phoenix.Composition;
	using global::Phoenix.Serialize;

	/// <summary>
	/// The represcribe manager of the business logic: a single shared instance serves all sessions. The session is taken from
	/// session storage for write, the represcribe engine represcribes a copy of it, the represcribed session replaces the
	/// stored one and is committed; the completed represcription (and changed tinnitus shaping levels) is reported.
	/// </summary>
	[Export(typeof(IReprescribeManager), IsSingleton = true)]
	public sealed class ReprescribeManager : IReprescribeManager, ILoggable
	{
		private readonly Lazy<ISessionStorage> sessionStorage;
		private readonly Lazy<IReprescribeEngine> represcribeEngine;
		private readonly IFittingEngineEventBroker callback;

		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public ReprescribeManager(Lazy<ISessionStorage> sessionStorage,
			Lazy<IReprescribeEngine> represcribeEngine,
			[Instance(IsOptional = true)] IFittingEngineEventBroker callback = null,
			[Instance(IsOptional = true)] ILogging<ReprescribeManager> logging = null)
		{
			this.sessionStorage = sessionStorage;
			this.represcribeEngine = represcribeEngine;
			this.callback = callback;
			this.Logging = logging;
		}

		/// <summary>
		/// All programs of the sides (the engine's "no program selection").
		/// </summary>
		public void Represcribe(string fittingSessionId, ReprescriptionCause represcriptionCause, StrictSide[] sides, ReprescriptionOptions options)
		{
			Write(fittingSessionId, nameof(Represcribe), represcriptionCause,
				session => new[] { this.represcribeEngine.Value.Represcribe(session, represcriptionCause, sides, null, options ?? new ReprescriptionOptions()) });
		}

		/// <summary>
		/// Each side with its own programs; the sides are represcribed one after the other on the same session.
		/// </summary>
		public void ReprescribePrograms(string fittingSessionId, ReprescriptionCause represcriptionCause, Sideable<ProgramSlot[]> programs, ReprescriptionOptions options)
		{
			Write(fittingSessionId, nameof(ReprescribePrograms), represcriptionCause,
				session => RepresribeSides(session, represcriptionCause, programs?.StrictSides().ToArray() ?? Array.Empty<StrictSide>(), programs, _ => options));
		}

		/// <summary>
		/// Based on P1: the engine carries P1's fine-tuning over to the programs in the stored session. Otherwise the programs
		/// of each side are prescribed anew (as for a changed program) with the side's options.
		/// </summary>
		public void ReprescribeGainForProgramSlots(string fittingSessionId, StrictSide[] sides, Sideable<ProgramSlot[]> programSlots,
			Sideable<ReprescriptionOptions> options, bool isReprescriptionBasedOnP1)
		{
			StrictSide[] requested = (sides ?? Array.Empty<StrictSide>()).Where(side => programSlots?.HasSide(side) == true).ToArray();
			if (isReprescriptionBasedOnP1)
			{
				var slots = new Sideable<ProgramSlot[]>();
				foreach (StrictSide side in requested)
				{
					slots.Assign(side, programSlots.Value(side));
				}

				Write(fittingSessionId, nameof(ReprescribeGainForProgramSlots), ReprescriptionCause.ProgramChanged, session =>
				{
					StrictSide[] changed = this.represcribeEngine.Value.TransferAdjustedGainFromP1(session, slots);
					if (changed.Length == 0)
					{
						return Array.Empty<ReprescriptionResult>();
					}

					var programs = new Sideable<ProgramSlot[]>();
					foreach (StrictSide side in changed)
					{
						programs.Assign(side, slots.Value(side));
					}

					return new[]
					{
						new ReprescriptionResult
						{
							ReprescribedSession = session,
							CompletedResult = new ReprescriptionCompletedResult { Cause = ReprescriptionCause.ProgramChanged, ReprescribedPrograms = programs },
						},
					};
				});
				return;
			}

			Write(fittingSessionId, nameof(ReprescribeGainForProgramSlots), ReprescriptionCause.ProgramChanged,
				session => RepresribeSides(session, ReprescriptionCause.ProgramChanged, requested, programSlots,
					side => options != null && options.HasSide(side) ? options.Value(side) : null));
		}

		private IEnumerable<ReprescriptionResult> RepresribeSides(SessionData session, ReprescriptionCause represcriptionCause, StrictSide[] sides,
			Sideable<ProgramSlot[]> programs, Func<StrictSide, ReprescriptionOptions> options)
		{
			var results = new List<ReprescriptionResult>();
			foreach (StrictSide side in sides)
			{
				ReprescriptionResult result = this.represcribeEngine.Value.Represcribe(session, represcriptionCause, new[] { side },
					programs.Value(side), options(side) ?? new ReprescriptionOptions());
				results.Add(result);
				// The next side is represcribed on the session this side left.
				session = result.ReprescribedSession ?? session;
			}

			return results;
		}

		/// <summary>
		/// Opens the session for write, lets the action represcribe it and commits the last represcribed session; reports the
		/// represcribed programs of all results as one completed represcription.
		/// </summary>
		private void Write(string fittingSessionId, string operation, ReprescriptionCause represcriptionCause,
			Func<SessionData, IEnumerable<ReprescriptionResult>> represcribe)
		{
			if (!this.sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction transaction))
			{
				this.Log().Error("{0}: session data for fittingSessionId:<{1}> can not be written", operation, fittingSessionId);
				return;
			}

			var completed = new ReprescriptionCompletedResult { Cause = represcriptionCause };
			var shapingLevelChanged = new List<StrictSide>();
			using (transaction)
			{
				SessionData represcribed = null;
				foreach (ReprescriptionResult result in represcribe(transaction.Session).ToArray())
				{
					if (result?.ReprescribedSession == null)
					{
						continue;
					}

					represcribed = result.ReprescribedSession;
					Sideable<ProgramSlot[]> programs = result.CompletedResult?.ReprescribedPrograms;
					foreach (StrictSide side in programs?.StrictSides() ?? Enumerable.Empty<StrictSide>())
					{
						completed.ReprescribedPrograms ??= new Sideable<ProgramSlot[]>();
						completed.ReprescribedPrograms.Assign(side, programs.Value(side));
					}

					shapingLevelChanged.AddRange(result.TinnitusShapingLevelChangedOnValidation?.SidesWhere(changed => changed) ?? Enumerable.Empty<StrictSide>());
				}

				if (represcribed == null)
				{
					this.Log().Info("{0}: nothing represcribed for fittingSessionId:<{1}>, cause {2}", operation, fittingSessionId, represcriptionCause);
					return;
				}

				represcribed.IsSaved = false;
				transaction.Session = represcribed;
				transaction.Commit();
			}

			this.callback?.ReprescriptionCompleted(fittingSessionId, completed.ToXmlString());
			StrictSide[] changedSides = shapingLevelChanged.Distinct().ToArray();
			if (changedSides.Any())
			{
				this.callback?.TinnitusShapingLevelChangedOnValidation(fittingSessionId, changedSides);
			}
		}
	}
}
