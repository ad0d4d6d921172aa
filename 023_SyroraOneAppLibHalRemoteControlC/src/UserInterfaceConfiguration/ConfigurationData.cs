/*
 * Holds the configured action for each user interface case, each entry optionally listing the
 * actions that case supports.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration
{
    public sealed class ConfigurationData
    {
        public ConfigurationData()
        {
            ConfigurationItems = new Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue>();
        }

        /// <summary>
        /// Keeps the caller's dictionary itself rather than a copy, so later edits by the caller
        /// show up here.
        /// </summary>
        public ConfigurationData(Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> configurationItems)
        {
            ConfigurationItems = configurationItems;
        }

        public IDictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> ConfigurationItems { get; }
    }

    /// <summary>
    /// Omitting SupportedConfigValues leaves it null rather than an empty array.
    /// </summary>
    public sealed record ConfigurationItemValue(
                UserInterfaceConfigurationEnums.UserInterfaceAction Value,
                UserInterfaceConfigurationEnums.UserInterfaceAction[] SupportedConfigValues = null);
}
