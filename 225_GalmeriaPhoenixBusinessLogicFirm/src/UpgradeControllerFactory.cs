/*
 * Chooses which firmware upgrade controller handles an instrument from three injected instances:
 * wired, wireless offline and wireless online. GetUpgradeController looks up the fitting session
 * and reads the instrument on the requested side. It maps that instrument's
 * SupportsWirelessUpgrade flag to a communication mode. Wired instruments get the wired
 * controller, and wireless ones get the offline or online controller depending on the preferred
 * update mode. GetWirelessUpgradeController takes the flag directly and rejects wired instruments
 * with an exception. A missing session or instrument key yields null, so callers must handle a
 * null controller.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    [Export(typeof(IUpgradeControllerFactory))]
    class UpgradeControllerFactory : IUpgradeControllerFactory, ILoggable
    {
        public ILogging Logging { get; private set; }

        /// <summary>
        /// The factory returns these same stored instances on every call rather than creating new
        /// controllers.
        /// </summary>
        private readonly IFirmwareUpgradeController wiredUpgradeController;

        private readonly IFirmwareUpgradeWirelessController offlineWirelessUpgradeController;
        private readonly IFirmwareUpgradeWirelessController onlineWirelessUpgradeController;

        private readonly ISessionStorage sessionStorage;

        /// <summary>
        /// Each named parameter is filled from the export with that name; WiredUpgradeController,
        /// for example, is exported under "Wired".
        /// </summary>
        [ImportingConstructor]
        public UpgradeControllerFactory(
            [Instance("Wired")] 
            IFirmwareUpgradeController wiredUpgradeController,
            
            [Instance("WirelessOffline")] 
            IFirmwareUpgradeWirelessController offlineWirelessUpgradeController,
            [Instance("WirelessOnline")] 
            IFirmwareUpgradeWirelessController onlineWirelessUpgradeController,
            
            ISessionStorage sessionStorage,
            [Instance(IsOptional = true)] ILogging<UpgradeControllerFactory> logging = null)
        {
            this.wiredUpgradeController = wiredUpgradeController;
            this.offlineWirelessUpgradeController = offlineWirelessUpgradeController;
            this.onlineWirelessUpgradeController = onlineWirelessUpgradeController;
            this.sessionStorage = sessionStorage;
            Logging = logging;
        }

        public IFirmwareUpgradeController GetUpgradeController(string fittingSessionId, StrictSide side, UpdateMode preferredUpdateMode, string logBeginning)
        {
            // For an unknown session id, TryGetSessionData logs a debug entry, this method adds a
            // warning, and the caller gets null.
            if (!TryGetSessionData(fittingSessionId, logBeginning, out var sessionData))
            {
                this.Log().Warn(logBeginning + " No session data with Id " + fittingSessionId);
                return null;
            }

            var communicationMode = GetUpgradeCommunicationMode(sessionData, side, logBeginning);

            switch (communicationMode)
            {
                case UpgradeCommunicationMode.Wired:
                    return wiredUpgradeController;
                case UpgradeCommunicationMode.Wireless:
                    // Any preferred mode other than Offline picks the online controller; for
                    // example, a wireless-capable instrument with UpdateMode.Offline gets the
                    // offline controller.
                    return preferredUpdateMode == UpdateMode.Offline ? offlineWirelessUpgradeController : onlineWirelessUpgradeController;
                // Undefined means the side had no instrument key; that case and any unlisted value
                // both give null.
                case UpgradeCommunicationMode.Undefined:
                    return null;
                default:
                    return null;
            }
        }

        public IFirmwareUpgradeWirelessController GetWirelessUpgradeController(bool supportsWirelessUpgrade, UpdateMode preferredUpdateMode, string logBeginning)
        {
            var communicationMode = GetUpgradeCommunicationMode(supportsWirelessUpgrade);

            switch (communicationMode)
            {
                case UpgradeCommunicationMode.Wireless:
                    return preferredUpdateMode == UpdateMode.Offline ? offlineWirelessUpgradeController : onlineWirelessUpgradeController;
                case UpgradeCommunicationMode.Wired:
                    // Passing false for supportsWirelessUpgrade always ends here with an exception
                    // instead of returning null.
                    throw new InvalidOperationException($"illegal instrument for {nameof(GetWirelessUpgradeController)}: supports wireless upgrade {supportsWirelessUpgrade}");
                case UpgradeCommunicationMode.Undefined:
                    return null;
                default:
                    return null;
            }
        }

        private UpgradeCommunicationMode GetUpgradeCommunicationMode(SessionData sessionData, StrictSide side, string logBeginning)
        {
            var instrumentSelectionForSide = sessionData.InstrumentSelection;
            // Null-conditional access means a missing selection, a missing entry for the side or a
            // missing key all end up as Undefined.
            var hipcConfiguration = instrumentSelectionForSide?.Value(side)?.InstrumentKey;
            if (hipcConfiguration == null)
            {
                this.Log().Warn($"{logBeginning} No instrument key at {side}");
                return UpgradeCommunicationMode.Undefined;
            }
            // This line is reached only after the key check above succeeded. For example, an
            // instrument with a key and SupportsWirelessUpgrade set to true yields Wireless.
            return GetUpgradeCommunicationMode(sessionData.InstrumentSelection.Value(side).SupportsWirelessUpgrade);
            
        }

        private UpgradeCommunicationMode GetUpgradeCommunicationMode(bool supportsWirelessUpgrade)
        {
            // False maps to Wired and true to Wireless; this overload has no third outcome.
            return supportsWirelessUpgrade == false
                ? UpgradeCommunicationMode.Wired
                : UpgradeCommunicationMode.Wireless;
        }

        private bool TryGetSessionData(string fittingSessionId, string logBeginning, out SessionData sessionData)
        {
            // The session is fetched for read only, and a null result is the only failure case.
            sessionData = sessionStorage.GetSessionForRead(fittingSessionId);

            if (sessionData != null)
            {
                return true;
            }

            this.Log().Debug(logBeginning + " failed, invalid session id: " + fittingSessionId);
            return false;
        }
    }
}
