/*
 * Adds one behaviour to the measurement-step base: when a measurement finishes, the layout to
 * restore that is stored in the AutoFit data manager is cleared by setting it to null.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    public abstract class AutoFitAidedUnaidedStepViewModelBase : AutoFitMeasurementStepViewModelBase
    {
        private readonly Lazy<IAutoFitDataManager> autoFitDataManager;

        protected AutoFitAidedUnaidedStepViewModelBase(Lazy<IAutoFitDataManager> autoFitDataManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IMuteSupport> muteSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IAutoFitStepNumberResolver> stepNumberReslover,
            AutoFitStep stepId) : base(temporarySessionManager, fittingSupport, selectionSupport, muteSupport, viewModelSupport, stepNumberReslover, stepId)
        {
            this.autoFitDataManager = autoFitDataManager;
        }

        protected override void OnMeasurementFinished()
        {
            base.OnMeasurementFinished();
            // Runs after the base has handled the finish.
            autoFitDataManager.Value.SetLayoutToRestore(null);
        }
    }
}
