/*
 * Errors a fitting service can report, numbered 1 to 8, with Unknown at 0 as the default. Several
 * concern authentication or authorization that is missing, repeated or rejected.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public enum FittingServiceError
	{
		Unknown = 0,
		FittingOperationRejectedDueToNoAuthentication = 1,
		FittingOperationRejectedDueToNoAuthorization = 2,
		AuthenticationAttemptWhileAlreadyAuthenticated = 3,
		InconsistentNumberOfWritesToFittingTransportIn = 4,
		FittingTransportMtUexceeded = 5,
		ExchangeCapabilitiesCalledWhenNotAllowed = 6,
		FittingMessageProtocolError = 7,
		AuthorizationRejectedDueToOtherClientWithHigherPriority = 8
	}
}
