/*
 * Tells whether a command needs no transaction by an ordinal, case-sensitive prefix match. A
 * prefix such as "dfu_server" also matches "dfu_server.x" and "dfu_serverX".
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class HiCommandWithoutTransactionValidator : IHiCommandWithoutTransactionValidator
    {
        private readonly string providerPathPrefix;

        public HiCommandWithoutTransactionValidator(string providerPathPrefix)
        {
            this.providerPathPrefix = providerPathPrefix;
        }

        public bool IsWithoutTransaction(string commandName)
        {
            return commandName.StartsWith(providerPathPrefix, StringComparison.Ordinal);
        }
    }
}
