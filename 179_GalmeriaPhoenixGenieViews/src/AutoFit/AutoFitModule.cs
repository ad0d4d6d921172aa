/*
 * Registers the AutoFit view. When feature ZENTATRA5 is enabled it uses AutoFitView in the big
 * modal window region; otherwise it uses AutoFitOldView in the modal dialog region. Both
 * registrations give the view model a factory that builds its step configuration and reload that
 * configuration at once. The factory chooses which step views appear from the REM procedure and
 * the measurement method.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    [Export(((typeof(IPhoenixModule))), IsSingleton = true)]
    public class AutoFitModule : Module
    {
        private const string StepSetupName = "AutoFitStepSetupView";
        private const string StepCalibrationName = "AutoFitStepCalibrationView";
        private const string StepUnaidedName = "AutoFitStepUnaidedView";
        private const string StepRecdName = "AutoFitStepRecdView";
        private const string StepAidedName = "AutoFitStepAidedView";
        private const string StepFinishName = "AutoFitStepFinishView";
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;
        private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;

        [ImportingConstructor]
        public AutoFitModule(IModuleSupport moduleSupport, Lazy<IAutoFitRemProcedureProvider> remProcedureProvider, Lazy<IAutoFitPreferenceManager> preferenceManager) : base(moduleSupport)
        {
            this.preferenceManager = preferenceManager;
            this.remProcedureProvider = remProcedureProvider;
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.ZENTATRA5))
            {
                RegisterViewFactory<AutoFitView, AutoFitViewModel>("AutoFitView", "BigModalWindowRegion",
                    (vm) =>
                    {
                        // The factory is a lambda, so each call to it computes a new configuration
                        // from the procedure and method that are current at that time.
                        vm.SetConfigurationFactory(() => CreateConfiguration());
                        vm.ReloadConfiguration();
                    });
            }
            else
            {
                RegisterViewFactory<AutoFitOldView, AutoFitViewModel>("AutoFitView", "ModalDialogRegion",
                    (vm) => {
                        vm.SetConfigurationFactory(() => CreateConfiguration());
                        vm.ReloadConfiguration();
                    });
            }
        }

        private AutoFitConfiguration CreateConfiguration()
        {
            // The provider is queried once for each comparison. The same applies to the preference
            // manager below.
            bool isWebFitting_Rec = remProcedureProvider.Value.GetRemProcedure() == RemProcedure.WebfittingRecd;
            bool isRecd = remProcedureProvider.Value.GetRemProcedure() == RemProcedure.RECD;

            bool isMethodFittingRange = preferenceManager.Value.GetMeasurementMethod() == MeasurementMethod.FittingRange;
            bool isMethodRecUm = preferenceManager.Value.GetMeasurementMethod() == MeasurementMethod.RECUM;

            // The Setup step appears only for RECD. Calibration and Unaided appear for
            // WebfittingRecd, or for RECD with FittingRange. The showAided flag decides whether
            // the Recd view is removed.
            bool showSetupStep = isRecd;
            bool showCalibration = isWebFitting_Rec || (isRecd && isMethodFittingRange);
            bool showUnaided = isWebFitting_Rec || (isRecd && isMethodFittingRange);
            bool showAided = isRecd && isMethodRecUm;

            // The list order is the step order. The Aided and Finish views are never removed.
            List<string> views = new List<string>(new[] { StepSetupName, StepCalibrationName, StepUnaidedName, StepRecdName, StepAidedName, StepFinishName });

            // For example, RECD with FittingRange removes only the Recd view, leaving Setup,
            // Calibration, Unaided, Aided and Finish. WebfittingRecd removes Setup and Recd,
            // leaving Calibration, Unaided, Aided and Finish.
            if (!showSetupStep)
            {
                views.Remove(StepSetupName);
            }
            if (!showCalibration)
            {
                views.Remove(StepCalibrationName);
            }
            if (!showUnaided)
            {
                views.Remove(StepUnaidedName);
            }
            if (!showAided)
            {
                views.Remove(StepRecdName);
            }
            return new AutoFitConfiguration(views.ToArray(), new ConfigurationRunner());
        }
    }
}
