namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;

public interface IRefreshProgramManager
{
    /// <summary>
    /// Refresh the current program.
    /// This one method must be called for both Gatt and Utl communication mode:
    /// - Programs == GetPrograms available/enabled/UtlCategory
    /// - ActiveProgram == ActiveProgram active
    /// </summary>
    Task Refresh();
}
