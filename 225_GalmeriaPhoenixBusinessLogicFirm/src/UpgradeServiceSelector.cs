/*
 * Picks the online or the offline firmware upgrade data engine, either from an upgrade session's
 * preferred update mode or from a mode passed in directly. The session storage and both engines
 * are held as Lazy. Each is created only when its Value is first read, so an engine that is never
 * chosen is never built.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    [Export(typeof(IUpgradeServiceSelector), IsSingleton = true)]
    public class UpgradeServiceSelector : IUpgradeServiceSelector
    {
        private readonly Lazy<IHiUpgradeSessionStorage> upgradeSessionStorage;
        private readonly Lazy<IFirmwareUpgradeDataEngineV2> onlineFirmwareUpgradeDataEngineV2;
        private readonly Lazy<IFirmwareUpgradeDataEngineV2> offlineFirmwareUpgradeDataEngineV2;

        [ImportingConstructor]
        public UpgradeServiceSelector(
            Lazy<IHiUpgradeSessionStorage> upgradeSessionStorage,
            [Instance("Online")] Lazy<IFirmwareUpgradeDataEngineV2> onlineFirmwareUpgradeDataEngineV2,
            [Instance("Offline")] Lazy<IFirmwareUpgradeDataEngineV2> offlineFirmwareUpgradeDataEngineV2)
        {
            this.upgradeSessionStorage = upgradeSessionStorage;
            this.onlineFirmwareUpgradeDataEngineV2 = onlineFirmwareUpgradeDataEngineV2;
            this.offlineFirmwareUpgradeDataEngineV2 = offlineFirmwareUpgradeDataEngineV2;
        }

        public IFirmwareUpgradeDataEngineV2 GetFirmwareUpgradeDataEngine(string upgradeSessionId)
        {
            var upgradeSession = this.upgradeSessionStorage.Value.GetHiUpgradeSessionForRead(upgradeSessionId);
            // An unknown session id is an argument error and does not fall back to a default
            // engine.
            if (upgradeSession == null)
            {
                throw new ArgumentException("Provided upgradeSessionId is invalid. There is no upgrade session with id " + upgradeSessionId);
            }

            // Any mode other than Online selects the offline engine, including Offline and any
            // other UpdateMode value. Only Online selects the online engine.
            if (upgradeSession.PreferredUpdateMode != UpdateMode.Online)
            {
                return this.offlineFirmwareUpgradeDataEngineV2.Value;
            }

            return this.onlineFirmwareUpgradeDataEngineV2.Value;
        }

        public IFirmwareUpgradeDataEngineV2 GetFirmwareUpgradeDataEngine(UpdateMode preferredUpdateMode)
        {
            // Same rule as the session-based overload, so both overloads pick the same engine for
            // a given mode.
            if (preferredUpdateMode != UpdateMode.Online)
            {
                return this.offlineFirmwareUpgradeDataEngineV2.Value;
            }

            return this.onlineFirmwareUpgradeDataEngineV2.Value;
        }
    }
}
