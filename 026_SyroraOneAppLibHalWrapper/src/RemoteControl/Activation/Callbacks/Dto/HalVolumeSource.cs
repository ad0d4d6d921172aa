/*
 * Volume sources with implicit values: Main is 0, Streaming is 1 and Tinnitus is 2.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public enum HalVolumeSource
{
    Main,
    Streaming,
    Tinnitus
}
