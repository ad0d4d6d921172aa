using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    public interface IProdRegsConverter
    {
        /// <summary>
        /// Transfers the TinnitusVolumeControlState from the source prod regs to the destination prod regs if the new state indicates more control.
        /// The logic is that if custom or favorite is set somewhere, it is transferred to any position with lesser control.
        /// </summary>
        /// <param name="sourceProdRegs">The source prodregs.</param>
        /// <param name="destinationProdRegs">The destination prodregs.</param>
        /// <param name="side">The side whose state to transfer.</param>
        /// <returns><c>true</c>If the stated is changed, <c>false</c>otherwise.</returns>
        bool TransferTinnitusVolumeControlState(Sideable<HIProdRegs> sourceProdRegs, Sideable<HIProdRegs> destinationProdRegs, StrictSide side);
    }
}
