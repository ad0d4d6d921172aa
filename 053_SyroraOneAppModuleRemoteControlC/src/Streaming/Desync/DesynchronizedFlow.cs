using Syrora.OneApp.Module.RemoteControl.Core.Common;
using Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Desync;

/// <summary>
/// Opens the sheet telling that the two instruments ran different programs.
/// </summary>
internal sealed class DesynchronizedFlow : IDesynchronizedFlow
{
    private readonly BottomSheetFlow _bottomSheetFlow;

    public DesynchronizedFlow(BottomSheetFlow bottomSheetFlow)
    {
        _bottomSheetFlow = bottomSheetFlow;
    }

    public Task StartProgramDesynchronizedInfoAsync() => _bottomSheetFlow.OpenAsync<ProgramDesynchronizedBottomSheetViewModel>();
}
