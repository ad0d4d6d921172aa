/*
 * Decides whether an application performance event may be reported by testing its ActionType
 * against a blacklist of patterns from the capability service. The blacklist is fetched once,
 * lazily, on the first Validate call. Fetching retries with back-off until a retrieved capability
 * arrives. The resulting predicate is cached in the lazy task and reused by every later call. An
 * event passes only if no pattern rejects it.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using DynamicData.Kernel;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.InternalFramework.Synchronization;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.LogPoints.Features.MobileDevice.Models;

namespace Syrora.OneApp.Lib.LogPoints.Features.MobileDevice;

internal sealed class ApplicationPerformanceEventValidator : IApplicationPerformanceEventValidator
{
    private const char WildcardCharacter = '*';

    private readonly AsyncLazy<Func<ApplicationPerformanceEvent, bool>> _validator;

    public ApplicationPerformanceEventValidator(ICapabilityClient<OneAppCapabilityDto> capabilityClient)
    {
        _validator = new AsyncLazy<Func<ApplicationPerformanceEvent, bool>>(() => InitializeValidator(capabilityClient));
    }

    private Task<Func<ApplicationPerformanceEvent, bool>> InitializeValidator(ICapabilityClient<OneAppCapabilityDto> capabilityClient)
    {
        // Any result other than CapabilityRetrieved is thrown as an exception so the retry
        // operator subscribes again, waiting 2 to the power of the attempt index in seconds. A
        // null blacklist becomes empty, and the Aggregate seeded with true then lets every event
        // pass.
        return Observable.FromAsync(capabilityClient.GetCapabilityData)
            .Do(capabilityResult =>
            {
                if (capabilityResult is not CapabilityRetrieved<OneAppCapabilityDto>)
                {
                    throw new ArgumentException("Capability is not retrieved", nameof(capabilityResult));
                }
            })
            .OfType<CapabilityRetrieved<OneAppCapabilityDto>>()
            .RetryWithBackOff<CapabilityRetrieved<OneAppCapabilityDto>, Exception>((_, i) => TimeSpan.FromSeconds(Math.Pow(2, i)))
            .Select(x => x.CapabilityDto.PerformanceActionTypeBlacklist ?? Array.Empty<string>())
            .Select(x => x.Select(CreateBlacklistValidator))
            .Select(x => (Func<ApplicationPerformanceEvent, bool>)(a => x.Aggregate(true, (acc, validator) => acc && validator(a))))
            .ToTask();
    }

    private static Func<ApplicationPerformanceEvent, bool> CreateBlacklistValidator(string pattern)
    {
        // A trailing '*' means prefix matching: "UX.*" is cut to "UX." and rejects
        // "UX.ApplicationStart.Cold". A lone "*" gives an empty prefix, which rejects every event.
        // Other patterns reject only an exactly equal ActionType.
        if (pattern.EndsWith(WildcardCharacter))
        {
            return performanceEvent => !performanceEvent.ActionType.StartsWith(pattern[..^1]);
        }

        return performanceEvent => performanceEvent.ActionType != pattern;
    }

    public async Task<bool> Validate(ApplicationPerformanceEvent performanceEvent)
    {
        // Every caller awaits the same lazy task, so the first validations wait until the
        // capability is retrieved, for as long as the retries run.
        var validate = await _validator;
        return validate(performanceEvent);
    }
}
