using System.Threading.Tasks;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.VolumePersistency;

/// <summary>
/// Interface to the application model for tinnitus.
/// </summary>
public interface IAppTinnitusPersistencyRepository
{
    /// <summary>
    /// Applies the persisted tinnitus volume for a given program id.
    /// </summary>
    /// <param name="programId">Program id.</param>
    Task ApplyPersistedTinnitusVolume(int programId);

    /// <summary>
    /// Saves the volume data.
    /// </summary>
    /// <param name="data">Volume data.</param>
    Task SaveVolumeData(TinnitusPersistenceVolume data);
}
