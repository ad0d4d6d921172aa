namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// Layer identity codes to be used in SequenceResult>
    /// </summary>
    public enum LayerCode
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Operation layer
        /// </summary>
        Operation = 1,

        /// <summary>
        /// Sequence layer
        /// </summary>
        SequenceLayer = 2,

        /// <summary>
        /// Pif2 layer.
        /// </summary>
        Pif2Transport = 3,

        /// <summary>
        /// BLE.
        /// </summary>
        BleTransport = 4,

        /// <summary>
        /// Medium layer
        /// </summary>
        Medium = 5,

        /// <summary>
        /// Command layer (result of a check command).
        /// </summary>
        Command = 6,

        /// <summary>
        /// Remote function (UTL) layer.
        /// </summary>
        RemoteFunction = 7
    }

    /// <summary>
    /// Status values from the medium layer. The value 1 is not defined.
    /// </summary>
    public enum MediumStatusCode
    {
        Ok = 0,
        MediumError = 2,
        ResponseWithCrcError = 3,
        LinkNack = 4
    }
}
