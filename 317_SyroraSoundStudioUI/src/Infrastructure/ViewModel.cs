/*
 * Reactive base class for view models, with a shared page-change trace category.
 */
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Infrastructure
{
    public abstract class ViewModel : ReactiveObject
    {
        protected const string UserTraceChangePageCategory = "Change Page";
    }
}
