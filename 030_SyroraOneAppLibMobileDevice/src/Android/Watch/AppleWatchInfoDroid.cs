/*
 * Stands in for a watch session manager where none exists: sending is never allowed, activation
 * does nothing, and no watch is reported as connected.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Watch;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Watch
{
    public sealed class AppleWatchInfoDroid : IAppleWatchSessionManager
    {
        public bool IsSendingDataAllowed => false;

        public void ActivateSession()
        {}

        public Task<bool> HasAppleWatchConnectedAsync()
        {
            return Task.FromResult(false);
        }
    }
}
