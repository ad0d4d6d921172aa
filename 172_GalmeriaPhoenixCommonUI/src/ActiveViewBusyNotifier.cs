/*
 * Polls the view controller every 250 ms on a System.Timers.Timer and publishes an
 * IsActiveViewBusyChangedEvent only when the active view's busy flag differs from the last value
 * seen. Start creates and starts the timer once. Dispose detaches and releases it, after which
 * Start may run again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Timer = System.Timers.Timer;

namespace Galmeria.Phoenix.CommonUI;

[Export(new[] { typeof(IActiveViewBusyWatcher) }, IsSingleton = true)]
internal class ActiveViewBusyNotifier : IActiveViewBusyWatcher, IDisposable, ILoggable
{
	// Interval in milliseconds, the unit System.Timers.Timer takes.
	private const double RefreshInterval = 250;

	private readonly IViewController viewController;
	private readonly IEventAggregator eventAggregator;

	private Timer timer;
	// Last busy value published. It starts false, so no event fires until the active view first
	// reports busy.
	private bool isBusy;

	public ILogging Logging { get; private set; }


	[ImportingConstructor]
	public ActiveViewBusyNotifier(IViewController viewController, IEventAggregator eventAggregator, [Instance(IsOptional = true)] ILogging<ActiveViewBusyNotifier> logging = null)
	{
		this.viewController = viewController;
		this.eventAggregator = eventAggregator;
		this.Logging = logging;
	}

	public void Start()
	{
		if (this.timer != null)
		{
			throw new InvalidOperationException("ActiveViewBusyNotifier is already running!");
		}

		this.timer = new Timer(RefreshInterval);
		this.timer.Elapsed += this.OnElapsed;
		this.timer.Start();
	}

	// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, because no
	// SynchronizingObject is set.
	private void OnElapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		var isActiveViewBusy = this.viewController.IsActiveViewBusy();
		if (isActiveViewBusy != this.isBusy)
		{
			this.isBusy = isActiveViewBusy;
			// The event carries no payload.
			this.eventAggregator.Publish(new IsActiveViewBusyChangedEvent());

			this.Log().Debug($"IsActiveViewBusy changed to: {isActiveViewBusy}");
		}
	}

	public void Dispose()
	{
		// Works on a local copy so the checks and cleanup all act on one timer instance.
		var theTimer = this.timer;
		if (theTimer != null)
		{
			theTimer.Elapsed -= this.OnElapsed;
			theTimer.Stop();
			theTimer.Dispose();
			this.timer = null;
		}
	}
}
