/*
 * Declares an asynchronous per-program check of whether tinnitus modulation is changeable, and a
 * way to clear stored data.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.Tinnitus.Persistency;

public interface ITinnitusModulationChangeableManager
{
    public Task<bool> IsChangeableForProgram(int programId);
    public Task ClearStoredData();
}
