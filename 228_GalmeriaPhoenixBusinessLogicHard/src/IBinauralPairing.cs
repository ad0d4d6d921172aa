namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Interface for binaura pairing
    /// </summary>
    [ServiceContract]
    public interface IBinauralPairing
    {
        /// <summary>
        /// Update pairing information
        /// </summary>
        /// <param name="sessionData">Data that needs to be updated in Data Array</param>
        [OperationContract]
        bool UpdatePairingInformation(SessionData sessionData);

        /// <summary>
        /// Sets the CROS Receiver pairing
        /// </summary>
        /// <param name="prodRegs">Pairing data</param>
        /// <param name="instrumentKey">Instrument hipc configuration</param>
        /// <param name="side">Right or left side of instrument that needs to be paired</param>
        [OperationContract]
        bool SetCROSReceiverPairing(ProdRegsValue[] prodRegs, Galmeria.Phoenix.HipcConfiguration instrumentKey, Galmeria.Phoenix.StrictSide side);

        /// <summary>
        /// Remove CROS Receiver pairing.
        /// </summary>
        /// <param name="prodRegs">Prod regs.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <returns>Is the pairing written to the instrument.</returns>
        [OperationContract]
        bool RemoveCROSReceiverPairing(ProdRegsValue[] prodRegs, Galmeria.Phoenix.StrictSide side);
    }
}
