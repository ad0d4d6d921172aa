/*
 * Reads the application brand and the optional customer name from the backend document
 * "PlatformConfiguration.BrandInfo" the first time either property is read, then serves the cached
 * values. The flag is checked outside the lock, so threads that read before it is set may each run
 * the load, but the lock keeps their field writes from interleaving.
 */
namespace Galmeria.Phoenix.Configuration.Composition;

using System;
using Syrora.MpConfig;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;

[Export(typeof(IBrandInfoProvider), IsSingleton = true)]
public class FittingSoftwareBrandInfoProvider : IBrandInfoProvider
{
    private readonly object initializeLock = new();
    private string? applicationBrand;
    private string? customer;
    private bool isInitialized;
    private readonly IConfigurationBackendReaderService backendService;

    public string ApplicationBrand
    {
        get
        {
            if (!this.isInitialized)
            {
                this.Initialize();
            }

            return this.applicationBrand!;
        }
    }

    public string? Customer
    {
        get
        {
            if (!this.isInitialized)
            {
                this.Initialize();
            }

            return this.customer;
        }
    }

    [ImportingConstructor]
    public FittingSoftwareBrandInfoProvider(IConfigurationBackendReaderService backendService)
    {
        this.backendService = backendService;
    }

    private void Initialize()
    {
        lock (this.initializeLock)
        {
            var brandInfo = this.backendService.RetrieveDocument("PlatformConfiguration.BrandInfo");
            // A missing ApplicationBrand element throws before the flag is set, so the next
            // property read retries the load; a missing Customer element simply leaves the
            // customer null.
            this.applicationBrand = brandInfo.Element("ApplicationBrand")?.Value
                ?? throw new InvalidOperationException("Missing 'ApplicationBrand' in PlatformConfiguration.BrandInfo");
            this.customer = brandInfo.Element("Customer")?.Value;
            this.isInitialized = true;
        }
    }
}
