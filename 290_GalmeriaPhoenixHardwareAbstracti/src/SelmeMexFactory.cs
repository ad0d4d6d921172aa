/*
 * Singleton factory whose Create builds a fresh accessor, state machine and wrapper each time, so
 * every wrapper has its own device session state.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [Export(typeof(ISelmeMexFactory), IsSingleton = true)]
    internal class SelmeMexFactory : ISelmeMexFactory
    {
        readonly Lazy<ILogging<SelmeMexFactory>> logging;

        [ImportingConstructor]
        public SelmeMexFactory([Instance(IsOptional = true)] Lazy<ILogging<SelmeMexFactory>> logging = null)
        {
            this.logging = logging;
        }

        ISelmeMexWrapper ISelmeMexFactory.Create()
        {
            // When the optional logger source is absent, both objects get null loggers; the
            // accessor receives a newly created FittingSystemFactory, not the exported one.
            ISelmeMexAccessor selmeMexAccessor = new SelmeMexAccessor(new FittingSystemFactory(), logging?.Value.CreateLogger<SelmeMexAccessor>());
            IStateMachine stateMachine = new StateMachine(selmeMexAccessor, logging?.Value.CreateLogger<StateMachine>());
            return new SelmeMexWrapper(stateMachine);
        }
    }
}
