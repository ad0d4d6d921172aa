namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl;
