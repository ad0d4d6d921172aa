/*
 * Integer codes for errors in the CBAttError domain, numbered 0 to 19, with Success as 0. Compare
 * them against IPeripheralError.Code when its ErrorDomain is CBAttError. CBError holds the codes
 * of the other domain. Because they are int constants, they compare with Code without a cast.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;

public static class CBAttError
{
    public const int Success = 0;
    public const int InvalidHandle = 1;
    public const int ReadNotPermitted = 2;
    public const int WriteNotPermitted = 3;
    public const int InvalidPdu = 4;
    public const int InsufficientAuthentication = 5;
    public const int RequestNotSupported = 6;
    public const int InvalidOffset = 7;
    public const int InsufficientAuthorization = 8;
    public const int PrepareQueueFull = 9;
    public const int AttributeNotFound = 10;
    public const int AttributeNotLong = 11;
    public const int InsufficientEncryptionKeySize = 12;
    public const int InvalidAttributeValueLength = 13;
    public const int UnlikelyError = 14;
    public const int InsufficientEncryption = 15;
    public const int UnsupportedGroupType = 16;
    public const int InsufficientResources = 17;
    public const int DatabaseOutOfSync = 18;
    public const int ValueNotAllowed = 19;
}
