namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  /// <summary>
  /// ValueNotSet is the default, meaning no region check has finished yet.
  /// </summary>
  public enum EndUserRegion {
    ValueNotSet,

    Match,

    NoMatch,

    NoRegionAssigned,

    UserNotFound,

    // Other names the callers use; Undefined is not shown to be ValueNotSet.
    Undefined = 200,
    NotMatch = NoMatch,
    MissingRegion = NoRegionAssigned,
    UserForgotPassword = 5
  }
}
