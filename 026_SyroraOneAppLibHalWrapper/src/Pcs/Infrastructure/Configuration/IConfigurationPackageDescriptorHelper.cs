/*
 * Parses a string into a ConfigurationPackageDescriptor.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Configuration;

internal interface IConfigurationPackageDescriptorHelper
{
    ConfigurationPackageDescriptor Parse(string input);
}
