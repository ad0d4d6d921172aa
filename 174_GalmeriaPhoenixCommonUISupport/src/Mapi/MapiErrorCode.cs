namespace Galmeria.Phoenix.CommonUI.Support.Mapi
{
  /// <summary>
  /// Values follow the Simple MAPI return codes, so the gaps (4, 6 to 8, 13 and others) are codes
  /// this enum does not name. Casting a returned int that is not listed still yields an enum value,
  /// just one without a name. Check with Enum.IsDefined if a named member matters.
  /// </summary>
  public enum MapiErrorCode : int
  {
    /// <summary>
    /// The function was successful.
    /// </summary>
    SuccessSuccess = 0,
    /// <summary>
    /// The user canceled one of the dialog boxesôfor example, the logon
    /// dialog box or the address book dialog box.
    /// </summary>
    MapiEUserAbort = 1,
    /// <summary>
    /// One or more unspecified errors occurred.
    /// </summary>
    MapiEFailure = 2,
    /// <summary>
    /// Logon failed.
    /// </summary>
    MapiELogOnFailure = 3,
    /// <summary>
    /// There was insufficient memory to proceed.
    /// </summary>
    MapiEInsufficientMemory = 5,
    /// <summary>
    /// There were too many file attachments.
    /// </summary>
    MapiETooManyFiles = 9,
    /// <summary>
    /// There were too many recipients.
    /// </summary>
    MapiETooManyRecipients = 10,
    /// <summary>
    /// A specified attachment was not found.
    /// </summary>
    MapiEAttachmentNotFound = 11,
    /// <summary>
    /// The specified attachment could not be opened.
    /// </summary>
    MapiEAttachmentOpenFailure = 12,
    /// <summary>
    /// The recipient could not be resolved.
    /// </summary>
    MapiEUnknownRecipient = 14,
    /// <summary>
    /// The recipient type was not MAPI_TO, MAPI_CC, or MAPI_BCC.
    /// </summary>
    MapiEBadRecipientType = 15,
    /// <summary>
    /// The text in the message was too large.
    /// </summary>
    MapiETextTooLarge = 18,
    /// <summary>
    /// A recipient matched more than one of the recipient descriptor structures
    /// and MAPI_DIALOG was not set. No address resolution was performed.
    /// </summary>
    MapiEAmbiguousRecipient = 21,
    /// <summary>
    /// One or more recipients in Phoenix Alert have invalid email address formatting.
    /// </summary>
    MapiEInvalidRecipients = 25,
    /// <summary>
    /// The message contained unicode, but unicode is not supported by this MAPI Version.
    /// </summary>
    MapiEUnicodeNotSupported = 27
  }
}
