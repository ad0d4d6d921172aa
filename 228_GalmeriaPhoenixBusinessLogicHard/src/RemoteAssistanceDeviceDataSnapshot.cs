namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.Runtime.Serialization;

    /// <summary>
    /// DeviceDataSnapshot for remote assistance
    /// </summary>
    [DataContract]
    public class RemoteAssistanceDeviceDataSnapshot : IGenericDataObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serializedDeviceData">Serialized device data object</param>
        public RemoteAssistanceDeviceDataSnapshot(string serializedDeviceData)
        {
            // Data contract deserialization sets SerializedDeviceData without running this
            // constructor. The private setter is still enough for that.
            SerializedDeviceData = serializedDeviceData;
        }

        /// <summary>
        /// Serialized device data object
        /// </summary>
        [DataMember]
        public string SerializedDeviceData { get; private set; }

        /// <summary>
        /// Creates a copy
        /// </summary>
        public IGenericDataObject Copy()
        {
            // The copy shares the same string reference. Strings are immutable, so the copy still
            // cannot affect the original.
            return new RemoteAssistanceDeviceDataSnapshot(SerializedDeviceData);
        }
    }
}
