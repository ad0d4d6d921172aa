/*
 * Lists the rationales the auto-fit manager offers for one fitting session as commands, sorted by
 * name through the sorting service, with the session's current rationale selected. Running a
 * command sets TargetsCalculated to false, which shows the wait indicator and disables every
 * rationale command until EnableRationaleChange is called again. It then sets the rationale on the
 * manager and logs a usage event when name or source changed. Commands are also disabled while the
 * catalog conditions "AutoFit.IsConnectingToRemModule" or "AutoFit.IsConnectingToHis" are true.
 * CreateItems builds the list and enables changes; Refresh reselects and refreshes the commands.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    using System.Linq;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;    

    using Galmeria.Phoenix.CommonUI.Shell;
    using Galmeria.Phoenix.CommonUI.Support.UsageLogging;

    public class RationaleCollection
        : HierarchicalUIData
    {
        private readonly string fittingSessionId;

        private readonly IAutoFitManager autoFitManager;

        private readonly ISortingService sortingService;

        private readonly string sortingContext;

        private readonly IConditionCatalog conditionCatalog;

        private readonly IWaitIndicator waitIndicator;

        private readonly IAutoFitUsageLogging usageLogging;

        /// <summary>
        /// Whether this instance currently holds the wait indicator, kept apart from
        /// targetsCalculated.
        /// </summary>
        private bool isBusy;

        private bool targetsCalculated;

        private bool TargetsCalculated
        {
            get
            {
                return this.targetsCalculated;
            }

            set
            {
                // Runs before the field is stored; HandleBusyIndicator decides from the new value
                // and isBusy, not from the old targetsCalculated.
                this.HandleBusyIndicator(value);

                this.targetsCalculated = value;
            }
        }

        public RationaleCollection(            
            string fittingSessionId,
            IAutoFitManager autoFitManager,
            ISortingService sortingService, 
            string sortingContext, 
            IConditionCatalog conditionCatalog,
            IWaitIndicator waitIndicator,
            IAutoFitUsageLogging usageLogging)
        {
            this.fittingSessionId = fittingSessionId;
            this.autoFitManager = autoFitManager;
            this.sortingService = sortingService;
            this.sortingContext = sortingContext;
            this.conditionCatalog = conditionCatalog;
            this.waitIndicator = waitIndicator;
            this.usageLogging = usageLogging;
        }

        public void CreateItems()
        {            
            var availableRationales = this.autoFitManager.GetAvailableRationales(this.fittingSessionId);            
            // Sorts by Name within sortingContext; the Select below is lazy and is enumerated by
            // Items.Reset, each command capturing its own rationale.
            availableRationales = this.sortingService.Sort(this.sortingContext, availableRationales, c => c.Name).ToArray();
            var hierarchicalUiRationales = availableRationales.Select(rationale => new HierarchicalUICommand(
                        execute: () => this.ExecuteSetRationaleCommand(rationale),
                        canExecute: () => this.CanExecuteSetRationaleCommand())
                        {
                            Id = rationale.Name,
                            Label = this.GetLabel(rationale),
                            DescriptionKey = this.GetDescriptionKey(rationale),
                        });

            this.Items.Reset(hierarchicalUiRationales);

            // Must follow Reset because the selection is searched for in Items.
            this.SelectRationaleItem();
            // Leaves the new commands executable and clears any busy state left from an earlier
            // change.
            this.EnableRationaleChange();
        }

        protected virtual string GetLabel(AutoFitRationale rationale)
        {
            return PhoenixStringExtension.GetString("String.Common.Rationale." + rationale.Name);
        }

        protected virtual string GetDescriptionKey(AutoFitRationale rationale)
        {
            return $"String.Common.Rationale.Source.{rationale.Source}";
        }

        public override void Refresh()
        {
            base.Refresh();
            // The manager's selected rationale may have changed since the last call, so selection
            // is redone before each IUICommand item is refreshed; items of other types are
            // skipped.
            this.SelectRationaleItem();

            this.Items
                .OfType<IUICommand>()
                .ForEach(i => i.Refresh());
        }

        public void SelectDefault()
        {            
            // Only the manager is told; the UI selection follows on the next Refresh or
            // CreateItems.
            this.autoFitManager.SetDefaultRationale(this.fittingSessionId);
        }        

        public void EnableRationaleChange()
        {
            this.TargetsCalculated = true;
        }        

        private void ExecuteSetRationaleCommand(AutoFitRationale rationale)
        {
            // Cleared before the manager call, so no other rationale can be chosen until
            // EnableRationaleChange runs.
            this.TargetsCalculated = false;

            var previousRational = this.autoFitManager.GetSelectedRationale(this.fittingSessionId);

            this.autoFitManager.SetRationale(this.fittingSessionId, rationale);

            this.LogAutoFitSettingsChanged(rationale, previousRational);
        }

        private bool CanExecuteSetRationaleCommand()
        {
            return this.TargetsCalculated && this.CanChangeSelection();
        }

        private void SelectRationaleItem()
        {
            var selectedRational = this.autoFitManager.GetSelectedRationale(this.fittingSessionId);            
            // Matches on Id, which holds the rationale name; gives null when nothing matches and
            // throws if two items share that Id.
            this.SelectedItem = this.Items.SingleOrDefault(a => a.Id == selectedRational?.Name);
        }

        private bool CanChangeSelection()
        {
            // A condition absent from the catalog yields null and counts as not connecting.
            var isConnectingToRemModule = this.conditionCatalog.GetCondition("AutoFit.IsConnectingToRemModule")?.Invoke(null);
            var isConnectingToHis = this.conditionCatalog.GetCondition("AutoFit.IsConnectingToHis")?.Invoke(null);

            if ((isConnectingToRemModule.HasValue && isConnectingToRemModule.Value) || 
                (isConnectingToHis.HasValue && isConnectingToHis.Value))
            {
                return false;
            }

            return true;
        }

        private void HandleBusyIndicator(bool isBusy)
        {
            // With a false value and no busy state held, the indicator is set; otherwise any held
            // busy state is cleared, and a true value with none held does nothing.
            if (!isBusy && !this.isBusy)
            {
                this.waitIndicator.SetBusy();
                this.isBusy = true;
                return;
            }

            if (this.isBusy)
            {
                this.waitIndicator.ClearBusy();
                this.isBusy = false;
            }
        }

        private void LogAutoFitSettingsChanged(AutoFitRationale currentRationale, AutoFitRationale previousRational)
        {
            // A null rationale logs nothing.
            if (currentRationale == null)
            {
                return;
            }
            
            // A null previous rationale gives null name and source, so any first choice is logged;
            // the value is written as "Source_Name".
            if ((currentRationale.Name != previousRational?.Name) ||
                (currentRationale.Source != previousRational?.Source))
            {
                this.usageLogging.LogAutoFitSettingsChanged(UsageLogging.AutoFitSetting.Rationale, $"{currentRationale.Source}_{currentRationale.Name}");
            }            
        }
    }
}
