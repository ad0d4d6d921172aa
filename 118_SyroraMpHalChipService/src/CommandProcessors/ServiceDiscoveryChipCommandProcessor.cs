/*
 * Fills a ServiceDiscoveryChipCommand with the (id, version) pairs found by service discovery on
 * the interactive chip channel. It clears and fills the incoming command's Services list and
 * returns that same instance.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class ServiceDiscoveryChipCommandProcessor : InteractiveChipCommandProcessor
    {
        private readonly ILogger<ServiceDiscoveryChipCommandProcessor> logger;

        public ServiceDiscoveryChipCommandProcessor(ILogger<ServiceDiscoveryChipCommandProcessor> logger)
        {
            this.logger = logger;
        }

        public override Type ChipCommandType { get; } = typeof(ServiceDiscoveryChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
        {
            ServiceDiscoveryChipCommand discoverCommand = (ServiceDiscoveryChipCommand)chipCommand;
            // Clearing first means a reused command holds only the results of this discovery.
            discoverCommand.Services.Clear();
            var services = await commandParams.ExecutionContextInteractive.ChipChannel.ServiceDiscovery().ConfigureAwait(false);
            foreach (var service in services)
            {
                // A negative id cannot become a uint, so that service is logged and skipped while
                // the rest are still added.
                if (service.Id < 0)
                {
                    logger?.Error($"Cannot convert a negative service UID - ignoring the service. Service info [{service}]");
                    continue;
                }
                discoverCommand.Services.Add((Convert.ToUInt32(service.Id), service.Version));
            }
            return discoverCommand;
        }
    }
}
