using System;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Use this to create a DetectionController instances.
    /// </summary>
    public class DetectionControllerFactory : IDetectionControllerFactory
    {
        private readonly IChipService chipService;
        private readonly IPortAdvertisementCallbackFactory callbackFactory;
        private readonly ILoggerProvider loggerProvider;

        /// <summary>
        /// Create a new DetectionControllerFactory.
        /// </summary>
        /// <param name="chipService">Chip service.</param>
        /// <param name="callbackFactory">Port advertisement callback factory.</param>
        /// <param name="loggerProvider">Logger provider.</param>
        public DetectionControllerFactory(IChipService chipService, IPortAdvertisementCallbackFactory callbackFactory, ILoggerProvider loggerProvider)
        {
            this.chipService = chipService ?? throw new ArgumentNullException(nameof(chipService));
            this.callbackFactory = callbackFactory ?? throw new ArgumentNullException(nameof(callbackFactory));
            // loggerProvider is not null-checked, unlike the other two dependencies, so a null
            // provider is passed through to every controller this factory creates.
            this.loggerProvider = loggerProvider;
        }

        /// <inheritdoc />
        public IDetectionController Create(string sessionId)
        {
            // Each call builds a new controller for the given session; the chip service, callback
            // factory and logger provider are shared by all of them.
            return new DetectionController(chipService, callbackFactory, loggerProvider, sessionId);
        }
    }
}
