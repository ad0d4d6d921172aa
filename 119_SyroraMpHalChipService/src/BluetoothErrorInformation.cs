namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Bluetooth detail attached to a communication error, carrying the raw GATT or system status
    /// code and its text.
    /// </summary>
    public class BluetoothErrorInformation : AdditionalErrorInformation
    {
        /// <summary>
        /// Specifies the GATT status code or other system-specific Bluetooth error code of the error.
        /// </summary>
        public int GattStatus { get; set; }

        /// <summary>
        /// Specifies an error description of the error.
        /// </summary>
        public string GattErrorDescription { get; set; }

        /// <summary>
        /// When available, it tells which part of operation failed.
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>

        public override string ToString()
        {
            // Null strings are written as empty text, so unset properties do not make this throw.
            return string.Format("Gatt Status: {0}, Gatt description: {1}, Context: {2}", GattStatus, GattErrorDescription, Context);
        }
    }
}
