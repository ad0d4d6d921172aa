// Stand-in for the Affinity host link: no Affinity host is present, so the mode can never be entered.
using System;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.AffinityIntegration
{
    [Component(Lifecycle.Singleton)]
    internal sealed class AffinityModeManager : IAffinityModeManager
    {
        public event EventHandler<AffinityModeDisabledEventArgs> AffinityModeDisabled
        {
            add { }
            remove { }
        }

        public bool IsAffinityModeEnabled => false;

        public bool EnableAffinityMode()
        {
            return false;
        }

        public void DisableAffinityMode()
        {
        }
    }
}
