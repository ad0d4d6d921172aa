/*
 * Base class for HAL callback handlers tied to one upgrade session and detect id. Derived handlers
 * call EnsureMediumConnectionAndQueueAction. It checks the callback's medium session against the
 * stored upgrade session, then logs the message and hands the work to the action queue under the
 * upgrade session id instead of running it on the callback thread.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    internal class QueuedHalCallbacksBase : ILoggable
    {
        protected readonly string HiUpgradeSessionId;
        protected readonly string DetectId;
        public ILogging Logging => Logger;
        protected readonly ILogging Logger;
        protected readonly IActionQueue ActionQueue;

        protected readonly IHiUpgradeSessionStorage UpgradeSessionStorage;

        protected QueuedHalCallbacksBase(string hiUpgradeSessionId, string detectId, IHiUpgradeSessionStorage upgradeSessionStorage, IActionQueue actionQueue, ILogging logger)
        {
            Logger = logger;
            ActionQueue = actionQueue;
            UpgradeSessionStorage = upgradeSessionStorage;
            HiUpgradeSessionId = hiUpgradeSessionId;
            DetectId = detectId;
        }

        /// <summary>
        /// Validation happens at callback time, before queuing. A failed check throws
        /// InvalidDataException, and the queued action never runs.
        /// </summary>
        protected void EnsureMediumConnectionAndQueueAction(string mediumSessionId, string message, Action action, [CallerMemberName] string callingMethod = null)
        {
            if (!IsValidCallback(mediumSessionId, callingMethod))
            {
                throw new InvalidDataException(callingMethod + " validation failed - see log for more information");
            }

            // The upgrade session id is the queue context, so actions from every handler of one
            // session share that context.
            QueueAction(HiUpgradeSessionId, message, action);
        }

        private void QueueAction(string context, string message, Action action)
        {
            this.Log().Info(message);
            ActionQueue.QueueAction(context, action);
        }

        /// <summary>
        /// Returns true only if the session exists, its medium session id matches ignoring case,
        /// and its detect id equals this handler's. Each failure is logged with the calling
        /// method's name.
        /// </summary>
        private bool IsValidCallback(string mediumSessionId, string callingMethod)
        {
            var upgradeSession = UpgradeSessionStorage.GetHiUpgradeSessionForRead(HiUpgradeSessionId);

            if (upgradeSession == null)
            { 
                // A missing session is logged as Fatal, while the two mismatches below are logged
                // as Error.
                this.Log().Fatal(callingMethod + " validation failed: No session for " + HiUpgradeSessionId + ".");
                return false;
            }

            if (!string.Equals(upgradeSession.MediumSessionId, mediumSessionId, StringComparison.OrdinalIgnoreCase))
            {
                this.Log().Error($"{callingMethod} validation failed: medium ID mismatch: Session: {upgradeSession.MediumSessionId}, Callback: {mediumSessionId}.");
                return false;
            }

            // Unlike the medium id comparison above, this uses the default Equals of the stored
            // detect id, with no case folding.
            if (!upgradeSession.DetectId.Equals(DetectId))
            {
                this.Log().Error($"{callingMethod} validation failed: detect ID mismatch: Session: {upgradeSession.DetectId}, Callback: {DetectId}.");
                return false;
            }

            return true;
        }
    }
}
