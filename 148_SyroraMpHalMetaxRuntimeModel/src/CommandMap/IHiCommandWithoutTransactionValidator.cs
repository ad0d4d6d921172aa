/*
 * Answers, per command name, whether that command runs without a transaction.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal interface IHiCommandWithoutTransactionValidator
    {
        bool IsWithoutTransaction(string commandName);
    }
}
