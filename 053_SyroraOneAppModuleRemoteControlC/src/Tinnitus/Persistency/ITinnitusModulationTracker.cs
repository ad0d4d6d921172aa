/*
 * Looks up the tinnitus modulation recorded for a program, given its program id.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;

namespace Syrora.OneApp.Module.RemoteControl.Core.Tinnitus.Persistency;

public interface ITinnitusModulationTracker
{
    Task<TinnitusModulation> GetModulationForProgram(int programId);
}
