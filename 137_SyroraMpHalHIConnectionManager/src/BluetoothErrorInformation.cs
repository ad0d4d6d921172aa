/*
 * Bluetooth error detail: a GATT status code, its text description and a context string, all
 * settable after construction.
 */
namespace Syrora.MpHal.HIConnectionManager
{
    public class BluetoothErrorInformation : AdditionalErrorInformation
    {
        public int GattStatusCode { get; set; }
        public string GattErrorDescription { get; set; }
        public string Context { get; set; }
    }
}
