/*
 * Registers the view shown for missing screens together with its view model, under the name
 * MissingScreenView in the main region. It needs no services beyond the base module support.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.MissingScreen
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class MissingScreenModule : Module
    {
       

        #region Constructors

        [ImportingConstructor]
        public MissingScreenModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
          
        }

        #endregion Constructors

        #region Overridden Methods

        public override void Initialize()
        {
            base.RegisterViewFactory<MissingScreenView, MissingScreenViewModel>("MissingScreenView", "MainRegion");
        }

        #endregion Overridden Methods
    }
}
