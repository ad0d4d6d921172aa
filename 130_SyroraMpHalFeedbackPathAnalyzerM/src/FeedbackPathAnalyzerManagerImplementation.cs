/*
 * Shares one analyzer controller per session id among concurrent callers, creating it on first use
 * and dropping it when no call is using it any more. Each of the four session methods checks its
 * arguments, takes the session's controller through EnterControllerAsync, hands the work to that
 * controller and then calls ReleaseControllerAsync in a finally block. The controllers dictionary
 * and every item's counter are only read or changed while controllerMutex is held. StartAsync also
 * passes the controller's status and measurement events on to this manager's own events, but only
 * while the measurement is being started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
	internal class FeedbackPathAnalyzerManagerImplementation : IFeedbackPathAnalyzerManager, IDisposable
	{
		public event EventHandler<FeedbackPathStatusChangedEventArgs> FeedbackPathStatusChanged;
		public event EventHandler<FeedbackPathMeasuredEventArgs>      FeedbackPathMeasured;

		/// <summary>
		/// Used as an async lock with one slot around the dictionary and the counters. It is let go
		/// before a controller does any work, so slow measurements don't block other sessions.
		/// </summary>
		private readonly SemaphoreSlim controllerMutex = new SemaphoreSlim(1);
		private readonly IFeedbackPathAnalyzerControllerFactory feedbackPathAnalyzerControllerFactory;
		/// <summary>
		/// Holds an entry for a session only while at least one call has entered it and not yet
		/// released it.
		/// </summary>
		private readonly Dictionary<string, ControllerItem>     controllers;
		private readonly ILogger                                logger;

		/// <summary>
		/// Pairs a controller with the number of calls using it. The counter has no locking of its
		/// own and relies on callers holding controllerMutex.
		/// </summary>
		private class ControllerItem
		{
			internal ControllerItem(IFeedbackPathAnalyzerController feedbackPathAnalyzerController)
			{
				Controller = feedbackPathAnalyzerController;
			}

			private int counter;

			internal IFeedbackPathAnalyzerController Controller { get; }

			internal void Enter()
			{
				counter++;
			}

			internal int Release()
			{
				return --counter;
			}
		}

		public FeedbackPathAnalyzerManagerImplementation(IFeedbackPathAnalyzerControllerFactory feedbackPathAnalyzerControllerFactory, ILoggerProvider loggerProvider)
		{
			this.feedbackPathAnalyzerControllerFactory = feedbackPathAnalyzerControllerFactory ?? throw new ArgumentNullException(nameof(feedbackPathAnalyzerControllerFactory));

			controllers = new Dictionary<string, ControllerItem>();

			// A null loggerProvider leaves logger null, which is why every logging call in this
			// class uses ?.
			logger = loggerProvider?.GetLogger(GetType().ToString());
		}


		/// <summary>
		/// Null is checked before white space so that a null value throws ArgumentNullException,
		/// not ArgumentException. Unlike the other methods, the logging scope here carries the
		/// port, not the session id.
		/// </summary>
		public async Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port)
		{
			using var scopedLogger = logger?.SetScopedContext(new LoggingScope($"{nameof(IFeedbackPathAnalyzerManager)}.{nameof(GetBackgroundNoiseLevelAsync)}", port));

			if (sessionId == null)
			{
				throw new ArgumentNullException(nameof(sessionId));
			}

			if (string.IsNullOrWhiteSpace(sessionId))
			{
				throw new ArgumentException(message: "The parameter must not be empty or only white spaces.", paramName: nameof(sessionId));
			}

            if (port == null)
            {
                throw new ArgumentNullException(nameof(port));
            }

            if (string.IsNullOrWhiteSpace(port))
            {
                throw new ArgumentException("The parameter must not be empty or only white spaces.", nameof(port));
            }

            // The release sits in finally so the count still drops when the measurement throws.
            // Without it the session's controller would never be removed.
            var controller = await EnterControllerAsync(sessionId).ConfigureAwait(false);

            try
            {
                return await controller.MeasureBackgroundNoiseLevelAsync(port).ConfigureAwait(false);
            }
            finally
            {
                await ReleaseControllerAsync(sessionId).ConfigureAwait(false);
            }
        }


        public async Task<Dictionary<string, string>> GetFeedbackRiskIndicationAsync(string sessionId, params string[] ports)
        {
	        using var scopedLogger = logger?.SetScopedContext(new LoggingScope($"{nameof(IFeedbackPathAnalyzerManager)}.{nameof(GetFeedbackRiskIndicationAsync)}", new SessionIdWrapper(sessionId)));

	        if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentException(message: $"{nameof(sessionId)} is null or empty", paramName: nameof(sessionId));
            }

            // An empty array also throws ArgumentNullException, not an out-of-range error.
            if (ports == null || ports.Length == 0)
            {
                throw new ArgumentNullException(nameof(ports));
            }

            // A null or blank port name gives InvalidOperationException, not an argument
            // exception.
            if (ports.Any(string.IsNullOrWhiteSpace))
            {
                throw new InvalidOperationException($"{nameof(ports)} is null or empty");
            }

            var controller = await EnterControllerAsync(sessionId).ConfigureAwait(false);

            try
            {
                return await controller.RetrieveFeedbackRiskIndicationAsync(ports).ConfigureAwait(false);
            }
            finally
            {
                await ReleaseControllerAsync(sessionId).ConfigureAwait(false);
            }
        }

        public async Task StartAsync(string sessionId, AnalyzerSettings[] settings)
        {
            using var scopedLogger = logger?.SetScopedContext(new LoggingScope($"{nameof(IFeedbackPathAnalyzerManager)}.{nameof(StartAsync)}", new SessionIdWrapper(sessionId)));
            using var performanceSensor = logger?.CreatePerformanceSensor("FeedbackPathAnalyzerManager", "StartAsync");

            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentException(message: null, paramName: nameof(sessionId));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // A non-null but empty settings array is rejected with ArgumentOutOfRangeException.
            if (!settings.Any())
            {
                throw new ArgumentOutOfRangeException(nameof(settings));
            }

            var controller = await EnterControllerAsync(sessionId).ConfigureAwait(false);

            try
            {
                // The handlers are attached only for as long as StartMeasurementAsync runs.
                // Controller events raised after it finishes are not forwarded by this call.
                controller.FeedbackPathStatusChanged += OnControllerOnStatusChanged;
                controller.FeedbackPathMeasured      += OnControllerOnFeedbackPathMeasured;
                await controller.StartMeasurementAsync(settings).ConfigureAwait(false);
            }
            finally
            {
                // Detaching happens in finally, so the handlers come off even when starting fails,
                // before the controller is released.
                controller.FeedbackPathStatusChanged -= OnControllerOnStatusChanged;
                controller.FeedbackPathMeasured      -= OnControllerOnFeedbackPathMeasured;
                await ReleaseControllerAsync(sessionId).ConfigureAwait(false);
            }
        }

        public async Task StopAsync(string sessionId)
        {
            using var scopedLogger = logger?.SetScopedContext(new LoggingScope($"{nameof(IFeedbackPathAnalyzerManager)}.{nameof(StopAsync)}", new SessionIdWrapper(sessionId)));

            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentException(message: null, paramName: nameof(sessionId));
            }

            var controller = await EnterControllerAsync(sessionId).ConfigureAwait(false);

            try
            {
                await controller.StopMeasurementAsync().ConfigureAwait(false);
            }
            finally
            {
                await ReleaseControllerAsync(sessionId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// For example, the first call for session "s1" makes a controller through the factory and
        /// sets its count to 1. A second overlapping call reuses that controller and raises the
        /// count to 2. When both release, the count falls to 0 and the entry is removed, so the
        /// next call for "s1" gets a new controller from the factory.
        /// </summary>
        private async Task<IFeedbackPathAnalyzerController> EnterControllerAsync(string sessionId)
        {
            using var scopedLogger = logger?.SetScopedContext(new LoggingScope($"{nameof(IFeedbackPathAnalyzerManager)}.{nameof(EnterControllerAsync)}", new SessionIdWrapper(sessionId)));

            ControllerItem controllerItem;

            try
            {
                await controllerMutex.WaitAsync().ConfigureAwait(false);

                if (!controllers.TryGetValue(sessionId, out controllerItem))
                {
                    // The factory is called while the lock is held. If Create throws, nothing is
                    // added and the finally block still lets the lock go.
                    controllerItem = new ControllerItem(feedbackPathAnalyzerControllerFactory.Create(sessionId));

                    controllers.Add(sessionId, controllerItem);
                }

                controllerItem.Enter();
            }
            finally
            {
                controllerMutex.Release();
            }

            // The controller is returned after the lock is released, so callers use it outside the
            // lock.
            return controllerItem.Controller;
        }

        private void OnControllerOnFeedbackPathMeasured(object sender, FeedbackPathMeasuredEventArgs e)
        {
            // The event is raised again with this manager as the sender, in place of the
            // controller.
            RaiseEventToClient(() => FeedbackPathMeasured?.Invoke(this, e), "FeedbackPathMeasured");
        }

        private void OnControllerOnStatusChanged(object sender, FeedbackPathStatusChangedEventArgs e)
        {
            RaiseEventToClient(() => FeedbackPathStatusChanged?.Invoke(this, e), "FeedbackPathStatusChanged");
        }

        /// <summary>
        /// Exceptions thrown by subscribers are logged and swallowed, so they never reach the
        /// controller that raised the event.
        /// </summary>
        private void RaiseEventToClient(Action action, string eventName)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                logger?.Error($"An error occurred on client's side when triggering '{eventName}'.", ex, nameof(RaiseEventToClient));
            }
        }

        private async Task ReleaseControllerAsync(string sessionId)
        {
            using var scopedLogger = logger?.SetScopedContext(new LoggingScope($"{nameof(IFeedbackPathAnalyzerManager)}.{nameof(ReleaseControllerAsync)}", new SessionIdWrapper(sessionId)));

            try
            {
                await controllerMutex.WaitAsync().ConfigureAwait(false);

                // Releasing a session with no entry does nothing.
                if (controllers.TryGetValue(sessionId, out var controllerItem))
                {
                    if (controllerItem.Release() == 0)
                    {
                        // The entry is only taken out of the dictionary; the controller is not
                        // disposed here.
                        controllers.Remove(sessionId);
                    }
                }
            }
            finally
            {
                controllerMutex.Release();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the semaphore is disposed. Controllers still in the dictionary are left as they
        /// are.
        /// </summary>
        private void Dispose(bool disposing)
        {
			if (disposing)
			{
				controllerMutex.Dispose();
			}
        }
    }
}
