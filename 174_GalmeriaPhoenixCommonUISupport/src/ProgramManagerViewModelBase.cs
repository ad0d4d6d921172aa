using System;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.UploadState;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;

// ReSharper disable once CheckNamespace

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Base class for program functionality
    /// </summary>
    public abstract class ProgramManagerViewModelBase : PhoenixViewModelBase
    {
        /// <summary>
        /// The program manager service.
        /// </summary>
        protected readonly Lazy<IProgramManager> ProgramManager;

        /// <summary>
        /// The remote assistance status.
        /// </summary>
        protected readonly Lazy<IRemoteAssistanceStatus> RemoteAssistanceStatus;

        /// <summary>
        /// The upload state.
        /// </summary>
        private readonly Lazy<IRemoteAssistanceUploadState> remoteAssistanceUploadState;

        /// <summary>
        /// If false, when active program changes does not update the selection in the program list
        /// </summary>
        protected bool SynchronizeActiveProgram;

        /// <summary>
        /// Gets a value indicating whether this instance can edit or change programs, when software upload.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can edit or change programs; otherwise, <c>false</c>.
        /// </value>
        public bool CanEditOrChangePrograms => remoteAssistanceUploadState.Value.CanChangePrograms;

        /// <summary>
        /// The UI synchronization context (as Module's), handed by 179's ProgramManagerViewModel to its slot data.
        /// </summary>
        protected IUiSynchronizationContext UiSynchronizationContext => ViewModelSupport.ProvideUiSynchronizationContext.SynchronizationContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramManagerViewModelBase" /> class.
        /// </summary>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="programManager">The program manager.</param>
        /// <param name="remoteAssistanceUploadState">The remote assistance upload state.</param>
        /// <param name="remoteAssistanceStatus">The remote assistance status.</param>
        protected ProgramManagerViewModelBase(IViewModelSupport viewModelSupport, Lazy<IProgramManager> programManager, Lazy<IRemoteAssistanceUploadState> remoteAssistanceUploadState, Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus) : base(viewModelSupport)
        {
            ProgramManager = programManager;
            this.remoteAssistanceUploadState = remoteAssistanceUploadState;
            RemoteAssistanceStatus = remoteAssistanceStatus;
        }

        /// <summary>
        /// Subscribe to events when show is called
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // All four remote assistance events go to one handler, so derived classes re-evaluate
            // the whole state, whichever part changed.
            this.SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
            this.SubscribeToEvent<RemoteAssistanceFlushStateComputedEvent>(OnRemoteAssistanceFlushStateComputed);
            this.SubscribeToEvent<RemoteAssistanceIsConnectionOkChangedEvent>(OnRemoteAssistanceIsConnectionOkChanged);
            this.SubscribeToEvent<RemoteAssistanceUploadStateChangedEvent>(OnRemoteAssistanceUploadStateChanged);
        }

        /// <summary>
        /// The handler for Unsubscribing to events.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            // These must match the subscriptions one to one. Otherwise a hidden view would keep
            // reacting to remote assistance changes.
            this.UnsubscribeFromEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
            this.UnsubscribeFromEvent<RemoteAssistanceFlushStateComputedEvent>(OnRemoteAssistanceFlushStateComputed);
            this.UnsubscribeFromEvent<RemoteAssistanceIsConnectionOkChangedEvent>(OnRemoteAssistanceIsConnectionOkChanged);
            this.UnsubscribeFromEvent<RemoteAssistanceUploadStateChangedEvent>(OnRemoteAssistanceUploadStateChanged);
        }

        /// <summary>
        /// Called when event remote assistance upload state changed.
        /// </summary>
        /// <param name="_">The remote assistance upload state changed event.</param>
        private void OnRemoteAssistanceUploadStateChanged(RemoteAssistanceUploadStateChangedEvent _)
        {
            // CanEditOrChangePrograms reads the upload state each time, so the handler sees the
            // current value without storing it.
            HandleRemoteAssistanceState();
        }

        /// <summary>
        /// Called when remote assistance IsConnectionOk changed event.
        /// </summary>
        /// <param name="_">The remote assistance is connection ok changed event.</param>
        private void OnRemoteAssistanceIsConnectionOkChanged(RemoteAssistanceIsConnectionOkChangedEvent _)
        {
            HandleRemoteAssistanceState();
        }

        /// <summary>
        /// Called when the flush state is computed
        /// </summary>
        /// <param name="_">The remote assistance flush state computed event</param>
        private void OnRemoteAssistanceFlushStateComputed(RemoteAssistanceFlushStateComputedEvent _)
        {
            HandleRemoteAssistanceState();
        }

        /// <summary>
        /// Called when the remote assistance state changed.
        /// </summary>
        /// <param name="_">The remote assistance state changed event.</param>
        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent _)
        {
            HandleRemoteAssistanceState();
        }

        /// <summary>
        /// Handles the remote assistance state changes.
        /// </summary>
        protected abstract void HandleRemoteAssistanceState();
    }
}
