/*
 * Allows an audiogram notification only when at least 3 seconds have passed since the given time,
 * e.g. 2.5 seconds returns false.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [Export(typeof(IOfficeSystemTimingChecks), IsSingleton = true)]
    internal class OfficeSystemTimingChecks : IOfficeSystemTimingChecks
    {
        public bool CanRaiseNoahAudiogramChanged(DateTime lastTimeRaised)
        {
            if ((DateTime.Now - lastTimeRaised).TotalSeconds < 3)
            {
                return false;
            }

            return true;
        }
    }
}
