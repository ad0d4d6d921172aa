/*
 * Models each outcome of fetching a capability as a closed set of result types. A capability can
 * come from the cache, be downloaded or be a default value, or the fetch fails because there is no
 * Internet or the service is unavailable. Callers tell the outcomes apart by matching on these
 * concrete types.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Result
{
    /// <summary>
    /// A result of trying to retrieve a given capability.
    /// </summary>
    public abstract class CapabilityResult
    {
        private protected CapabilityResult()
        { }
    }

    [Open]
    public class CapabilityRetrieved<TCapabilityDto> : CapabilityResult
    {
        /// <summary>
        /// Only the three sealed subclasses below call this. They differ only by type, so the type
        /// alone tells where the value came from.
        /// </summary>
        private protected CapabilityRetrieved(TCapabilityDto capabilityDto)
        {
            this.CapabilityDto = capabilityDto;
        }

        public TCapabilityDto CapabilityDto { get; }
    }

    public sealed class CapabilityFromCache<TCapabilityDto> : CapabilityRetrieved<TCapabilityDto>
    {
        public CapabilityFromCache(TCapabilityDto capabilityDto)
            : base(capabilityDto)
        { }
    }

    public sealed class CapabilityDownloaded<TCapabilityDto> : CapabilityRetrieved<TCapabilityDto>
    {
        public CapabilityDownloaded(TCapabilityDto capabilityDto)
            : base(capabilityDto)
        { }
    }

    public sealed class CapabilityDefaultValue<TCapabilityDto> : CapabilityRetrieved<TCapabilityDto>
    {
        public CapabilityDefaultValue(TCapabilityDto capabilityDto)
            : base(capabilityDto)
        { }
    }

    /// <summary>
    /// Indicates that a given <seealso cref="InternalFramework.Capabilities.ICapability" /> could not be retrieved
    /// because an Internet connection is not available.
    /// </summary>
    public sealed class InternetNotAvailable : CapabilityResult
    {
        public InternetNotAvailable()
        { }
    }

    /// <summary>
    /// Carries no failure detail, unlike the retrieved results, which carry the capability.
    /// </summary>
    public sealed class ServiceNotAvailable : CapabilityResult
    {
        public ServiceNotAvailable()
        { }
    }
}
