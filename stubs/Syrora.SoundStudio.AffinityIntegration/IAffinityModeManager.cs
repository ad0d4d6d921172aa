// Stand-in for the Affinity host link: the contract the integrators call.
using System;

namespace Syrora.SoundStudio.AffinityIntegration
{
    public interface IAffinityModeManager
    {
        event EventHandler<AffinityModeDisabledEventArgs> AffinityModeDisabled;

        bool IsAffinityModeEnabled { get; }

        bool EnableAffinityMode();

        void DisableAffinityMode();
    }

    public class AffinityModeDisabledEventArgs : EventArgs
    {
        public AffinityModeDisabledEventArgs(bool disabledDueToError)
        {
            DisabledDueToError = disabledDueToError;
        }

        public bool DisabledDueToError { get; }
    }
}
