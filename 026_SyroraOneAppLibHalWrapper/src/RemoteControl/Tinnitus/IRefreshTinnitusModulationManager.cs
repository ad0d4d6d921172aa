namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus;

public interface IRefreshTinnitusModulationManager
{
    /// <summary>
    /// Refresh the current tinnitus modulation. Update callbacks: 
    /// - TinnitusModulation &lt;= GetTinnitusModulation
    /// </summary>
    Task Refresh();
}
