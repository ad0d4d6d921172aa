/*
 * Abstract base for save-and-exit modules: it forwards module support to the common Module and
 * makes each subclass decide ShowFittingLevel.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.SaveAndExit
{
    public abstract class SaveAndExitModule : Galmeria.Phoenix.CommonUI.Module
    {
        protected SaveAndExitModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        protected abstract bool ShowFittingLevel { get; }
    }
}
