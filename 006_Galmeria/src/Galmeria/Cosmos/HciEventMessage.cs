namespace Galmeria.Cosmos
{
#region ENUMS

#region HCI_OGF

/// <summary>
/// HCI opcode group field values. They are placed in the upper bits of the command opcode, and 0x07
/// is not defined here.
/// </summary>
public enum HciOgf : byte
{
    LinkControl = 0x01, //!< OGF for Link control commands (Inquiry, paging etc)
    LinkPolicy = 0x02, //!< OGF for Link policy commands (hold mode, sniff etc)
    ControlBaseBand = 0x03, //<! control and configure baseband
    Informational = 0x04, //<! informational hci commands
    Status = 0x05,  //<! for hci event return of internal error information
    Testing = 0x06,  //<! Testing mode and pseudo debug hci cmds
    LE = 0x08, //<! OGF for Bluetooth v4.0 features
};

#endregion

#region HCI_EVENT_CODES

/// <summary>
/// HCI event codes as they appear on the wire. Only the subset handled here is listed.
/// </summary>
public enum HciEventCode : byte
{
    NONE = 0x00,
    INQUERY_COMPLETE = 0x01,
    INQUERY_RESULT = 0x02,
    CONNECTION_COMPLETE = 0x03,
    CONNECTION_REQUEST = 0x04,
    DISCONNECTION_COMPLETE = 0x05,
    AUTHENTICATION_COMPLETE = 0x06,
    REMOTE_NAME_REQUEST_COMPLETE = 0x07,
    ENCRYPTION_CHANGE = 0x08,
    CHANGE_CONNECTION_LINK_KEY_COMPLETE = 0x09,
    MASTER_LINK_KEY_COMPLETE = 0x0A,
    READ_REMOTE_SUPPORTED_FEATURES_COMPLETE = 0x0B,
    READ_REMOTE_VERSION_INFO_COMPLETE = 0x0C,
    QOS_SETUP_COMPLETE = 0x0D,

    COMMAND_COMPLETE = 0x0E,
    COMMAND_STATUS = 0x0F,
};

#endregion

#endregion
}
