namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade
{
    /// <summary>
    /// Detection result code
    /// </summary>
    public enum DetectionResultCode
    {
        /// <summary>
        /// Successful
        /// </summary>
        Successful = 0,

        /// <summary>
        /// Cloud Bad Request
        /// </summary>
        CloudBadRequest = 1,

        /// <summary>
        /// Cloud Bad Response
        /// </summary>
        CloudBadResponse = 2,

        /// <summary>
        /// Cloud Response NotFound
        /// </summary>
        CloudResponseNotFound = 3,

        /// <summary>
        /// Cloud Response Under Maintenance
        /// </summary>
        CloudResponseUnderMaintenance = 4,

        /// <summary>
        /// Cloud Response Failure
        /// </summary>
        CloudResponseFailure = 5,

        /// <summary>
        /// Cloud Response Timeout
        /// </summary>
        CloudResponseTimeout = 6,

        /// <summary>
        /// Instrument is Not Supported
        /// </summary>
        InstrumentNotSupported = 7,
        Success = Successful,
        BadRequest = CloudBadRequest,
        BadResponse = CloudBadResponse,
        NotFound = CloudResponseNotFound,
        UnderMaintenance = CloudResponseUnderMaintenance,
        Failure = CloudResponseFailure,
        Timeout = CloudResponseTimeout,
        // The names 174's StatusMessagesBuilder gives the detection results, in the same order as the codes (400 bad request,
        // 500 bad response, 404 not found; cannot get new firmware = under maintenance, service down = failure, no connection =
        // timeout, other = instrument not supported), as its UpgradeError names pair with 226's UpgradeError values
        NotRecognized400 = CloudBadRequest,
        NotRecognized500 = CloudBadResponse,
        NotRecognized404 = CloudResponseNotFound,
        NotRecognizedNoInternet = CloudResponseUnderMaintenance,
        NotRecognizedServiceDown = CloudResponseFailure,
        NotRecognizedNoInternetConnection = CloudResponseTimeout,
        NotRecognizedOther = InstrumentNotSupported,
        // Own values (174 HiFirmwareUpgradeViewModelBase counts a detected side with these results as connected; not iterated)
        RefreshFailed = 8,
        OtherSideConnected = 9
    }
}
