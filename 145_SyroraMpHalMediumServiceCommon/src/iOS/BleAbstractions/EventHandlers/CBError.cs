namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;

/// <summary>
/// Core Bluetooth error codes; they apply only when ErrorDomain is CBError.
/// </summary>
public static class CBError
{
    /// Unknown error.
    /// General unknown reason.
    public const int Unknown = 0;
    /// Invalid Parameters.
    public const int InvalidParameters = 1;
    /// Invalid Handle.
    public const int InvalidHandle = 2;
    /// Not Connected.
    public const int NotConnected = 3;
    /// Out Of Space.
    public const int OutOfSpace = 4;
    /// Operation Cancelled.
    public const int OperationCancelled = 5;
    /// Connection Timeout.
    public const int ConnectionTimeout = 6;
    /// Peripheral Disconnected.
    public const int PeripheralDisconnected = 7;
    /// UUID Not Allowed.
    public const int UuidNotAllowed = 8;
    /// Already Advertising.
    public const int AlreadyAdvertising = 9;
    /// Connection Failed.
    public const int ConnectionFailed = 10;
    /// Connection Limit Reached.
    public const int ConnectionLimitReached = 11;
    /// Unknown devie.
    public const int UnknownDevice = 12;
    /// Operation Not Supported.
    public const int OperationNotSupported = 13;
}
