namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    /// <summary>
    /// Reports a bond state change for the device at Address. It carries no GATT connection, so
    /// connection-based device checks close the chain for it.
    /// </summary>
    public class BondStateChangedResponse : BluetoothResponse, IMessageWithDeviceAddress
    {
        public BondStateChangedResponse(string address, BluetoothBond bondState)
        {
            Address = address;
            BondState = bondState;
        }

        public string Address { get; }

        public BluetoothBond BondState { get; }
    }
}
