/*
 * Module registered as a single shared instance. It pairs AdditionalToolsView with
 * AdditionalToolsViewModel under the name "AdditionalToolsView" for "ReusablePartRegion", but only
 * when the ShellViewRefactoring feature toggle is on.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.CommonUI.Support;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using System.Diagnostics.CodeAnalysis;
// using Galmeria.Phoenix.CommonUI.ButtonAccess;
using Galmeria.Phoenix.CommonUI.Support.Onboarding;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.AdditionalTools
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AdditionalToolsModule : Module
    {
        // -------------------------------------------------------------------
        #region Constructor

        [ImportingConstructor]
        public AdditionalToolsModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }
        #endregion
        #region Methods

        public override void Initialize()
        {
            // The toggle is read once, during Initialize. With it off nothing is registered here,
            // and this module does not look at the toggle again.
            if (IsFeatureEnabled(FeatureName.ShellViewRefactoring))
            {
                RegisterViewFactory<AdditionalToolsView, AdditionalToolsViewModel>("AdditionalToolsView", "ReusablePartRegion");
            }
        }
        #endregion
    }
}
