/*
 * Serves one capability type's data to callers by combining a keyed cache, an optional configured
 * default value and a downloader. GetCapabilityData runs one caller at a time and follows a fixed
 * order. It returns cached data while it is within its time-to-live, starting a background refresh
 * once that data is older than the refresh interval. Otherwise it returns the default and
 * downloads in the background, and only when neither exists does it download inline and cache the
 * result. Background downloads share a second semaphore taken with a zero wait, so a download
 * already running causes new ones to be skipped rather than queued.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Syrora.OneApp.Lib.Networking.CCS.Caching;
using Syrora.OneApp.Lib.Networking.CCS.Configuration;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Lib.Networking.CCS;

internal sealed class CapabilityClient<TCapabilityDto> : ICapabilityClient<TCapabilityDto>, IObservable<CapabilityRequestDto>
       where TCapabilityDto : class
{
      private readonly INetworkStateProvider _networkStateProvider;
      private readonly ICacheProvider<TCapabilityDto> _cacheProvider;
      private readonly IDateTimeProvider _dateTimeProvider;
      private readonly ICapabilityConfigurationProvider<TCapabilityDto> _capabilityConfigurationProvider;
      private readonly ICcsDataDownloader<TCapabilityDto> _ccsDataDownloader;
      private readonly IAppLogger<CapabilityClient<TCapabilityDto>> _logger;
      /// <summary>
      /// Each GetCapabilityData call waits here, so callers proceed one at a time. A caller
      /// arriving during an inline download waits and then normally finds the freshly cached value.
      /// </summary>
      private readonly SemaphoreSlim _capabilityAccessSemaphore = new(1, 1);
      /// <summary>
      /// Limits background downloads to one at a time; extra requests give up immediately instead
      /// of waiting.
      /// </summary>
      private readonly SemaphoreSlim _backgroundDownloadSemaphore = new(1, 1);
      private const int InstantReturnTimeout = 0;
      /// <summary>
      /// Receives the request after each background download attempt that got past its semaphore;
      /// exposed through Subscribe.
      /// </summary>
      private readonly ISubject<CapabilityRequestDto> _requestProcessedSubject = new Subject<CapabilityRequestDto>();
      public CapabilityClient(
          INetworkStateProvider networkStateProvider,
          ICacheProvider<TCapabilityDto> cacheProvider,
          IDateTimeProvider dateTimeProvider,
          ICapabilityConfigurationProvider<TCapabilityDto> capabilityConfigurationProvider,
          ICcsDataDownloader<TCapabilityDto> ccsDataDownloader,
          IAppLogger<CapabilityClient<TCapabilityDto>> logger)
      {
            _networkStateProvider = networkStateProvider;
            _cacheProvider = cacheProvider;
            _dateTimeProvider = dateTimeProvider;
            _capabilityConfigurationProvider = capabilityConfigurationProvider;
            _ccsDataDownloader = ccsDataDownloader;
            _logger = logger;
      }

      public async Task<CapabilityResult> GetCapabilityData()
      {
            // Released in finally, so an exception from the cache or downloader does not block
            // every later caller.
            await _capabilityAccessSemaphore.WaitAsync();

            try
            {
                  var typeName = typeof(TCapabilityDto).Name;

                  _logger.LogOperationStarted($"Trying to read capability: {typeName}", typeName);

                  var request = _capabilityConfigurationProvider.RequestFactory.CreateRequest();
                  // The key is the request's JSON, so a request differing in any field gets its
                  // own cache entry.
                  var cacheKey = GetCacheKey(request);

                  var cachedValue = await _cacheProvider.GetAsync(cacheKey);
                  if (cachedValue is not null && CheckTtlOfCache(cachedValue))
                  {
                        // Fire-and-forget. The cached value is returned at once even when a
                        // refresh is started; e.g. with a 24h TTL and 1h refresh interval, a
                        // 2h-old entry is returned and a refresh begins.
                        _ = RefreshCacheIfNeeded(cachedValue, request);
                        return new CapabilityFromCache<TCapabilityDto>(cachedValue.Model);
                  }

                  // With a default configured, no network check is made here; the caller gets the
                  // default and the background task attempts the download.
                  if (_capabilityConfigurationProvider.DefaultValue is not null)
                  {
                        _ = DownloadCapabilityInBackground(request);

                        return new CapabilityDefaultValue<TCapabilityDto>(_capabilityConfigurationProvider.DefaultValue);
                  }

                  if (!_networkStateProvider.IsInternetReachable)
                  {
                        return new InternetNotAvailable();
                  }

                  // Reached only when there is no usable cache entry and no default value.
                  var dataFromServer = await DownloadCapability(request);
                  if (dataFromServer is null)
                  {
                        return new ServiceNotAvailable();
                  }

                  await UpdateCache(dataFromServer, request);

                  _logger.LogOperationSucceeded($"Successfully read capability: {typeName}", typeName);

                  return new CapabilityDownloaded<TCapabilityDto>(dataFromServer);
            }
            finally
            {
                  _capabilityAccessSemaphore.Release();
            }
      }

      private bool CheckTtlOfCache(CacheData<TCapabilityDto> cachedValue)
      {
            // MaxValue means entries never expire; checking it first also avoids adding MaxValue
            // to a date, which would overflow and throw.
            if (_capabilityConfigurationProvider.CacheTimeToLive == TimeSpan.MaxValue)
            {
                  return true;
            }

            // Strictly greater: created 10:00 with a 30-minute TTL is valid at 10:29 but expired
            // at 10:30.
            return cachedValue.CreationDate + _capabilityConfigurationProvider.CacheTimeToLive > _dateTimeProvider.GetCurrentUtc();
      }

      private Task RefreshCacheIfNeeded(CacheData<TCapabilityDto> cache, CapabilityRequestDto request)
      {
            // Only an age strictly above the refresh interval triggers a download; the result of
            // that download lands in the cache for later calls.
            if (_dateTimeProvider.GetCurrentUtc() - cache.CreationDate > _capabilityConfigurationProvider.CacheTimeToRefresh)
            {
                  return DownloadCapabilityInBackground(request);
            }

            return Task.CompletedTask;
      }

      private async Task<TCapabilityDto?> DownloadCapability(CapabilityRequestDto request)
      {
            var dto = await _ccsDataDownloader.DownloadDataAsync(request).ConfigureAwait(false);

            // 429 and 5xx responses are treated as transient
            var isTransientError = dto?.StatusCode == System.Net.HttpStatusCode.TooManyRequests || //429
                (dto?.StatusCode >= System.Net.HttpStatusCode.InternalServerError && //500
                 dto?.StatusCode < (System.Net.HttpStatusCode)600); //599

            // A null response or a non-OK, non-transient status stores the default under this
            // request's key, so later calls hit the cache instead of retrying. For example, a 404
            // caches the default, while a 429 or 503 caches nothing.
            if (!isTransientError &&
                _capabilityConfigurationProvider.DefaultValue != null &&
                dto?.StatusCode != System.Net.HttpStatusCode.OK)
            {
                  // Cache the default value
                  await UpdateCache(_capabilityConfigurationProvider.DefaultValue, request);
            }

            // Data is read from the content whatever the status code; the result is null when the
            // response or its content is missing.
            return dto?.Content?.CapabilityData;
      }

      private Task DownloadCapabilityInBackground(CapabilityRequestDto request)
      {
            return Task.Run(async () =>
            {
                  // A zero timeout makes WaitAsync return false at once if another background
                  // download holds the semaphore; that task then ends without downloading or
                  // notifying subscribers.
                  var capabilityOperationStarted = await _backgroundDownloadSemaphore.WaitAsync(InstantReturnTimeout);
                  if(capabilityOperationStarted)
                  {
                        try
                        {
                              var data = await DownloadCapability(request);
                              if (data is not null)
                              {
                                    await UpdateCache(data, request);
                              }
                        }
                        catch (Exception ex)
                        {
                              // Logged rather than rethrown, because every caller discards the
                              // returned task.
                              _logger.Error(ex, "Background capability download failed.");
                        }
                        finally
                        {
                              // Subscribers are notified on success and failure alike, before the
                              // semaphore is released.
                              _requestProcessedSubject.OnNext(request);
                              _backgroundDownloadSemaphore.Release();
                        }
                  }
            });
      }
      
      /// <summary>
      /// A new Guid is generated for every write, under the same serialized-request key.
      /// </summary>
      private Task UpdateCache(TCapabilityDto data, CapabilityRequestDto request)
          => _cacheProvider.PutAsync(data, Guid.NewGuid(), GetCacheKey(request));
      /// <summary>
      /// Creates a cache key from the serialized request DTO
      /// </summary>
      /// <param name="requestDto">The request DTO to create a cache key for</param>
      /// <returns>A JSON string representation of the request DTO used as cache key</returns>
      private static string GetCacheKey(CapabilityRequestDto requestDto)
      {
            return JsonSerializer.Serialize(requestDto);
      }

    /// <inheritdoc />
    public IDisposable Subscribe(IObserver<CapabilityRequestDto> observer)
    {
        // Only background downloads publish; inline downloads in GetCapabilityData do not notify
        // observers.
        return _requestProcessedSubject.Subscribe(observer);
    }
}
