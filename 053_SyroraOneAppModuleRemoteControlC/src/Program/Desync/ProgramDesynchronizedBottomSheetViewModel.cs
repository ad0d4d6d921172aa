using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;

/// <summary>
/// The sheet shown when the two hearing aids run different programs: OK puts both aids on the program shown in
/// the app and closes the sheet.
/// </summary>
public sealed class ProgramDesynchronizedBottomSheetViewModel : ReactiveObject
{
    public ProgramDesynchronizedBottomSheetViewModel(IProgramManager programManager, BottomSheetFlow flow)
    {
        OkCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var current = programManager.CurrentProgram;
            if (current != null && current.AreDesynchronized() && current.Selected != null)
            {
                await programManager.SetProgramAsync(current.Selected);
            }

            await flow.GoBackAsync();
        });
    }

    public ICommand OkCommand { get; }
}
