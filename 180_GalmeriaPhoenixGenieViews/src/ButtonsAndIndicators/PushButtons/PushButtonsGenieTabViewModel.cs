/*
 * Supplies the panels of the push-button tab view by name. It always loads the standard panel and
 * adds the call-controls panel only when the IsCallControlSupported condition holds.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Environment;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    [Export(typeof(PushButtonsGenieTabViewModel), IsSingleton = false)]
    public class PushButtonsGenieTabViewModel : ViewCollectionViewModelBase
    {
        [ImportingConstructor]
        public PushButtonsGenieTabViewModel(Lazy<IViewFactoryCatalog> viewFactoryCatalog, IViewModelSupport viewModelSupport)
            : base(viewFactoryCatalog, viewModelSupport)
        {
        }

        protected override IList<PhoenixViewBase> LoadPanels()
        {
            // These names must match the view factory names registered in PushButtonsGenieModule.
            var names = this.EvaluateCondition("IsCallControlSupported")
                ? new[] { "PushButtonsViewStandard", "PushButtonsViewCallControls" }
                : new[] { "PushButtonsViewStandard" };

            return this.LoadPanelsByName(names);
        }
    }
}
