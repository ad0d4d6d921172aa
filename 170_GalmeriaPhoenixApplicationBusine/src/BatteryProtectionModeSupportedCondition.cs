/*
 * Reports whether battery protection mode is supported. At least one selected instrument must be
 * connected, of generation 5.0 or later, and have the LiIon battery type. IsTrue reads the session
 * summary and selection snapshot for the current session and checks each side. Its cached result
 * is cleared on the base instrument-data events plus connection status changes, which the override
 * of IsInvalidatedWhenInstrumentDataChanges adds.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
	[Export(typeof(ICondition), IsSingleton = true)]
	internal class BatteryProtectionModeSupportedCondition : ConditionBase
	{
		private readonly IInstrumentSelectionManager instrumentSelectionManager;
		private readonly ISessionManager sessionManager;

		[ImportingConstructor]
		public BatteryProtectionModeSupportedCondition(ConditionSupport conditionSupport, IInstrumentSelectionManager instrumentSelectionManager, ISessionManager sessionManager) : base(conditionSupport)
		{
			this.instrumentSelectionManager = instrumentSelectionManager;
			this.sessionManager = sessionManager;
		}

		public override string Id
		{
			get { return "IsBatteryProtectionModeSupported"; }
		}

		protected override bool IsTrue(object payload)
		{
			string sessionId = Context().FittingSessionId;
			// Without a session id, neither the session summary nor the selection is queried.
			if (string.IsNullOrEmpty(sessionId)) return false;

			SessionSummary sessionSummary = this.sessionManager.GetSessionSummary(sessionId);

			Sideable<InstrumentKey> instruments = this.instrumentSelectionManager.GetInstrumentSelectionSnapshot(sessionId);
			if (instruments == null) return false;

			// Both sides are visited whatever the selection holds. A side without an instrument is
			// skipped, and the first connected, supported side returns true. A disconnected left
			// LiIon instrument at 5.0 plus a connected right one at 4.2 gives false.
			foreach (StrictSide side in StrictSides.Both)
			{
				InstrumentKey instrument = instruments.Value(side);
				if (instrument == null) continue;

				// Connection state comes from the session summary, so a supported but disconnected
				// instrument does not count.
				bool isConnected = sessionSummary.IsConnected.Value(side);
				if (isConnected && IsBateryPropertySupported(instrument))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Because WhenToInvalidateThisCondition calls this override, registration covers the four
		/// base events and ConnectionStatusChangedEvent.
		/// </summary>
		protected override void IsInvalidatedWhenInstrumentDataChanges(Func<FittingContext> fittingContext)
		{
			base.IsInvalidatedWhenInstrumentDataChanges(fittingContext);
			IsInvalidatedBy<ConnectionStatusChangedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		}

		private bool IsBateryPropertySupported(InstrumentKey instrument)
		{
			// Both checks always run. The generation check uses Version.Parse and throws on an
			// unreadable generation string.
			bool isSupportedByGeneration = instrument.IsGenerationOrLater(new global::System.Version(5, 0));
			bool isSupportedByBatteryType = this.IsSupportedByBatteryType(instrument);
			return isSupportedByGeneration && isSupportedByBatteryType;
		}

		protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
		{
			IsInvalidatedWhenInstrumentDataChanges(fittingContext);
		}

		private bool IsSupportedByBatteryType(InstrumentKey instrument)
		{
			string batteryType = instrument.InstrumentId.BatteryType();
			// This is an exact string match; any other battery type, including null, is
			// unsupported.
			return batteryType == "HIPC.BatteryType.LiIon";
		}

	}
}
