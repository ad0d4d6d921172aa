/*
 * Pairs one configuration element with the value to write.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration;

public sealed record ConfigurationDataInput(ConfigurationElement Element, bool? Configuration);
