/*
 * Closes a notification once a hazard condition no longer holds. ShouldCloseNotification collects
 * the current session's instrument selection, whether child safety applies and the CROS reception
 * flag. It passes these to IsHazard and closes when that returns false. Subclasses supply only the
 * hazard test, the token and their closing events.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.NotificationCenter;

namespace Galmeria.Phoenix.CommonUI.Support.Notifications
{
	public abstract class HazardNotificationLifetimeManagerBase : NotificationLifetimeManagerBase
	{
		private readonly Lazy<IInstrumentHazardsWarningValidator> instrumentHazardsWarningValidator;
		private readonly Lazy<IClinicalDataManager> clinicalDataManager;
		private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
		private readonly Lazy<ICROSSupport> crosSupport;

		protected HazardNotificationLifetimeManagerBase(Lazy<INotificationTokensProvider> notificationTokensProvider,
			Lazy<IFittingSupport> fittingSupport, Lazy<IEventAggregator> eventAggregator,
			Lazy<INotificationService> notificationService,
			Lazy<IInstrumentHazardsWarningValidator> instrumentHazardsWarningValidator,
			Lazy<IClinicalDataManager> clinicalDataManager,
			Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
			Lazy<ICROSSupport> crosSupport)
			: base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService)
		{
			this.instrumentHazardsWarningValidator = instrumentHazardsWarningValidator;
			this.clinicalDataManager = clinicalDataManager;
			this.instrumentSelectionManager = instrumentSelectionManager;
			this.crosSupport = crosSupport;
		}

		protected override bool ShouldCloseNotification()
		{
			string sessionId = FittingSupport.SessionId;
			// Materialized to an array so IsHazard receives a fixed snapshot of instrument keys.
			var instrumentSelectionSnapshot = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId)
					.AsEnumerable().ToArray();
			var childSafetyApplicable = clinicalDataManager.Value.IsChildSafetyApplicable(sessionId);
			var hasCros = crosSupport.Value.GetCROSReception(sessionId);
			// Returning true from IsHazard keeps the notification open; false lets the base close
			// it.
			return !IsHazard(instrumentHazardsWarningValidator.Value, instrumentSelectionSnapshot, childSafetyApplicable, hasCros);
		}

		/// <summary>
		/// Receives the already-resolved validator and current-session values, so implementations
		/// need no service lookups of their own.
		/// </summary>
		protected abstract bool IsHazard(IInstrumentHazardsWarningValidator validator,
			InstrumentKey[] instrumentKeys, bool childSafetyApplicable, bool hasCros);
	}
}
