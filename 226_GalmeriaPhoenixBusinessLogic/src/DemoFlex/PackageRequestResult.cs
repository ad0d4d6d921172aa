namespace Galmeria.Phoenix.BusinessLogic.DemoFlex {
    /// <summary>
    /// Undefined is the default (0), so an unset Result never counts as Success.
    /// </summary>
    public enum PackageRequestResult {
        Undefined,
        Success,
        ServerError,
        NoInternet,
        CancelledByUser,
        Successful = Success,
        Failed = 5,
        BadResponse = 6,
        InvalidPackage = 7,
        Latency = 8,
        Maintenance = 9,
        NoSuitablePackage = 10,
        // The names 174's AvailablePackagesCache / DemoFlexSupport use (no network, server error, success; package information available = success)
        NoNetworkConnectionError = NoInternet,
        AccessOrLoggingError = ServerError,
        SUCCESS = Success,
        PackageInformationAvailable = Success,
        // 174 DemoFlexWizardViewModelBase: a corrupt package (own value)
        DataCorruption = 11
    }
}
