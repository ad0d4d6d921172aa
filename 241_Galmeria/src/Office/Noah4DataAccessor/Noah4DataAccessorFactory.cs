/*
 * Supplies one shared factory that builds Noah4 data accessors on demand. Each accessor gets the
 * injected module API factory and a logger made from this factory's own logging. Logging is
 * optional and may be absent.
 */
using System;

using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Office.Noah4DataAccessor
{
    [Export(typeof(Galmeria.Office.DataProvider.IDataAccessorFactory), IsSingleton = true)]
    public sealed class Noah4DataAccessorFactory : IDataAccessorFactory, ILoggable
    {
        public ILogging Logging
        {
            get
            {
                // Returns null when no logger was injected, since the optional Lazy parameter
                // defaults to null. Otherwise the Lazy's Value is created on first read.
                return this.logging?.Value;
            }
        }

        [ImportingConstructor]
        public Noah4DataAccessorFactory(IModuleApiFactory moduleApiFactory, [Instance(IsOptional = true)] Lazy<ILogging<Noah4DataAccessorFactory>> logging = null)
        {
            this.moduleApiFactory = moduleApiFactory;
            this.logging = logging;
        }

        public string DataProviderId
        {
            get
            {
                return "Noah4";
            }
        }

        public IDataAccessor Create()
        {
            // Every call returns a new accessor, and all of them share the same module API
            // factory. The accessor's logger is built from whatever this.Log() yields for this
            // factory.
            return new Noah4DataAccessor(this.moduleApiFactory, LoggingExtension.CreateLogging<Noah4DataAccessor>(this.Log()));
        }

        private readonly Lazy<ILogging<Noah4DataAccessorFactory>> logging;
        private readonly IModuleApiFactory moduleApiFactory;
    }
}
