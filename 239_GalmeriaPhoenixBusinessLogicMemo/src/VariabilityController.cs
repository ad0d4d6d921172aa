/*
 * Decides which data-logging memory sessions, tabs and features apply to a fitting session, based
 * on the instruments selected in session storage. FilterSessions works on each side separately. It
 * keeps the sessions whose instrument product model matches the fitted one and that have programs,
 * orders them newest first, then numbers them. GetTabSetup and AvailableFeatures start from fixed
 * or empty lists and add entries when the selected instruments pass generation and hardware
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
	[Export(typeof(IVariabilityController), IsSingleton = true)]
	internal class VariabilityController : IVariabilityController
	{
		private readonly ISessionStorage sessionStorage;
		private readonly IQueryHipcModel queryHipcModel;

		[ImportingConstructor]
		public VariabilityController(ISessionStorage sessionStorage, IQueryHipcModel queryHipcModel)
		{
			this.sessionStorage = sessionStorage;
			this.queryHipcModel = queryHipcModel;
		}

		public Sideable<MemorySession[]> FilterSessions(Sideable<MemorySession>[] memorySessions, string fittingSessionId)
		{
			// A missing storage or fitting session leaves instruments null, and the filter below
			// then matches no fitted product model.
			var instruments = sessionStorage?.GetSessionForRead(fittingSessionId)?.InstrumentSelection;
			var filteredSessions = new Sideable<MemorySession[]>();
			// Each side is filtered on its own, and a session with no value for a side is excluded
			// for that side only. Sessions are ordered by StartDate descending, with ties broken
			// by EndDate descending, so index 0 is the most recent.
			foreach(var side in new[] { StrictSide.Left, StrictSide.Right })
			{
				// ReSharper disable InconsistentNaming

				var sortedSessions = from memorySession in memorySessions
									 where memorySession.Value(side) is not null
										   && instruments?.Value(side)?.InstrumentKey.ProductModel() == memorySession.Value(side).InstrumentId.ProductModel()
										   && memorySession.Value(side).Programs is not null
										   && memorySession.Value(side).Programs.Any()
									 orderby memorySession.Value(side).StartDate descending, memorySession.Value(side).EndDate descending
									 select memorySession.Value(side);

				// ReSharper restore InconsistentNaming

				filteredSessions.Assign(side, sortedSessions.ToArray());
			}
			// Numbering runs after both sides are filled, so ids continue across sides instead of
			// restarting.
			return AssignSessionIds(filteredSessions);
		}

		/// <summary>
		/// The summary, usage and volume control tabs are always present; the others are added only
		/// when a fitting session is found and its instruments qualify.
		/// </summary>
		public string[] GetTabSetup(string fittingSessionId)
		{
			var tabSetup = new List<string>(
				new[]
				{
					DataLoggingConstants.SummaryTabId,
					DataLoggingConstants.UsageTabId,
					DataLoggingConstants.VolumeControlTabId
				});
			var session = sessionStorage.GetSessionForRead(fittingSessionId);
			if(session is null)
			{
				return tabSetup.ToArray();
			}

			if(EnvironmentTabIsAvailable(session.InstrumentSelection))
			{
				tabSetup.Add(DataLoggingConstants.EnvironmentTabId);
			}

			if(ConversationActivityIsAvailable(session.InstrumentSelection))
			{
				tabSetup.Add(DataLoggingConstants.ConversationActivityTabId);
			}

			if(SoundEqualizerIsAvailable(session.InstrumentSelection))
			{
				tabSetup.Add(DataLoggingConstants.SoundEqualizerTabId);
			}

			return tabSetup.ToArray();
		}

		/// <summary>
		/// Returns an empty array when no fitting session is found; the environment tab has no
		/// feature counterpart here.
		/// </summary>
		public string[] AvailableFeatures(string fittingSessionId)
		{
			var features = new List<string>();
			var session = sessionStorage?.GetSessionForRead(fittingSessionId);
			if(session is null)
			{
				return features.ToArray();
			}


			if(HasAccelerationDetection(session.InstrumentSelection))
			{
				features.Add(DataLoggingConstants.WearingTimeCounterAvailableId);
			}

			if(ConversationActivityIsAvailable(session.InstrumentSelection))
			{
				features.Add(DataLoggingConstants.ConversationActivityTabId);
			}

			if(SoundEqualizerIsAvailable(session.InstrumentSelection))
			{
				features.Add(DataLoggingConstants.SoundEqualizerTabId);
			}

			return features.ToArray();
		}

		/// <summary>
		/// True when any selected instrument reports an accelerometer motion sensor.
		/// </summary>
		private bool HasAccelerationDetection(Sideable<InstrumentSelectionData> instrumentSelection)
		{
			return instrumentSelection.AsEnumerable().Any(i => i.InstrumentKey.MotionSensor() == "HIPC.MotionSensor.Accelerometer");
		}

		/// <summary>
		/// Changes the sessions in place, and the counter captured by the lambda keeps rising
		/// across sides; for example, two sessions on the first side and three on the second get
		/// ids 1, 2 and 3, 4, 5.
		/// </summary>
		private static Sideable<MemorySession[]> AssignSessionIds(Sideable<MemorySession[]> memorySessions, int firstSessionId = 1)
		{
			memorySessions.StrictSides()
				.ForEach(side =>
				{
					memorySessions.Value(side).ForEach(ms => ms.SessionId = firstSessionId++);
				});

			return memorySessions;
		}

		/// <summary>
		/// Requires each selected instrument to be generation 6.0 or later.
		/// </summary>
		private static bool EnvironmentTabIsAvailable(Sideable<InstrumentSelectionData> instrumentSelection)
			=> instrumentSelection.All(i => i.IsGenerationOrLater(new Version(6, 0)));

		/// <summary>
		/// Needs generation 6.0 or later on each instrument and a dual microphone on at least one
		/// of them.
		/// </summary>
		private static bool ConversationActivityIsAvailable(Sideable<InstrumentSelectionData> instrumentSelection)
		{
			return
				instrumentSelection.All(i => i.IsGenerationOrLater(new Version(6, 0))) &&
				instrumentSelection.Any(instrument => instrument.InstrumentKey.Microphone() == "HIPC.Microphone.Dual");
		}

		/// <summary>
		/// Needs generation 6.1 or later on each instrument and wireless RF on at least one of
		/// them.
		/// </summary>
		private static bool SoundEqualizerIsAvailable(Sideable<InstrumentSelectionData> instrumentSelection)
		{
			return
				instrumentSelection.All(i => i.IsGenerationOrLater(new Version(6, 1))) &&
				instrumentSelection?.Any(instrument => instrument.InstrumentKey.WirelessRF() == "HIPC.WirelessRF.Yes") == true;
		}
	}
}
