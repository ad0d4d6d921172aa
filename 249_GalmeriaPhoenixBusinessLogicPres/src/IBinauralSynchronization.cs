namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

using Galmeria.Phoenix;

/// <summary>
/// Data required to do binaural synchronization.
/// </summary>
public interface IBinauralSynchronization
{
    /// <summary>
    /// Performs binaural synchronization.
    /// </summary>
    /// <param name="prodRegs">The production registers to be synchronized.</param>
    /// <param name="instrumentSelectionData">the instrument selection data.</param>
    void PerformBinauralSynchronization(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData);
}
