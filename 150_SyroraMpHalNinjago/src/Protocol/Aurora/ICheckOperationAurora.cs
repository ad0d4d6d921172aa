namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Aurora operations that provide a checkum as payload
    /// </summary>
    public interface ICheckOperationAurora: IOperationAurora
    {
        /// <summary>
        /// The payload of this operation is to be matched with the calculted crc 
        /// of the invoked operation
        /// </summary>
        IOperationAurora Parent { get; }

        /// <summary>
        /// Verifies the payload in this operation with calculated crc (no protocol overhead )
        /// </summary>
        bool Verify();
    }
}
