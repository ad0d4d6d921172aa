/*
 * Carries two read-only flags, whether a visit has started and whether in-situ mode is on, both
 * set once in the constructor.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Models
{
    public class EuOfflineParameter
    {
        public EuOfflineParameter(bool isVisitStarted, bool isInSituMode)
        {
            IsVisitStarted = isVisitStarted;
            IsInSituMode = isInSituMode;
        }

        public bool IsVisitStarted { get; }

        public bool IsInSituMode { get; }
    }
}
