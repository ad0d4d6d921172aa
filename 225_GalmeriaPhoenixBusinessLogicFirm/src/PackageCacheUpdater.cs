/*
 * Writes downloaded firmware packages into the HI upgrade session store, or clears them from it,
 * for one session id and one side. Both are fixed when an instance is created through the factory
 * delegate. Each write opens a write transaction, makes sure both package collections exist,
 * applies the change and commits. If the session cannot be obtained, the class only logs a
 * warning. The non-singleton export means each factory call yields a new instance.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    [Export(typeof(PackageCacheUpdater), IsSingleton = false)]
    public class PackageCacheUpdater : ILoggable
    {
        /// <summary>
        /// Callers supply the session id and side; the storage and logging are injected.
        /// </summary>
        [ImportingFactory]
        public delegate PackageCacheUpdater Factory(string hiUpgradeSessionId, StrictSide side);

        private readonly string hiUpgradeSessionId;
        private readonly StrictSide side;
        private readonly IHiUpgradeSessionStorage hiUpgradeSessionStorage;
        private readonly Lazy<ILogging<PackageCacheUpdater>> logging;

        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public PackageCacheUpdater(
            string hiUpgradeSessionId,
            StrictSide side,
            IHiUpgradeSessionStorage hiUpgradeSessionStorage,
            [Instance(IsOptional = true)] Lazy<ILogging<PackageCacheUpdater>> logging = null)
        {
            this.hiUpgradeSessionId = hiUpgradeSessionId;
            this.side = side;
            this.hiUpgradeSessionStorage = hiUpgradeSessionStorage;
            this.logging = logging;
        }

        /// <summary>
        /// Keeps a single package per side, so a new package replaces any earlier one for that
        /// side.
        /// </summary>
        public virtual void UpdateCache(string serialNumber, FirmwareUpdatePackage firmwareUpdatePackage)
        {
            UpdateCache(session => session.UpdatePackages.Assign(side, new UpdatePackageData(firmwareUpdatePackage, serialNumber)), serialNumber);
        }

        /// <summary>
        /// Keys the package by its internal instrument model within the side's dictionary. A
        /// package with the same model replaces the earlier one, while packages for different
        /// models coexist.
        /// </summary>
        public void UpdateCacheForInternalInstrumentModel(string serialNumber, FirmwareUpdatePackage firmwareUpdatePackage)
        {
            var iim = firmwareUpdatePackage.UpdatePackageIdentificationData.InternalInstrumentModel;
            UpdateCache(session => session.UpdatePackagesForIIM.Value(side)[iim] = new UpdatePackageData(firmwareUpdatePackage, serialNumber), serialNumber);
        }

        /// <summary>
        /// Both collections are created before the action runs because the per-model action indexes
        /// into the side's dictionary and would fail on null. The commit happens inside the using
        /// block, before the transaction is disposed. The debug message is reached only when the
        /// session was obtained.
        /// </summary>
        private void UpdateCache(System.Action<HiUpgradeSession> updatePackagesAction, string serialNumber)
        {
            if (!hiUpgradeSessionStorage.TryGetOrCreateHiUpgradeSessionForWrite(hiUpgradeSessionId, out var hiUpgradeSessionTransaction))
            {
                this.Log().Warn($"Could not get or create upgrade session with id '{hiUpgradeSessionId}'.");
                return;
            }

            using (hiUpgradeSessionTransaction)
            {
                if(hiUpgradeSessionTransaction.Session.UpdatePackages == null)
                {
                    hiUpgradeSessionTransaction.Session.UpdatePackages = new Sideable<UpdatePackageData>();
                }

                if(hiUpgradeSessionTransaction.Session.UpdatePackagesForIIM == null)
                {
                    // Both sides get a dictionary, so an action for either side can index into it.
                    hiUpgradeSessionTransaction.Session.UpdatePackagesForIIM = new Sideable<UpdatePackageDataDict>
                    {
                        Left = new UpdatePackageDataDict(),
                        Right = new UpdatePackageDataDict()
                    };
                }

                updatePackagesAction(hiUpgradeSessionTransaction.Session);

                hiUpgradeSessionTransaction.Commit();
            }
            this.Log().Debug($"PackageCacheUpdater.UpdateCache - Package successfully added to cache '{hiUpgradeSessionId}' side: '{side}' serialNumber: '{serialNumber}'");
        }

        /// <summary>
        /// Clears only this instance's side: the single package is set to null and the per-model
        /// dictionary is replaced with an empty one. Unlike UpdateCache, missing collections are
        /// left null rather than created.
        /// </summary>
        public virtual void ClearCache()
        {
            if (!hiUpgradeSessionStorage.TryGetOrCreateHiUpgradeSessionForWrite(hiUpgradeSessionId, out var hiUpgradeSessionTransaction))
            {
                this.Log().Warn($"Could not get or create upgrade session with id '{hiUpgradeSessionId}'.");
                return;
            }

            using (hiUpgradeSessionTransaction)
            {
                hiUpgradeSessionTransaction.Session.UpdatePackages?.Assign(side, null);
                hiUpgradeSessionTransaction.Session.UpdatePackagesForIIM?.Assign(side, new UpdatePackageDataDict());

                hiUpgradeSessionTransaction.Commit();
            }
            this.Log().Debug($"PackageCacheUpdater.ClearCache - Cache successfully cleared for upgrade session '{hiUpgradeSessionId}' side: '{side}'");
        }
    }
}
