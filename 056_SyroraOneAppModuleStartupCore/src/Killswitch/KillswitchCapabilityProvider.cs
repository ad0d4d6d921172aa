/*
 * Exposes the killswitch capability as an observable that first emits the locally stored copy, if
 * there is one, and then a freshly downloaded one. On the first launch of the current app version
 * the constructor starts wiping the stored copy, and the cache read waits for that wipe. Each
 * successful download is saved to the repository. A failed download waits for the internet to come
 * back, pauses five seconds and tries again, repeating until one attempt succeeds. Each
 * subscription repeats the cache read and the download.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.FunctionComposition;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Syrora.OneApp.Lib.Storage.Contracts;
using ReactiveUI;

namespace Syrora.OneApp.Module.Startup.Core.Killswitch
{
    public class KillswitchCapabilityProvider : IKillswitchCapabilityProvider
    {
        private readonly ICapabilityClient<KillswitchCapabilityDto> _capabilityClient;
        private readonly INetworkStateProvider _networkStateProvider;
        private readonly IKillswitchRepository _repository;
        private readonly IAppLogger<KillswitchCapabilityProvider> _logger;
        private readonly IVersionTrackingWrapper _versionTracking;
        /// <summary>
        /// Starts completed, so awaiting it costs nothing when no wipe was started.
        /// </summary>
        private Task _wipeTask = Task.CompletedTask;

        public KillswitchCapabilityProvider(
            ICapabilityClient<KillswitchCapabilityDto> capabilityClient,
            INetworkStateProvider networkStateProvider,
            IKillswitchRepository repository,
            IAppLogger<KillswitchCapabilityProvider> logger,
            IVersionTrackingWrapper versionTracking)
        {
            _capabilityClient = capabilityClient;
            _networkStateProvider = networkStateProvider;
            _repository = repository;
            _logger = logger;
            _versionTracking = versionTracking;
            WipeKillswitchRepositoryOnVersionsFirstLaunch();
            KillswitchCapability = CreateKillswitchCapabilityObservable();
        }

        public IObservable<KillswitchCapabilityDto> KillswitchCapability { get; }

        private void WipeKillswitchRepositoryOnVersionsFirstLaunch()
        {
            if (_versionTracking.IsFirstEverLaunchForCurrentVersion)
            {
                _wipeTask = _repository.Wipe();
            }
        }

        private IObservable<KillswitchCapabilityDto> CreateKillswitchCapabilityObservable()
        {
            // Publish().AutoConnect() shares one subscription to connection changes across every
            // retry; only changes to connected pass, each delayed five seconds on the task pool.
            var networkConnectionTrigger = _networkStateProvider.InternetConnectionChanged
                .Publish().AutoConnect()
                .Where(isConnected => isConnected)
                .Delay(TimeSpan.FromSeconds(5), RxApp.TaskpoolScheduler);

            // A failed download errors this chain, and Retry() below resubscribes, so each failure
            // waits for the next connected event; FirstAsync ends the chain after the first
            // successful download.
            var networkRetrialTrigger = networkConnectionTrigger
                .SelectMany(_ => DownloadAndSaveKillSwitchCapabilityAsync())
                .FirstAsync();
            // Any failure of the immediate download switches to waiting on connectivity instead of
            // ending the stream.
            var serverCapabilityCall = Observable
                .FromAsync(DownloadAndSaveKillSwitchCapabilityAsync)
                .Catch(networkRetrialTrigger.Retry());
            // WithValue drops a missing cache entry, so subscribers with no cache see only the
            // server result. A failed wipe is logged and skips the cache, so the server call
            // still follows.
            return Observable.FromAsync(async () =>
                {
                    try
                    {
                        await _wipeTask;
                    }
                    catch (Exception e)
                    {
                        _logger.LogOperationFailed("Could not wipe killswitch capability.", e);
                        return null;
                    }

                    return await _repository.GetKillswitchAsync();
                })
                .WithValue()
                .Concat(serverCapabilityCall);
        }

        private Task<KillswitchCapabilityDto> DownloadAndSaveKillSwitchCapabilityAsync()
        {
            // Hands each downloaded DTO to SetKillswitchAsync through TapAsync, so a successful
            // download also refreshes the stored copy.
            return DownloadKillswitchCapabilityAsync()
                .TapAsync(dto => _repository.SetKillswitchAsync(dto));
        }

        private async Task<KillswitchCapabilityDto> DownloadKillswitchCapabilityAsync()
        {
            _logger.LogOperationStarted();
            switch (await _capabilityClient.GetCapabilityData())
            {
                // Only CapabilityRetrieved counts as success; every other result is logged and
                // thrown, which drives the Catch and Retry above.
                case CapabilityRetrieved<KillswitchCapabilityDto> capabilityResult:
                    _logger.LogOperationSucceeded("Successfully downloaded killswitch capability.");
                    return capabilityResult.CapabilityDto;
                default:
                    _logger.LogOperationFailed("Could not download killswitch capability.");
                    throw new InvalidOperationException("Internet or DORMELIA is unavailable.");
            }
        }
    }
}
