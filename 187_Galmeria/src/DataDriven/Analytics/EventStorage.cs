/*
 * Declares a disposable storage that saves any EventBase-derived event and takes a default region,
 * plus a factory building storage from analytics configuration and country.
 */
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.DataDriven.Analytics
{
    internal interface IEventStorage : IDisposable
    {
        void Save<T>(T @event) where T : EventBase;

        void SetDefaultRegion(string region);
    }

    internal interface IEventStorageFactory
    {
        IEventStorage CreateStorageByConfiguration(AnalyticsConfiguration configuration, string country);
    }
}
