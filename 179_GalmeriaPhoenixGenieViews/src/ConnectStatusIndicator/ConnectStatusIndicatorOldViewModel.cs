/*
 * Shows the connection status of one side's instrument, with a localized tooltip. On Initialize,
 * on temporary session start or end, and on selection change, it asks the temporary session
 * manager which session owns the medium connection and, if there is one, reads that session's
 * connect info from the connect manager for this Side. Connection status change events supply the
 * connect info directly. Both paths go through UpdateStatus, and setting Status then recomputes
 * ToolTip. Closing the current fitting session resets Status to NotDetected. Side is read on every
 * update, so it should be set before Initialize runs.
 */
namespace Galmeria.Phoenix.GenieViews.ConnectStatusIndicator
{
   using System;

   using Phoenix.Application.ApplicationCore;
   using Phoenix.Application.BusinessTierFacade;
   using Phoenix.BusinessLogic.DetectConnectManager;
   using Phoenix.CommonUI;
   using Phoenix.CommonUI.Support;
   using Phoenix.Composition;
   using Phoenix.GenieCustomControls;    
   using Phoenix.ApplicationService.LoggingService;
// using Phoenix.Application.BusinessTierFacade.Extensions;

   /// <summary>
   /// View model for the connect status indicator.
   /// </summary>
   [Export(typeof(ConnectStatusIndicatorOldViewModel), IsSingleton = false)]    
   public class ConnectStatusIndicatorOldViewModel : PhoenixViewModelBase, ILoggable
   {
      private readonly Lazy<IConnectManager> connectManager;
      /// <summary>
      /// These owners are passed to ConnectInfoToConnectStatusOld on every status update. The array
      /// holds only the Acoustics owner.
      /// </summary>
      private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners = new[] { TemporarySessionOwner.CommonOwners.Acoustics };
      private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
      private readonly Lazy<IFittingSupport> fittingSupport;
      private readonly Lazy<ILogging<ConnectStatusIndicatorOldViewModel>> logging;
      /// <summary>
      /// This is null when no logging was supplied, because the constructor parameter is optional
      /// and defaults to null.
      /// </summary>
      public ILogging Logging { get => logging?.Value; }

      /// <summary>
      /// Initializes a new instance of the <see cref="ConnectStatusIndicatorOldViewModel" /> class.
      /// </summary>
      /// <param name="connectManager">The connect manager.</param>      
      /// <param name="viewModelSupport">The view model support.</param>
      [ImportingConstructor]
      public ConnectStatusIndicatorOldViewModel(
         Lazy<IConnectManager> connectManager,
         Lazy<ITemporarySessionManager> temporarySessionManager,
         Lazy<IFittingSupport> fittingSupport,
         IViewModelSupport viewModelSupport,
         [Instance(IsOptional = true)]Lazy<ILogging<ConnectStatusIndicatorOldViewModel>> logging = null)
      : base(viewModelSupport)
      {
         this.logging = logging;
         this.connectManager = connectManager;
         this.temporarySessionManager = temporarySessionManager;
         this.fittingSupport = fittingSupport;
         // Going through the Status setter also runs UpdateToolTip, so the tooltip holds the
         // NotDetected text before any event arrives.
         this.Status = ConnectStatus.NotDetected;
      }

      /// <summary>
      /// Gets or sets the side for this instance
      /// </summary>
      public StrictSide Side
      {
         get
         {
            return this.GetBackingValue<StrictSide>("Side");
         }

         set
         {
            this.SetBackingValue<StrictSide>(value, "Side");
         }
      }

      /// <summary>
      /// Gets or sets the status of the connect manager.
      /// </summary>
      public ConnectStatus Status
      {
         get
         {
            return this.GetBackingValue<ConnectStatus>("Status");
         }

         set
         {
            this.SetBackingValue<ConnectStatus>(value, "Status");
            // The tooltip is recomputed on every assignment, even when the status value is
            // unchanged.
            this.UpdateToolTip();
         }
      }

      /// <summary>
      /// Gets or sets the tooltip.
      /// </summary>
      public string ToolTip
      {
         get
         {
            return this.GetBackingValue<string>("ToolTip");
         }

         set
         {
            this.SetBackingValue<string>(value, "ToolTip");
         }
      }

      /// <summary>
      /// Updates the tool tip when the language changes.
      /// </summary>
      [LanguageChangeAware]
      private void UpdateToolTip()
      {
         ConnectStatus status = this.Status;
         if (status == ConnectStatus.Connected || status == ConnectStatus.AtACoupler || status == ConnectStatus.NotDetected)
         {
            // The resource key is built from the enum member name, e.g. Connected gives
            // "String.ConnectIndicator.ToolTip.Connected" (NotDetected by its own name, which ToString
            // may give as another name of its value). Renaming a member changes which string is looked up.
            this.ToolTip = $"String.ConnectIndicator.ToolTip.{(status == ConnectStatus.NotDetected ? nameof(ConnectStatus.NotDetected) : status.ToString())}".GetString();
         }
         else
         {
            // Statuses outside the three listed above get no tooltip, and null clears any earlier
            // one.
            this.ToolTip = null;
         }
      }

      public override void Initialize()
      {
         base.Initialize();
         // The current status is read once here, so the indicator is correct before any event
         // arrives.
         this.RefreshConnectStatus();
      }

      private void RefreshConnectStatus()
      {
         // The whole lookup is timed by a performance sensor, which is disposed when the using
         // block ends.
         using (this.Log().CreatePerformanceSensor("RefreshConnectionStatusIndicator"))
         {
            var sessionId = this.temporarySessionManager.Value.SessionThatOwnsMediumConnection;
            // When no session owns the medium connection, Status keeps its previous value and is
            // not reset.
            if (!string.IsNullOrEmpty(sessionId))
            {
               var connectInfo = this.connectManager.Value.GetConnectInfo(sessionId);
               // The connect info holds a value per side, and only the entry for this instance's
               // Side is used.
               this.UpdateStatus(connectInfo.Value(this.Side), sessionId);
            }
         }
      }

      protected override void SubscribeToEvents()
      {
         base.SubscribeToEvents();
         this.SubscribeToEvent<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged, EventThread.CallingThread);
         this.SubscribeToEvent<SelectionChangedEvent>(this.OnInstrumentSelectionChanged, EventThread.CallingThread);
         this.SubscribeToEvent<SessionClosedEvent>(this.OnSessionClosed, EventThread.CallingThread);
         this.SubscribeToEvent<TemporarySessionStartedEvent>(this.OnTemporarySessionStarted, EventThread.CallingThread);
         this.SubscribeToEvent<TemporarySessionEndedEvent>(this.OnTemporarySessionEnded, EventThread.CallingThread);
      }

      protected override void UnsubscribeFromEvents()
      {
         base.UnsubscribeFromEvent<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
         base.UnsubscribeFromEvent<SelectionChangedEvent>(this.OnInstrumentSelectionChanged);
         base.UnsubscribeFromEvent<SessionClosedEvent>(this.OnSessionClosed);
         base.UnsubscribeFromEvent<TemporarySessionStartedEvent>(this.OnTemporarySessionStarted);
         base.UnsubscribeFromEvent<TemporarySessionEndedEvent>(this.OnTemporarySessionEnded);
         // The base class unsubscribes last, mirroring SubscribeToEvents, where the base class
         // subscribes first.
         base.UnsubscribeFromEvents();
      }

      private void OnSessionClosed(SessionClosedEvent e)
      {
         // Only the session held by fittingSupport resets the indicator. Closing any other session
         // is ignored.
         if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
         {
            this.Status = ConnectStatus.NotDetected;
         }
      }

      private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
      {
         // The event's data is not used. The status is re-read from the session that currently
         // owns the medium connection.
         this.RefreshConnectStatus();
      }

      private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
      {
         this.RefreshConnectStatus();
      }

      private void OnInstrumentSelectionChanged(SelectionChangedEvent e)
      {
         // A selection change triggers a full refresh, so the connect info is looked up again for
         // this Side.
         this.RefreshConnectStatus();
      }

      private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
      {
         // The session id comes from the event, not from the temporary session manager, and it is
         // not filtered. A change reported for any session therefore updates the indicator.
         this.UpdateStatus(e.ConnectionInfo.Value(this.Side), e.FittingSessionId);
      }

      private void UpdateStatus(ConnectInfo connectInfo, string sessionId)
      {
         // The conversion receives the Lazy session manager itself, not its Value, together with
         // the owner array.
         this.Status = connectInfo.ConnectInfoToConnectStatusOld(sessionId, friendlyTemporarySessionOwners, temporarySessionManager);
      }
   }
}
