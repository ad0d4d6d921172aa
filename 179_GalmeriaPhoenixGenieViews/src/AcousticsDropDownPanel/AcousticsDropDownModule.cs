/*
 * Module registered as a single shared instance. Its Initialize pairs AcousticsDropDownView with
 * AcousticsDropDownPanelViewModel under the name "AcousticsDropDownPanelView" for
 * "ReusablePartRegion". The constructor only hands its support object to the base Module.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AcousticsDropDownPanel
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AcousticsDropDownModule : Module
    {
        // -------------------------------------------------------------------
        #region Constructor

        [ImportingConstructor]
        public AcousticsDropDownModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }
        #endregion
        #region Methods

        public override void Initialize()
        {
            RegisterViewFactory<AcousticsDropDownView, AcousticsDropDownPanelViewModel>("AcousticsDropDownPanelView", "ReusablePartRegion");
        }
        #endregion
    }
}
