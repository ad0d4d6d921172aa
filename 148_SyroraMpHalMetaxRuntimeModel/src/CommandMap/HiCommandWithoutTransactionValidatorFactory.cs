/*
 * Lists the name prefixes of commands that CommandMapLoader marks as not requiring a transaction.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class HiCommandWithoutTransactionValidatorFactory
    {
        public IHiCommandWithoutTransactionValidator[] Create()
        {
            // Each call returns a new array, which the loader builds once and keeps in a static
            // field. The entries are prefixes of full dotted names, so "detect_info", "dfu_server"
            // and "ping_service" cover every command under those paths. A command matching any
            // entry skips the transaction flag, so the order of entries does not matter.
            return new IHiCommandWithoutTransactionValidator[]
            {
                new HiCommandWithoutTransactionValidator("session.open_session"),
                new HiCommandWithoutTransactionValidator("session.close_session"),
                new HiCommandWithoutTransactionValidator("session.start_transaction"),
                new HiCommandWithoutTransactionValidator("session.commit_transaction"),
                new HiCommandWithoutTransactionValidator("session.cancel_transaction"),
                new HiCommandWithoutTransactionValidator("session.open_transaction_pipeline"),
                new HiCommandWithoutTransactionValidator("session.take_access_semaphore"),
                new HiCommandWithoutTransactionValidator("session.release_access_semaphore"),
                new HiCommandWithoutTransactionValidator("detect_info"),
                new HiCommandWithoutTransactionValidator("dfu_server"),
                new HiCommandWithoutTransactionValidator("ping_service"),
                new HiCommandWithoutTransactionValidator("general.internal.opcodes.shutdownBootRegulator"),
                new HiCommandWithoutTransactionValidator("general.internal.opcodes.prepareDFI"),
                new HiCommandWithoutTransactionValidator("general.internal.opcodes.getDFIStats"),
                new HiCommandWithoutTransactionValidator("general.internal.opcodes.nvramErase"),
                new HiCommandWithoutTransactionValidator("general.internal.opcodes.imageChecksum"),
                new HiCommandWithoutTransactionValidator("general.internal.opcodes.finalizeDFI"),
                new HiCommandWithoutTransactionValidator("general.internal.opcodes.writeCertChain"),
            };
        }
    }
}
