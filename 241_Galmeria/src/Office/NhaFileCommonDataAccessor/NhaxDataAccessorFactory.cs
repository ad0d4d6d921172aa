using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Factory for the legacy file based NHA-based data provider implementation.
    /// 
    /// This factory injects a new implementation instance of IDataAccessor with an instance of
    /// ILogging of NhaxDataAccessorFactory while a unique instance of IAccessStrategyFactory
    /// is taken from the container with a lifetime this factory instance.
    /// This is NOT in general the recommended way of using the Service Locator pattern, but is
    /// justified as we want to be able to construct multiple IDataAccessor instances from
    /// this factory. 
    /// </summary>
    [Export(typeof(IDataAccessorFactory), IsSingleton = true)]
    public class NhaxDataAccessorFactory : IDataAccessorFactory, ILoggable
    {
        public ILogging Logging { get; private set; }
        private readonly IAccessStrategyFactory accessStrategyFactory;

        [ImportingConstructor]
        public NhaxDataAccessorFactory(IAccessStrategyFactory accessStrategyFactory, [Instance(IsOptional = true)] ILogging<NhaxDataAccessorFactory> logging = null)
        {
            this.accessStrategyFactory = accessStrategyFactory;
            Logging = logging;
        }

        /// <summary>
        /// Identifier under which this data provider is selected.
        /// </summary>
        public string DataProviderId { get { return "Nhax"; } }

        /// <summary>
        /// Each call builds a new accessor, sharing this factory's access-strategy factory and its
        /// log.
        /// </summary>
        public IDataAccessor Create()
        {
            return new NhaxDataAccessor(accessStrategyFactory, this.Log());
        }
    }
}
