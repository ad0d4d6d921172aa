/*
 * Builds rationale labels and description keys in one of two ways, chosen by a flag fixed at
 * construction. When the flag is set, it uses its own resource keys and shows no description;
 * otherwise both calls defer to the base RationaleCollection.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.ExternalMeasurement
{
    /// <inheritdoc />
    public class GenieRationaleCollection : RationaleCollection
    {
        /// <summary>
        /// Set once in the constructor, and decides the branch in both overrides.
        /// </summary>
        private readonly bool isGenieNewFrontEnd;

        /// <inheritdoc />
        public GenieRationaleCollection(string fittingSessionId, IAutoFitManager autoFitManager, ISortingService sortingService, string sortingContext, IConditionCatalog conditionCatalog, IWaitIndicator waitIndicator, IAutoFitUsageLogging usageLogging, bool isGenieNewFrontEnd)
            : base(fittingSessionId, autoFitManager, sortingService, sortingContext, conditionCatalog, waitIndicator, usageLogging)
        {
            this.isGenieNewFrontEnd = isGenieNewFrontEnd;
        }

        protected override string GetLabel(AutoFitRationale rationale)
        {
            // In the ZENTATRA front end, the label is the localized rationale name followed by its
            // localized source, joined by one space, in the current culture.
            if (this.isGenieNewFrontEnd)
            {
                // Example: a rationale with Name "X" and Source "Y" looks up
                // "String.Common.Rationale.X" and "String.Common.ZENTATRA.Rationale.Source.Y".
                string localizedName = $"String.Common.Rationale.{rationale.Name}".GetString();
                string localizedSource = $"String.Common.ZENTATRA.Rationale.Source.{rationale.Source}".GetString();
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}", localizedName, localizedSource);
            }
            else
            {
                // When the flag is not set, the base collection's label is returned unchanged.
                return base.GetLabel(rationale);
            }
        }

        protected override string GetDescriptionKey(AutoFitRationale rationale)
        {
            if (this.isGenieNewFrontEnd)
            {
                // A null description key means ZENTATRA rationales show no description.
                return null;
            }
            else
            {
                // When the flag is not set, the base collection's description key is used.
                return base.GetDescriptionKey(rationale);
            }
        }
    }
}
