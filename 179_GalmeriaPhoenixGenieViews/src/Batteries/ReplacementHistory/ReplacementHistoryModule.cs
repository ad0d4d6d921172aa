/*
 * Registers one view factory when initialized, pairing ReplacementHistoryView with
 * ReplacementHistoryViewModel under the name "ReplacementHistoryView" in "MainRegion"; the module
 * is exported as a singleton IPhoenixModule.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Batteries.ReplacementHistory
{
    [Export(typeof(Galmeria.Phoenix.Application.ApplicationCore.IPhoenixModule), IsSingleton = true)]
    public class ReplacementHistoryModule : Module
    {
        [ImportingConstructor]
        public ReplacementHistoryModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
            
        }

        public override void Initialize()
        {
            RegisterViewFactory<ReplacementHistoryView, ReplacementHistoryViewModel>("ReplacementHistoryView", "MainRegion");
        }
    }
}
