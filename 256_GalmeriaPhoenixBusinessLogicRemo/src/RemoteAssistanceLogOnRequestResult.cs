/*
 * Defines cloud operation result codes and a serializable log-on result that pairs one of them
 * with a request id and a region. Many enum names are aliases that share one value, so a check
 * against Success also accepts Ok. The Success factory fills in the success code. IsSuccessful is
 * recomputed from OperationResult on each read and is never serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  /// <summary>
  /// The first 13 names take the values 0 through 12 implicitly, and the aliases reuse those
  /// values. A switch therefore cannot list, for example, both UserCancelled and UserCancelledLogIn
  /// (both 3) as separate cases.
  /// </summary>
  public enum RemoteAssistanceCloudOperationResult {
    Success,
    InternetConnectionError,
    RequiredRoleNotAssigned,
    UserCancelledLogIn,
    UserForgotPassword,
    ServiceNotAvailable,
    RegionMissing,
    UserNotFound,
    B2CProblem,
    Error,
    Fail,
    Busy,
    NotAllowed,

    // Other names the callers use for the same values.
    NoInternet = InternetConnectionError,
    NoRole = RequiredRoleNotAssigned,
    UserCancelled = UserCancelledLogIn,
    ResetPasswordRequired = UserForgotPassword,
    Ok = Success,
    UserCanceledLogOn = UserCancelledLogIn,
    EndUserForgotPassword = UserForgotPassword,
    NoConnection = InternetConnectionError,
    GuestRegionMissing = RegionMissing,
    GuestUserNotFound = UserNotFound,
    RemoteAssistanceCloudHcpRoleNotAssigned = RequiredRoleNotAssigned,
    UnknownError = Error,
    /// <summary>
    /// The explicit values continue from NotAllowed (12), so 13 through 19 stay distinct from every
    /// earlier name.
    /// </summary>
    ConnectionError = 13,
    Timeout = 14,
    NoUserRegion = 15,
    UserReady = 16,
    GuestUserJoined = 17,
    RemoteAssistanceCloudAvailability = 18,
    RemoteAssistanceCloudNotLoggedIn = 19
  }

  [DataContract]
  public class RemoteAssistanceLogOnRequestResult {
    public RemoteAssistanceLogOnRequestResult() { }

    public RemoteAssistanceLogOnRequestResult(Guid requestId, string region, RemoteAssistanceCloudOperationResult operationResult) {
      RequestId = requestId;
      OperationResult = operationResult;
      Region = region;
    }

    public static RemoteAssistanceLogOnRequestResult Success(Guid requestId, string region) {
      return new RemoteAssistanceLogOnRequestResult(requestId, region, RemoteAssistanceCloudOperationResult.Success);
    }

    [DataMember]
    public Guid RequestId { get; set; }

    [DataMember]
    public RemoteAssistanceCloudOperationResult OperationResult { get; set; }

    [DataMember]
    public string Region { get; set; }

    [IgnoreDataMember]
    public bool IsSuccessful => OperationResult == RemoteAssistanceCloudOperationResult.Success;
  }
}
