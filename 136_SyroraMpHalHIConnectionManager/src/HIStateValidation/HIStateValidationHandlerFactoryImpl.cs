namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    using System;
    using System.Linq;

    /// <summary>
    /// Provides an implementation of the HIStateValidationHandler factory.
    /// </summary>
    public class HIStateValidationHandlerFactoryImpl : IHIStateValidationHandlerFactory
    {
        private readonly IHIStateValidationHandler<HIStateValidationArgs>[] handlers;

        /// <summary>
        /// Initializes a new instance of the HIStateValidationHandlerFactoryImpl class.
        /// </summary>
        /// <param name="handlers">
        /// A array of IHIStateValidationHandler instances, representing the validation handlers to be registered in the factory.
        /// </param>
        public HIStateValidationHandlerFactoryImpl(IHIStateValidationHandler<HIStateValidationArgs>[] handlers)
        {
            this.handlers = handlers;
        }

        /// <summary>
        /// Creates and returns the appropriate HIStateValidationHandler based on the reconnect type.
        /// </summary>
        /// <param name="reconnectType">The reconnect type indicating the type of HI state validation to be performed.</param>
        /// <returns>The HIStateValidationHandler instance that handles the specified reconnect type.</returns>
        public IHIStateValidationHandler<HIStateValidationArgs> Create(ReconnectType reconnectType)
        {
            // Memory returns a single handler with no chain. FittingId builds a five-step chain.
            // Any other value falls through to the throw.
            switch (reconnectType)
            {
                case ReconnectType.Memory:
                // A standard reconnect validates by serial number, as the stored-settings check does.
                case ReconnectType.Standard:
                    // Returns null if no storage handler was registered.
                    return handlers.FirstOrDefault(h => h is HIConfigurationStorageValidationHandler);
                case ReconnectType.FittingId:
                // An online reconnect validates by fitting identity and version, as the fitting id check does.
                case ReconnectType.Online:
                    // The chain order matters. Reading the revision and app state runs first, so
                    // the revision and app state checks have data. The fitting id is read only
                    // after both pass, and it is compared last. Reordering would validate unset
                    // data.
                    var firstHandler = handlers.FirstOrDefault(h => h is ReadSoftwareRevisionStringAndAppStateValidationHandler);
                    if (firstHandler != null)
                    {
                        firstHandler
                            .SetNext(handlers.FirstOrDefault(h => h is SoftwareRevisionStringValidationHandler)!)
                            .SetNext(handlers.FirstOrDefault(h => h is AppStateValidationHandler)!)
                            .SetNext(handlers.FirstOrDefault(h => h is ReadFittingIdValidationHandler)!)
                            .SetNext(handlers.FirstOrDefault(h => h is FittingIdValidationHandler)!);
                    }

                    return firstHandler;
            }

            // Reached for every ReconnectType other than Memory and FittingId.
            throw new ArgumentException($"Not supported connection type {reconnectType}");
        }
    }
}
