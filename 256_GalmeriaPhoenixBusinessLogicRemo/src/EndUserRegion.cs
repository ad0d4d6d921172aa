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

    // Another name the callers use for the same value.
    Undefined = ValueNotSet,
    NotMatch = NoMatch,
    MissingRegion = NoRegionAssigned,
    UserForgotPassword = 5
  }
}
