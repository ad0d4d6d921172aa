namespace Syrora.MpHal.MediumService
{
    /// <summary>
    /// WithResponse waits for an ATT acknowledgement. WithoutResponse gets no confirmation of
    /// delivery.
    /// </summary>
    public enum CharacteristicWriteType
    {
        /// <summary>
        ///     Same as silabs.com_BleGattClient_WriteWithResp
        /// </summary>
        WithResponse,

        /// <summary>
        ///     Same as silabs.com_BleGattClient_WriteWithoutResp
        /// </summary>
        WithoutResponse
    }
}
