/*
 * Tracks which instrument sides are connected while a REM tool is active and decides when to show
 * a disconnected notice or a store-data error. Initialize must run first, since it subscribes the
 * three handlers on the main thread. EnteredRemTool seeds both connection records from the
 * currently connected sides. Side-change events then replace the current record but only add to
 * the history. REM deactivation and store completion use those records and the fitting session id.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Launcher;

namespace Galmeria.Phoenix.CommonUI.Support.RemSettings
{
    /// <summary>
    /// Base class for REM settings modules.
    /// </summary>
    public abstract class RemSettingsModuleBase : Module, IRemSessionSupport
    {
        protected Lazy<IFittingSupport> FittingSupport { get; }

        private readonly Lazy<IKnowConnectedSides> knowConnectedSides;

        private readonly Lazy<IRemSystemLauncher> remSystemLauncher;

        /// <summary>
        /// Between EnteredRemTool calls, wasConnected only gains sides, while isConnected is
        /// rebuilt on every change, so the two can differ.
        /// </summary>
        private Sideable<bool> wasConnected = new Sideable<bool>();
        private Sideable<bool> isConnected = new Sideable<bool>();

        private bool IsAnySideConnected => isConnected.Left || isConnected.Right;

        protected abstract void ShowDisconnectedNotification();

        protected abstract void ShowStoreDataError();

        protected RemSettingsModuleBase(
            IModuleSupport moduleSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IRemSystemLauncher> remSystemLauncher,
            Lazy<IKnowConnectedSides> knowConnectedSides)
            : base(moduleSupport)
        {
            this.FittingSupport = fittingSupport;
            this.knowConnectedSides = knowConnectedSides;
            this.remSystemLauncher = remSystemLauncher;
        }

        public override void Initialize()
        {
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged, EventThread.MainThread);
            this.SubscribeToEvent<RemDeactivatedEvent>(this.OnRemDeactivated, EventThread.MainThread);
            this.SubscribeToEvent<RemStoreDataCompletedEvent>(this.OnRemStoreDataCompleted, EventThread.MainThread);
        }

        /// <summary>
        /// Indicates if any instruments has been connected while the tool has been active.
        /// </summary>
        public bool WasAnySideConnected => this.wasConnected.Left || this.wasConnected.Right;

        /// <summary>
        /// Indicates if any instruments has been disconnected while the tool has been active.
        /// </summary>
        public bool HasAnySideBeenDisconnected => (this.wasConnected.Left && !this.isConnected.Left) || (this.wasConnected.Right && !this.isConnected.Right);

        public void EnteredRemTool()
        {
            // Both records are replaced on entry so that sides from an earlier visit to the tool
            // are not counted.
            isConnected = new Sideable<bool>();
            wasConnected = new Sideable<bool>();
            foreach (var side in this.knowConnectedSides.Value.ConnectedSides)
            {
                isConnected.Assign(side, true);
                wasConnected.Assign(side, true);
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // This is built fresh so that a side missing from e.NewSides is not carried over. For
            // example, Left+Right followed by only Left leaves isConnected with Left, while
            // wasConnected keeps both, so HasAnySideBeenDisconnected becomes true.
            var newIsConnected = new Sideable<bool>();

            foreach (var side in e.NewSides)
            {
                newIsConnected.Assign(side, true);
                wasConnected.Assign(side, true);
            }

            isConnected = newIsConnected;
        }

        private void OnRemStoreDataCompleted(RemStoreDataCompletedEvent e)
        {
            // The REM module is closed whether or not storing succeeded, and the error is shown
            // only on failure.
            remSystemLauncher.Value.CloseRemModule(this.FittingSupport.Value.SessionId);
            if (!e.IsOperationSuccessful)
            {
                this.ShowStoreDataError();
            }
        }

        private void OnRemDeactivated(RemDeactivatedEvent e)
        {
            // Deactivations that belong to other fitting sessions are ignored.
            if (e.FittingSessionId != this.FittingSupport.Value.SessionId)
            {
                return;
            }

            // The notice appears when sides are still connected but instruments were not updated,
            // or when a side that was connected has since dropped.
            if ((this.IsAnySideConnected && !e.InstrumentsUpdated) || this.HasAnySideBeenDisconnected)
            {
                this.ShowDisconnectedNotification();
            }
        }
    }
}
