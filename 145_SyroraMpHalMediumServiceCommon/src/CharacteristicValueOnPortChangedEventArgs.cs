namespace Syrora.MpHal.MediumService.Common
{
    /// <summary>
    /// Characteristic value on port changed event argumentes.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class CharacteristicValueOnPortChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CharacteristicValueOnPortChangedEventArgs" /> class.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="serviceUid">The service uid.</param>
        /// <param name="characteristicUid">The characteristic uid.</param>
        /// <param name="value">The updated value.</param>
        public CharacteristicValueOnPortChangedEventArgs(string port, string serviceUid, string characteristicUid, byte[] value)
        {
            Port = port;
            ServiceUid = serviceUid;
            CharacteristicUid = characteristicUid;
            Value = value;
        }

        /// <summary>
        /// Gets the port.
        /// </summary>
        /// <value>The port.</value>
        public string Port { get; }

        /// <summary>
        /// Gets the service uid.
        /// </summary>
        /// <value>The service uid.</value>
        public string ServiceUid { get; }

        /// <summary>
        /// Gets the characteristic uid.
        /// </summary>
        /// <value>The characteristic uid.</value>
        public string CharacteristicUid { get; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public byte[] Value { get; }
    }
}
