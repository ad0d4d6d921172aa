/*
 * Sets up the finish-step view model for the current REM procedure. It creates left and right
 * graph names and a graph selector name, all for the finish step and not for print. A separate
 * apply-manual option is offered only for the SMR procedure. The SII table is shown only for HIS
 * when the standalone condition is not met. Configure expects Configurable to be set already, and
 * it reads the procedure once per call.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(IViewModelConfigurator<IAutoFitFinishStepConfigurable>))]
    public class AutoFitFinishStepConfigurator : ViewModelConfiguratorBase<IAutoFitFinishStepConfigurable>, IViewModelConfigurator<IAutoFitFinishStepConfigurable>
    {
        private readonly IAutoFitRemProcedureProvider autoFitRemProcedureProvider;
        private IConditionCatalog conditionCatalog;
        [ImportingConstructor]
        public AutoFitFinishStepConfigurator(IAutoFitRemProcedureProvider autoFitRemProcedureProvider,
            IConditionCatalog conditionCatalog)
        {
            this.autoFitRemProcedureProvider = autoFitRemProcedureProvider;
            this.conditionCatalog = conditionCatalog;
        }
        public void Configure()
        {
            // All of the names below are built from this single procedure value, so they stay
            // consistent with each other.
            RemProcedure remProcedure = autoFitRemProcedureProvider.GetRemProcedure();
            Configurable.LeftGraphName = new AutoFitGraphName(AutoFitStep.Finish, StrictSide.Left, remProcedure, isPrint: false);
            Configurable.RightGraphName = new AutoFitGraphName(AutoFitStep.Finish, StrictSide.Right, remProcedure, isPrint: false);
            Configurable.GraphSelectorName = new AutoFitGraphSelectorName(remProcedure);
            Configurable.HasSeparateApplyManualOption = remProcedure == RemProcedure.SMR;

            // The catalog entry is cast directly to a delegate, so an entry of any other type
            // throws here. A null entry makes the helper treat the app as not standalone.
            Configurable.SupportsSiiTable = AutoFitConfigurationHelper.IsSupportingSii(remProcedure, (Func<object, bool>)conditionCatalog.GetCondition("IsStandalone"));

        }
    }
}
