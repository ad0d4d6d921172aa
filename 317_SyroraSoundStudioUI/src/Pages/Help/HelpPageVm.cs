/*
 * View model for the help page, adding no state or behavior to its LifetimeAwareViewModel base.
 */
using System.Windows.Threading;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Containers;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Pages.Help
{
    [Component(Lifecycle.Transient, Ownership.External)]
    public sealed class HelpPageVm : LifetimeAwareViewModel
    {
        public HelpPageVm()
        {

        }
    }
}
