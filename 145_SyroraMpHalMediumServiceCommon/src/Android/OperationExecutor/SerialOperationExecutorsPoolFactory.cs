using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;
using Syrora.MpHal.MediumService.Common.Android.Device;
using Syrora.MpHal.MediumService.Common.Android.Schedule;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
    /// <summary>
    /// Builds serial operation executor pools that share the connection service, logger provider,
    /// action block factory and scheduled task factory given here.
    /// </summary>
    public class SerialOperationExecutorsPoolFactory : ISerialOperationExecutorsPoolFactory
    {
        private readonly IActionBlockFactory actionBlockFactory;
        private readonly IDeviceConnectionService deviceConnectionService;
        private readonly ILoggerProvider loggerProvider;
        private readonly IScheduledTaskFactory scheduledTaskFactory;
        private readonly ICreateBondCommandSerialExecutorFactory createBondCommandSerialExecutorFactory;

        public SerialOperationExecutorsPoolFactory(IDeviceConnectionService deviceConnectionService, ILoggerProvider loggerProvider,
            ICreateBondCommandSerialExecutorFactory createBondCommandSerialExecutorFactory,
            IActionBlockFactory actionBlockFactory,
            IScheduledTaskFactory scheduledTaskFactory)
        {
            this.loggerProvider = loggerProvider;
            this.deviceConnectionService = deviceConnectionService;
            this.createBondCommandSerialExecutorFactory = createBondCommandSerialExecutorFactory;
            this.actionBlockFactory = actionBlockFactory;
            this.scheduledTaskFactory = scheduledTaskFactory;
        }

        public ISerialOperationExecutorsPool Create(ICommandResponseFiltersProvider commandResponseFiltersProvider)
        {
            // The bond command executor factory's Create is called once for every pool built. The
            // response filters provider is the only per-call input.
            var pool = new SerialOperationExecutorsPool(deviceConnectionService,
                commandResponseFiltersProvider, createBondCommandSerialExecutorFactory.Create(), actionBlockFactory, scheduledTaskFactory, loggerProvider);
            return pool;
        }
    }
}
