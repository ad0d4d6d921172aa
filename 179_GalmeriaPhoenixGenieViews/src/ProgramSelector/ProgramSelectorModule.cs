/*
 * When the module is initialized, it registers a view factory that pairs ProgramSelectorView with
 * ProgramSelectorViewModel under the view name "ProgramSelectorView" for the region
 * "ReusablePartRegion". The module is exported as a singleton IPhoenixModule and passes only its
 * module support to the base class.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ProgramSelector
{
    /// <summary>
    /// Encapsalates the program selector module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ProgramSelectorModule : Module
    {
        [ImportingConstructor]
        public ProgramSelectorModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        { }

        /// <summary>
        /// Implementation of Initialize.
        /// </summary>
        public override void Initialize()
        {
            RegisterViewFactory<ProgramSelectorView, ProgramSelectorViewModel>(
                viewName: "ProgramSelectorView",
                regionId: "ReusablePartRegion");
        }
    }
}
