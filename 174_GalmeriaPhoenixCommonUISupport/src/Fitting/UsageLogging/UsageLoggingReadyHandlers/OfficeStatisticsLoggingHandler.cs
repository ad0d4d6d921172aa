/*
 * When usage logging becomes ready, reports how many clients the local client database holds, but
 * only on a standalone installation. The standalone check looks up the condition named
 * "IsStandalone" in the condition catalog and invokes it with null. A missing condition counts as
 * not standalone. It then loads the repository summary for the fitting support's current
 * connection and tracks a client-database summary event tagged as standalone SQLite.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging.UsageLoggingReadyHandlers
{
	[Export(typeof(ILogEventsOnUsageLoggingReady), IsSingleton = true)]
	public sealed class OfficeStatisticsLoggingHandler : ILogEventsOnUsageLoggingReady
	{
		private readonly Lazy<IFittingSupport> fittingSupport;
		private readonly Lazy<IOfficeClientManager> officeClientManager;
		private readonly Lazy<IConditionCatalog> conditionCatalog;

		[ImportingConstructor]
		public OfficeStatisticsLoggingHandler(
			Lazy<IFittingSupport> fittingSupport,
			Lazy<IOfficeClientManager> officeClientManager,
			Lazy<IConditionCatalog> conditionCatalog)
		{
			this.fittingSupport = fittingSupport;
			this.officeClientManager = officeClientManager;
			this.conditionCatalog = conditionCatalog;
		}

		public void LogEvents(IUsageLoggingEventsFactory eventsFactory, IApplicationUsageLogging usageLogging)
		{
			if (!this.IsStandalone())
			{
				return;
			}

			OfficeConnectionKey officeConnectionKey = GetOfficeConnectionKey();
			OfficeClientRepositorySummary clientRepositorySummary =
				officeClientManager.Value.LoadClientRepositorySummary(officeConnectionKey);
			UsageLoggingEventBase usageLogEvent =
				eventsFactory.CreateClientDatabaseSummaryEvent(
					DatabaseKind.StandaloneSqlite, clientRepositorySummary.NumberOfClients);

			usageLogging.TrackEvent(usageLogEvent);
		}

		private OfficeConnectionKey GetOfficeConnectionKey()
		{
			return fittingSupport.Value.Connection;
		}

		private bool IsStandalone()
		{
			// The && short-circuits, so the condition delegate is invoked only after
			// TryGetCondition has found it.
			return this.conditionCatalog.Value.TryGetCondition("IsStandalone", out var condition) &&
				condition(null);
		}
	}
}
