namespace Galmeria.Phoenix.BusinessLogic.DemoFlex {
    /// <summary>
    /// Undefined is the default (0), so an unset Result never counts as Success.
    /// </summary>
    public enum PackageRequestResult {
        Undefined,
        Success,
        ServerError,
        NoInternet,
        CancelledByUser
    }
}
