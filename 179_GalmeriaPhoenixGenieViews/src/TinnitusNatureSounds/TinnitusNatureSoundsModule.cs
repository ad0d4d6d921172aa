/*
 * Registers the two nature-sounds views, current and old layout, into "MainRegion", and both use
 * TinnitusNatureSoundsViewModel. The names match the panel names TinnitusViewModel loads, so the
 * SetMaxWearingTime toggle there decides which of the two is used.
 */
using System.Windows.Controls;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TinnitusNatureSounds
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TinnitusNatureSoundsModule : Module
    {
        [ImportingConstructor]
        public TinnitusNatureSoundsModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Each name must stay identical to the matching constant in TinnitusViewModel, or that
            // panel cannot be found by name.
            RegisterViewFactory<TinnitusNatureSoundsView, TinnitusNatureSoundsViewModel>("TinnitusNatureSoundsView", "MainRegion");
            RegisterViewFactory<TinnitusNatureSoundsOldView, TinnitusNatureSoundsViewModel>("TinnitusNatureSoundsOldView", "MainRegion");
        }
    }
}
