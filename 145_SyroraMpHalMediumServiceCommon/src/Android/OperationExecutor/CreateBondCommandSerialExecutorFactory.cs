/*
 * Creates bond executors that share the logger provider and action block factory given here.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
    public class CreateBondCommandSerialExecutorFactory : ICreateBondCommandSerialExecutorFactory
    {
        private readonly ILoggerProvider logging;
        private readonly IActionBlockFactory actionBlockFactory;

        public CreateBondCommandSerialExecutorFactory(ILoggerProvider loggerProvider, IActionBlockFactory actionBlockFactory)
        {
            this.logging = loggerProvider;
            this.actionBlockFactory = actionBlockFactory;
        }

        /// <summary>
        /// Each call returns a new executor with its own block and guard timestamp. Bonds spaced
        /// out by one executor are therefore not spaced against another executor's bonds.
        /// </summary>
        public ICreateBondCommandSerialExecutor Create()
        {
            return new CreateBondCommandSerialExecutor(this.logging, this.actionBlockFactory);
        }
    }
}
