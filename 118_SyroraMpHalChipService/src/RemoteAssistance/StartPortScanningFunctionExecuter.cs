/*
 * Handles the remote call registered under the StartPortScanningAsync name. It reads the scan mode
 * and scanning type from the call's arguments and starts port scanning on the end-user session.
 * Each port found is pushed back over the remote-assistance transport as its own "PortDetected"
 * package. The call itself returns no reply package.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.LoggingInterface;
using System.Linq;

#nullable enable
namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    internal class StartPortScanningFunctionExecuter : IFunctionExecuter<IRemoteAssistanceEndUserTransport>
    {
        private readonly ILoggerProvider? loggerProvider;

        public string FunctionName { get; } = nameof(IInstrumentDiscovery.StartPortScanningAsync);

        public StartPortScanningFunctionExecuter(ILoggerProvider? loggerProvider = null)
        {
            this.loggerProvider = loggerProvider;
        }


        public async Task<HalFunctionPackage?> ExecuteAsync(FunctionContext context, IRemoteAssistanceEndUserTransport parameter)
        {
            var callback = new EndUserPortScanningCallback(parameter.Transport, loggerProvider);
            // Single throws if the arguments hold none, or more than one, of this argument kind;
            // the same holds for the scanning type below.
            var portScanMode = context.Arguments.OfType<PortScanModeFunctionArgument>().Single().Value;

            var scanningType = context.Arguments.OfType<ScanningTypeFunctionArgument>().Single().Value;
            await parameter.SessionState.StartPortScanningAsync(callback, portScanMode, scanningType).ConfigureAwait(false);

            // Null means no result package; detected ports arrive only through the callback.
            return null;
        }

        private class EndUserPortScanningCallback : IPortScanningCallback
        {
            private readonly IRemoteAssistanceTransport transport;
            private readonly ILogger? logger;

            internal EndUserPortScanningCallback(IRemoteAssistanceTransport transport, ILoggerProvider? loggerProvider)
            {
                this.transport = transport;
                logger = loggerProvider?.GetLogger<EndUserPortScanningCallback>();
            }

            public Task PortDetected(string port)
            {
                // With no logger, the package carries a null Trigger and RemoteTraceId 0.
                var scope = logger?.GetScope();
                var package = new HalFunctionPackage
                {
                    Trigger = scope?.Trigger,
                    RemoteTraceId = scope?.TraceId ?? 0,
                    Name = "PortDetected",
                    Port = port
                };
                // Each port is a separate send on the "HalDetectPort" channel, and the returned
                // task is that send.
                return transport.SendAsync(package, "HalDetectPort");
            }

            public Task WaitForDetectionCompletion()
            {
                // Completes at once; nothing is buffered here, since each PortDetected call has
                // already sent its package.
                return Task.CompletedTask;
            }
        }
    }
}
#nullable disable
