/*
 * Bundles the condition catalog, event aggregator, variability model and invalidating-event
 * handler into one constructor argument for conditions. ConditionBase registers evaluators through
 * Catalog and event subscriptions through ConditionInvalidatingEventHandler, and
 * VariabilityBasedCondition takes VariabilityModel from it. The properties are internal, so only
 * this assembly reads them.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade.Conditions.Common;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
	[Export(typeof(ConditionSupport), IsSingleton = false)]
	public class ConditionSupport
	{
		[ImportingConstructor]
		public ConditionSupport(IConditionCatalog catalog, IEventAggregator eventAggregator, IQueryVariabilityModel queryVariabilityModel, IConditionInvalidatingEventHandler conditionInvalidatingEventHandler)
		{
			Catalog = catalog;
			EventAggregator = eventAggregator;
			VariabilityModel = queryVariabilityModel;
			ConditionInvalidatingEventHandler = conditionInvalidatingEventHandler;
		}

		internal IConditionCatalog Catalog { get; }
		internal IEventAggregator EventAggregator { get; }
		internal IConditionInvalidatingEventHandler ConditionInvalidatingEventHandler { get; }
		internal IQueryVariabilityModel VariabilityModel { get; }
	}
}
