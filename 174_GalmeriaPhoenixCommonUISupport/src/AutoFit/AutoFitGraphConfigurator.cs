/*
 * Sets up the aided-step view model for the current REM procedure. It creates left and right graph
 * names and a selector name for the aided step, not for print. The SII table is enabled only for
 * HIS outside standalone mode. Unlike the finish step, it sets no separate apply-manual option.
 * Configurable must already be set when Configure runs.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(IViewModelConfigurator<IAutoFitAidedStepConfigurable>))]
    public class AutoFitGraphConfigurator : ViewModelConfiguratorBase<IAutoFitAidedStepConfigurable>, IViewModelConfigurator<IAutoFitAidedStepConfigurable>
    {
        private readonly IAutoFitRemProcedureProvider autoFitRemProcedureProvider;
        private readonly IConditionCatalog conditionCatalog;

        [ImportingConstructor]
        public AutoFitGraphConfigurator(IAutoFitRemProcedureProvider autoFitRemProcedureProvider,
            IConditionCatalog conditionCatalog)
        {
            this.autoFitRemProcedureProvider = autoFitRemProcedureProvider;
            this.conditionCatalog = conditionCatalog;
        }
        public void Configure()
        {
            RemProcedure remProcedure = autoFitRemProcedureProvider.GetRemProcedure();
            Configurable.LeftGraphName = new AutoFitGraphName(AutoFitStep.Aided, StrictSide.Left, remProcedure, false);
            Configurable.RightGraphName = new AutoFitGraphName(AutoFitStep.Aided, StrictSide.Right, remProcedure, false);
            Configurable.GraphSelectorName = new AutoFitGraphSelectorName(remProcedure);
            // The same direct cast as in the finish configurator applies here: a catalog entry
            // that is not this delegate type throws, and null counts as not standalone.
            Configurable.SupportsSiiTable = AutoFitConfigurationHelper.IsSupportingSii(remProcedure,
                (Func<object, bool>)conditionCatalog.GetCondition("IsStandalone"));

        }
    }
}
