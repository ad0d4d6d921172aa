using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Raised when pairing ends; Status is the device result code.
    /// </summary>
    public delegate void OnPairingEndEvent(object sender, byte Status, uint Serial, byte[] BdAddr);

    public enum IoCapability : byte
    {
        DisplayOnly = 0,
        DisplayYesNo = 1,
        KeyboardOnly = 2,
        NoIO = 3,
        KeyboardDisplay = 4,
        Reject = 5,
        // Names the callers use.
        NO_INPUT_NO_OUTPUT = NoIO,
        // Names the callers use.
        IO_NONE = NoIO,
    }

    /// <summary>
    /// Initiator keys use the low byte and responder keys the high byte, so both fit in one ushort.
    /// </summary>
    [Flags]
    public enum KeyDistribution : ushort
    {
        None = 0,
        ResponderEncCentral = 0x0100,
        InitiatorEncCentral = 0x0001,
        ResponderID = 0x0200,
        InitiatorID = 0x0002,
        // Names the callers use.
        NONE = None,
        // Names the callers use.
        DEFAULT = InitiatorEncCentral | ResponderEncCentral | InitiatorID | ResponderID, SIGNING = 0x0404, TEAMMATE = 0x0808,
    }

    /// <summary>
    /// Flexible sits outside the plain true or false choice of the pairing request.
    /// </summary>
    public enum MitmSetting : byte
    {
        NotRequired = 0,
        Required = 1,
        Flexible = 2,
        // Names the callers use.
        MITM_NOT_REQUIRED = NotRequired,
        // Names the callers use.
        PREFER_NO = 3,
    }

    /// <summary>
    /// P192 and P256 can be combined when both kinds of out-of-band data are present.
    /// </summary>
    [Flags]
    public enum OobDataSetting : byte
    {
        None = 0,
        P192 = 1,
        P256 = 2,
        // Names the callers use.
        OOB_NOT_PRESENT = None,
        // Names the callers use.
        DISABLE = None,
    }

    public enum SecurityType : byte
    {
        Encrypted = 0,
        EncryptedBonded = 1,
        Authenticated = 2,
        AuthenticatedBonded = 3,
        RefreshEncryption = 4,
        // Names the callers use.
        BONDING = EncryptedBonded, MITM_BONDING = AuthenticatedBonded,
    }
}
