using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using JetBrains.Annotations;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;

/// <summary>
/// The description text will change depending on the properties on the streamer and the phone
/// </summary>
[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public sealed class StreamingEqualizerInstructionViewModel : ReactiveObject, INavigationAware, IContainBackButton
{
    /// <summary>
    /// Command to return to last page
    /// </summary>
    public ICommand GoBackCommand { get; }
    
    /// <summary>
    /// Whether or not the streaming instruments supports the use of the equalizer and supports streaming with the given phone
    /// </summary>
    [SuppressMessage("ReSharper", "PropertyCanBeMadeInitOnly.Global", Justification = "Compiler issues")]
    public bool HasMfiAshaAndSupportedDarwins { get; }

    /// <summary>
    /// The command and the flag are fixed once here; later changes to the instruments or to phone
    /// streaming support do not update the shown text.
    /// </summary>
    public StreamingEqualizerInstructionViewModel(ISessionStateTracker sessionStateTracker,
        IHearingInstrumentsStateTracker hearingInstrumentsStateTracker, IStreamingEqualizerFlow streamingEqualizerFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(streamingEqualizerFlow.GoBackAsync);
        bool hasDarwin = sessionStateTracker.CurrentState.HasDarwinOrHigherInstruments();
        bool isStreamingAllowed = hearingInstrumentsStateTracker.IsHiStreamingSupportedBySystem;
        // Both conditions must hold: Darwin or newer instruments, and streaming from this phone
        // supported by the system.
        HasMfiAshaAndSupportedDarwins = hasDarwin && isStreamingAllowed;
    }
}
