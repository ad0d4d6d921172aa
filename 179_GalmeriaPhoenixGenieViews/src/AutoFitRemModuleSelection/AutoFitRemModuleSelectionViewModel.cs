/*
 * View model for the REM module selection dialog, building on the shared base class. When the
 * AutoFitIntermediate toggle is on, it also offers the set-as-default command and marks OK as the
 * preferred command. Because the export is not a singleton, each dialog gets its own instance.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutoFitRemModuleSelection
{
    [Export(typeof(AutoFitRemModuleSelectionViewModel), IsSingleton = false)]
    public class AutoFitRemModuleSelectionViewModel : AutoFitRemModuleSelectionViewModelBase
    {
        [ImportingConstructor]
        public AutoFitRemModuleSelectionViewModel(IViewModelSupport viewModelSupport,
                                                  Lazy<IFittingSupport> fittingSupport,
                                                  Lazy<IAutoFitPreferenceManager> preferenceManager,
                                                  Lazy<IOfficeSystemManager> officeSystemManager)
            : base(viewModelSupport, fittingSupport, preferenceManager, officeSystemManager)
        {
        }

        protected override void AddCommands()
        {
            // The base commands must be added first, because the lookup below expects a command
            // with Id "Ok" already in Commands; First throws if there is none.
            base.AddCommands();

            if (IsFeatureEnabled(FeatureName.AutoFitIntermediate))
            {
                Commands.Add(SetModuleAsDefaultCommand);
                Commands.First(c => c.Id == "Ok").IsPreferred = true;
            }
        }
    }
}
