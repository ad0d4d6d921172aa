using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
	[Export(typeof(IApplicationStateMachineEngine), IsSingleton = true)]
	internal class ApplicationStateMachine : IApplicationStateMachineEngine, IDisposable, ILoggable
	{
		private readonly IActiveViewBusyWatcher activeViewBusyWatcher;

		private readonly TaskScheduler eventsTaskScheduler;

		#region members

		private IApplicationStateMachineEngineCore stateMachineEngine;
		private readonly IEventAggregator eventAggregator;
		private ITaskQueue taskQueue;
		private int isHandlingNonQueueableRequestEnterState = 0; // #13758 - To not to post more than one NonQueueable transition (End) when there are pending ones in the queue 
		private bool disposed = false;
		#endregion members

		#region Constructor (tasks)
		[ImportingConstructor]
		public ApplicationStateMachine( IApplicationStateMachineEngineCore stateMachineEngine
			, ITaskQueue taskQueue
			, IEventAggregator eventAggregator
			, IActiveViewBusyWatcher activeViewBusyWatcher
			, ILogging<ApplicationStateMachine> logging
		)
			: this(stateMachineEngine
			, taskQueue
			, eventAggregator
			, activeViewBusyWatcher
			, TaskScheduler.Default // use ThreadPoolScheduler by default
			, logging)
		{
		}

		public ApplicationStateMachine( IApplicationStateMachineEngineCore stateMachineEngine
			, ITaskQueue taskQueue
			, IEventAggregator eventAggregator
			, IActiveViewBusyWatcher activeViewBusyWatcher
			, TaskScheduler eventsTaskScheduler
			, ILogging logging)
		{
			this.activeViewBusyWatcher = activeViewBusyWatcher;
			this.stateMachineEngine = stateMachineEngine;
			this.taskQueue = taskQueue;
			this.eventAggregator = eventAggregator;
			this.eventsTaskScheduler = eventsTaskScheduler;
			Logging = logging;

			// The status and state id are copied from the engine before subscribing, so the
			// properties hold values even if the engine never raises a change.
			Status = this.stateMachineEngine.Status;
			CurrentStateId = this.stateMachineEngine.CurrentStateId;
			this.stateMachineEngine.StatusChanged += OnStateMachineEngineStatusChanged;
			this.stateMachineEngine.CurrentStateChanged += OnCurrentStateChanged;
			this.eventAggregator.Subscribe<ApplicationStatusChangedEvent>(
				OnApplicationStatusChanged, EventThread.MainThread);
			this.eventAggregator.Subscribe<ApplicationStateTransitionsRefreshSuggestedEvent>(OnApplicationStateRefreshSuggested, EventThread.MainThread);
			this.eventAggregator.Subscribe<ApplicationStateTransitionsForConditionRefreshSuggestedEvent>(OnApplicationStateTransitionsForConditionRefreshSuggested, EventThread.MainThread);
			this.eventAggregator.Subscribe<IsActiveViewBusyChangedEvent>(OnIsActiveViewBusyChanged, EventThread.MainThread);
		}

		private void OnCurrentStateChanged(object sender, StateChangedEventArgs e)
		{
			// CurrentStateId is written before publishing, so handlers of the transition event
			// read the new state id.
			this.CurrentStateId = e.CurrentState;
			var eventData = new UserFlowStateTransitionEvent
			{
				UserFlowState = e.UserFlow
			};
			// The event is published through eventsTaskScheduler rather than inline, so
			// subscribers never run on the thread that raised the engine's change. With the thread
			// pool default, the order of publication between quick successive transitions is not
			// fixed.
			Task.Factory.StartNew(() => eventAggregator.Publish(eventData),
				CancellationToken.None, TaskCreationOptions.DenyChildAttach,
				eventsTaskScheduler);
		}

		public event EventHandler<StatusChangedEventArgs> StatusChanged = (e, p) => { };

		private readonly object lockObject = new object();

		#endregion Constructor (tasks)

		/// <summary>
		///     Returns the status of the state machine.
		/// </summary>
		public StateMachineStatus Status { get; private set; }

		/// <summary>
		/// Gets the current state's ID.
		/// </summary>
		public string CurrentStateId { get; private set; }

		/// <summary>
		/// Gets logging instance
		/// </summary>
		public ILogging Logging { get; private set; }

		#region Public methods
		/// <summary>
		///     Initializes the state machine with the definition given in the Configuration.
		///     By default this method will be invoked before the state machine will be started.
		/// </summary>
		/// <param name="stateMachineDefinition">The state machine definition.</param>
		public void Initialize(string stateMachineDefinition)
		{
			if (Disposed) return;

			// The parent is set at once, but Initialize itself runs on the queue, so it happens in
			// order with the other queued engine calls.
			this.stateMachineEngine.SetParent(this);
			this.taskQueue.QueueTask(() => this.stateMachineEngine.Initialize(stateMachineDefinition));
		}

		/// <summary>
		///     Initializes the state machine with the definition given in an XML Element.
		///     By default this method will be invoked before the state machine will be started.
		/// </summary>
		/// <param name="stateMachineDefinition">The state machine definition.</param>
		public void Initialize(XElement stateMachineDefinition)
		{
			if (Disposed) return;
			
			this.stateMachineEngine.SetParent(this);
			this.taskQueue.QueueTask(() => this.stateMachineEngine.Initialize(stateMachineDefinition));
		}

		/// <summary>
		///     Start the state machine.
		/// </summary>
		public void Start()
		{
			if (Disposed) return;
			
			// System events are subscribed only on Start, not in the constructor, so triggers
			// cannot reach the engine before it is started. Dispose removes this subscription even
			// if Start never ran.
			this.eventAggregator.SubscribeSystemEvent(OnPhoenixSystemEvent);

			// Start is queued behind any pending Initialize, so the engine always sees its
			// definition before it starts.
			this.taskQueue.QueueTask(() => this.stateMachineEngine.Start());
			this.activeViewBusyWatcher.Start();
		}

		/// <summary>
		///     Stop the state machine. The state machine will gracefully stop by executing the enterState of the endState.
		/// </summary>
		public void Stop()
		{
			if (Disposed) return;

			// Stop is the only blocking call. It waits up to 5000 ms for the queued stop to run
			// behind any work already in the queue, then logs an error and returns, so the caller
			// never hangs on a stuck queue.
			using (var task = new WaitTask(() => this.stateMachineEngine.Stop()))
			{
				taskQueue.QueueTask(task);

				// #13592 - Set a timeout of 5 seconds
				if (!task.Wait(5000))
				{
					this.Log().Error("Timeout: Can not stop the state machine");
				}
			}

			this.Log().Info("StateMachine Stopped");
		}

		/// <summary>
		///     Requests the state machine to go in to a new state.
		///     How the request is handled depends on the current state, since a state may prevent the state
		///     machine from leaving this state.
		/// </summary>
		/// <param name="targetStateId">The ID of the state.</param>
		public void RequestEnterState(string targetStateId)
		{
			if (Disposed) return;

			// Only "End" is non-queueable. Every other target id is queued with no de-duplication.
			if (new[] {"End"}.Contains(targetStateId)) // This is Non queuable Transitions
				nonQueueable(targetStateId);
			else
				queueable(targetStateId);
				
			void queueable(string id) => this.taskQueue.QueueTask(() => this.stateMachineEngine.RequestEnterState(id));

			// Allows at most one End request in the queue at a time. The flag goes 0 to 1 here and
			// back to 0 only after the queued request has run, so a second End that arrives in
			// between is logged and dropped instead of queued.
			void nonQueueable(string id)
			{
				// Only one End request per time
				if (Interlocked.CompareExchange(ref isHandlingNonQueueableRequestEnterState, 1, 0) == 0)
				{
					this.taskQueue.QueueTask(() => // this is similar to lock() but no blocking on current thread
					{
						try
						{
							this.stateMachineEngine.RequestEnterState(id);
						}
						finally
						{
							// The reset is in finally so an exception from the engine cannot leave
							// the flag at 1, which would drop every later End request.
							Interlocked.Exchange(ref isHandlingNonQueueableRequestEnterState, 0); // release lock
						}
					});

					return;
				}
				this.Log().Info("RequestEnterState omitted for target state: " + id);
			}
		}

		/// <summary>
		///     Requests to leave a popup state.
		/// </summary>
		public void RequestLeavePopupState()
		{ 
			if (Disposed) return;
			
			this.taskQueue.QueueTask(() => this.stateMachineEngine.RequestLeavePopupState());
		}

		/// <summary>
		///     Flag indicating whether current state is a popup state.
		/// </summary>
		public bool IsCurrentStatePopup
		{
			get
			{
				// After disposal the engine is null, so this returns false instead of reading it.
				if (Disposed) return false;
				
				return this.stateMachineEngine.IsCurrentStatePopup;
			}
		}

		public bool Disposed
		{
			get { lock (lockObject) return disposed; }
			set { lock (lockObject) disposed = value; }
		}

		/// <summary>
		/// The Disposed check and set happen in two separate locks, so two threads calling Dispose
		/// at the same moment can both pass the check.
		/// </summary>
		public void Dispose()
		{
			if (Disposed) return;
			Disposed = true;
			Status = StateMachineStatus.DISPOSED;
			CurrentStateId = string.Empty;
			// The watcher is disposed first so it stops raising busy changes that would queue
			// refresh work on a queue that is about to go away.
			this.activeViewBusyWatcher.Dispose();
			
			// Clean up
			if (eventAggregator != null)
			{
				eventAggregator.UnsubscribeSystemEvent(OnPhoenixSystemEvent);
				eventAggregator.Unsubscribe<ApplicationStatusChangedEvent>(OnApplicationStatusChanged);
				eventAggregator.Unsubscribe<ApplicationStateTransitionsRefreshSuggestedEvent>(OnApplicationStateRefreshSuggested);
				eventAggregator.Unsubscribe<IsActiveViewBusyChangedEvent>(OnIsActiveViewBusyChanged);
				eventAggregator.Unsubscribe<ApplicationStateTransitionsForConditionRefreshSuggestedEvent>(OnApplicationStateTransitionsForConditionRefreshSuggested);
			}

			if (this.taskQueue != null)
			{
				// The queue is disposed before the engine is detached and disposed, so no further
				// queued engine call is taken from it. The null checks let Dispose run over fields
				// that were already cleared.
				this.taskQueue.Dispose();
				this.taskQueue = null;
			}

			if (this.stateMachineEngine != null)
			{
				this.stateMachineEngine.StatusChanged -= OnStateMachineEngineStatusChanged;
				this.stateMachineEngine.CurrentStateChanged -= OnCurrentStateChanged;
				// The engine's link back to this object is removed before the engine is disposed.
				this.stateMachineEngine.SetParent(null);

				this.stateMachineEngine.Dispose();
				this.stateMachineEngine = null;
			}

			this.Log().Info("StateMachine disposed");
		}

		#endregion Public methods

		#region Event subscriptions

		/// <summary>
		/// This method is invoked when an IsActiveViewBusyChangedEvent has been received from the application core.
		/// </summary>
		private void OnIsActiveViewBusyChanged(IsActiveViewBusyChangedEvent e)
		{
			// These handlers do not check Disposed and use taskQueue directly. They rely on
			// Dispose having unsubscribed them before taskQueue is set to null.
			this.taskQueue.QueueTask(() => this.stateMachineEngine.RefreshStateMachine());
		}

		/// <summary>
		/// This method is invoked when an ApplicationStateTransitionsRefreshSuggestedEvent has been received from the application core.
		/// </summary>
		private void OnApplicationStateRefreshSuggested(ApplicationStateTransitionsRefreshSuggestedEvent e)
		{ 
			this.taskQueue.QueueTask(() => this.stateMachineEngine.RefreshStateMachine());
		}

		/// <summary>
		/// This method is invoked when an ApplicationStateTransitionsForConditionRefreshSuggestedEvent has been received from the application core.
		/// It refreshes the state machine for the condition given by the event.
		/// </summary>
		private void OnApplicationStateTransitionsForConditionRefreshSuggested(ApplicationStateTransitionsForConditionRefreshSuggestedEvent e)
		{ 
			this.taskQueue.QueueTask(() => this.stateMachineEngine.RefreshStateMachine(e.ConditionId));
		}

		/// <summary>
		/// Status is updated before listeners are raised, so a handler that reads Status sees the
		/// new value. StatusChanged starts with an empty handler, so raising it never needs a null
		/// check.
		/// </summary>
		private void OnStateMachineEngineStatusChanged(object sender, StatusChangedEventArgs e)
		{
			Status = e.Status;
			StatusChanged(this, new StatusChangedEventArgs(e.Status));
		}

		private void OnPhoenixSystemEvent(string eventType)
		{
			if (Disposed) return;

			this.taskQueue.QueueTask(() => this.stateMachineEngine.RequestTrigger(eventType));
		}

		/// <summary>
		///     This method is invoked when an ApplicationStatusChangedEvent has been received from the application
		///     core.
		/// </summary>
		private void OnApplicationStatusChanged(ApplicationStatusChangedEvent e)
		{
			this.taskQueue.QueueTask(() => this.stateMachineEngine.OnApplicationStatusChanged(e.Status));
		}

		#endregion Event subscriptions
	}
	
	/// <summary>
	/// IsTrue holds only when a transition is both available and executable.
	/// </summary>
	internal struct TransitionCheckResult
	{
		public bool CanExecute { get; set; }
		public bool IsAvailable { get; set; }
		
		public bool IsTrue => CanExecute && IsAvailable;
	}
}
