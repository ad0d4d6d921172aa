/*
 * Sets up the unaided step so that it is optional only under the HIS REM procedure and required
 * for all others.
 */
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(IViewModelConfigurator<IAutoFitUnaidedStepConfigurable>))]
    public class AutoFitUnaidedStepConfigurator : ViewModelConfiguratorBase<IAutoFitUnaidedStepConfigurable>, IViewModelConfigurator<IAutoFitUnaidedStepConfigurable>
    {
        private readonly IAutoFitRemProcedureProvider autoFitRemProcedureProvider;
        [ImportingConstructor]

        public AutoFitUnaidedStepConfigurator(IAutoFitRemProcedureProvider autoFitRemProcedureProvider)
        {
            this.autoFitRemProcedureProvider = autoFitRemProcedureProvider;
        }
        public void Configure()
        {
            Configurable.IsStepOptional = autoFitRemProcedureProvider.GetRemProcedure() == RemProcedure.HIS;
        }
    }
}
