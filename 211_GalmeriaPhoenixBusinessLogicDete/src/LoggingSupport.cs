/*
 * Records detect-and-connect milestones per session, writing one Info entry for each event and
 * timing intervals with performance sensors kept per session id. The static SensorWrappers
 * instances serve only as templates. StartSensor copies a template into the session's bag the
 * first time its description appears, and afterwards reuses that copy with a fresh performance
 * sensor. StopSensor disposes the running sensor but keeps the copy. The event methods open and
 * close overlapping intervals, so an interval begun in one call, such as detection until an
 * instrument is found, is ended by a later one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    [Export(typeof(ILoggingSupport<>), IsSingleton = true)]
	internal class LoggingSupport<TType>: ILoggingSupport<TType>
    {
        private readonly ILogging<TType> logging;
        public ILogging<TType> UnderlyingLogger => logging;

	    /// <summary>
	    /// Static fields of a generic class exist once per closed type, so this lock is shared only
	    /// by instances with the same TType.
	    /// </summary>
	    private static readonly object loggingSupportLock = new object();
		/// <summary>
		/// Maps a session id to that session's sensor copies; nothing in this class removes an
		/// entry, so sessions accumulate for the instance's lifetime.
		/// </summary>
		private readonly ConcurrentDictionary<string, ConcurrentBag<SensorWrapper>> sessionPerformanceSensors = new ConcurrentDictionary<string, ConcurrentBag<SensorWrapper>>();


        [ImportingConstructor]
        public LoggingSupport(ILogging<TType> logging)
        {
            this.logging = logging;
        }

        /// <summary>
        /// Opens two intervals at once; HiFound closes the instrument-found interval and
        /// DetectionStarted closes the started-callback interval.
        /// </summary>
        public void HalFacadeDetectCalled(string sessionId)
        {
            LogThisEvent();
            StartSensor(sessionId, SensorWrappers.DetectionUntilInstrumentFound);
            StartSensor(sessionId, SensorWrappers.DetectionUntilDetectionStartedCallback);
        }

	    public void HalFacadeAssignMediumCall()
	    {
			LogThisEvent();
		}

	    /// <summary>
	    /// Begins timing the processing of the found instrument, which DetectedHiProcessed ends.
	    /// </summary>
	    public void HiFound(string sessionId)
        {
            LogThisEvent();
            StartSensor(sessionId, SensorWrappers.ProcessingDetectedHi);
            StopSensor(sessionId, SensorWrappers.DetectionUntilInstrumentFound);
        }

        public void HiDetected(string mediumConnectionId, PhoenixCompleteInstrument instrument)
        {
            LogThisEvent();
            logging.Info($"InstrumentDetected:{instrument.Chip} SerialNumber:{instrument.Serial} MediumConnectionId:{mediumConnectionId}");
        }

        public void DetectedHiProcessed(string sessionId)
        {
            LogThisEvent();
            StopSensor(sessionId, SensorWrappers.ProcessingDetectedHi);
        }

		public void DetectionStarted(string sessionId)
        {
	        LogThisEvent();
            StartSensor(sessionId, SensorWrappers.HiDetection);
            StopSensor(sessionId, SensorWrappers.DetectionUntilDetectionStartedCallback);
        }

        /// <summary>
        /// Also stops the instrument-found interval, so a detection that ends without any HiFound
        /// still closes it; if HiFound already stopped it, disposing the empty wrapper does
        /// nothing.
        /// </summary>
        public void DetectionEnded(string sessionId)
        {
	        LogThisEvent();
            StopSensor(sessionId, SensorWrappers.HiDetection);
            StopSensor(sessionId, SensorWrappers.DetectionUntilInstrumentFound);
        }

        public void CommunicationError(string sessionId, CommunicationErrorLogData logData)
		{
            LogThisEvent();
			logging.Warn($"{nameof(CommunicationError)}: {logData}");
		}

		public void DetectionError(string sessionId, DetectErrorLogData logData)
		{
            LogThisEvent();
			logging.Warn($"{nameof(DetectionError)}: {logData}");
		}

		/// <summary>
		/// Starts a sensor described as "Connection.MethodCall.&lt;class&gt;.&lt;method&gt;" and
		/// returns a handle whose disposal stops it, for use in a using block. Sensors are matched
		/// by description, so a nested scope for the same class and method in the same session
		/// restarts the shared wrapper, and the outer scope's later disposal finds no running
		/// sensor and does nothing.
		/// </summary>
		public IDisposable MethodCallScope(string sessionId, string @class, string method)
		{
			LogThisEventWithContext(@class, method);
		    var sensor = SensorWrappers.CreateMethodSensor(@class, method);
			StartSensor(sessionId, sensor);

		    return new DisposableAction(() => StopSensor(sessionId, sensor));
        }

		/// <summary>
		/// Uses TType's simple name as the class and the calling member as the method, so a scope
		/// opened inside Connect yields "MethodCall.&lt;TType name&gt;.Connect".
		/// </summary>
		public IDisposable MethodCallScope(string sessionId, [CallerMemberName] string method = null)
		{
			return MethodCallScope(sessionId, typeof(TType).Name, method);
		}

		public void UiEventSent(string sessionId, string payload)
        {
            LogThisEvent();
			logging.Debug("UiEventSent: " + payload);
		}

        /// <summary>
        /// Ensures the session has a bag, then either adds a copy of the template or disposes the
        /// measurement already running in the existing copy, and finally attaches a newly created
        /// performance sensor.
        /// </summary>
        private void StartSensor(string sessionId, SensorWrapper sensor)
        {
            // ContainsKey followed by TryAdd can race; if another thread adds the bag first,
            // TryAdd simply fails and TryGetValue below returns the winner's bag.
            if (!sessionPerformanceSensors.ContainsKey(sessionId))
            {
                sessionPerformanceSensors.TryAdd(sessionId, new ConcurrentBag<SensorWrapper>());
            }

            if (!sessionPerformanceSensors.TryGetValue(sessionId, out var sensorWrappers))
            {
                logging.Warn("Cannot find list of sensors for given sessionId - " + sessionId);
                return;
            }

            lock (loggingSupportLock)
            {
                // Sensors are identified only by Description, not by the template object, so
                // templates with equal descriptions share one wrapper per session.
                var sensorInstance = sensorWrappers.FirstOrDefault(s => s.Description == sensor.Description);

                if (sensorInstance == null)
                {
                    sensorInstance = sensor.Copy();
                    sensorWrappers.Add(sensorInstance);
                }
                else
                {
                    // Disposing first clears the wrapper's sensor, so SetPerformanceSensor then
                    // finds no previous sensor to step and dispose.
                    sensorInstance.Dispose();
                }

                // Requires the injected logger to also implement ISensorLogging; otherwise this
                // cast throws InvalidCastException.
                var perfSensor = ((ISensorLogging)logging).CreatePerformanceSensor(sensor.SensorName, sensor.Description);
                sensorInstance.SetPerformanceSensor(perfSensor);
            }
        }

        /// <summary>
        /// Stopping disposes only the running sensor and leaves the wrapper in the bag for reuse;
        /// stopping an already stopped interval is a no-op, while a session with no bag yet only
        /// logs a warning.
        /// </summary>
        private void StopSensor(string sessionId, SensorWrapper sensor)
        {
            if (!sessionPerformanceSensors.TryGetValue(sessionId, out var sensorWrappers))
            {
                logging.Warn("Cannot find list of sensors for given sessionId - " + sessionId);
                return;
            }

            lock (loggingSupportLock)
            {
                var currentSensor = sensorWrappers.FirstOrDefault(s => s.Description == sensor.Description);

                if(currentSensor == null)
                {
                    logging.Warn($"Cannot find Sensor {sensor.SensorName} - {sensor.Description} to be stopped.");
                    return;
                }

                currentSensor.Dispose();
            }
        }

        /// <summary>
        /// The entry is named after the calling public method, e.g. "LoggingSupport.Event.HiFound".
        /// </summary>
        private void LogThisEvent([CallerMemberName] string callerName = null)
        {
            logging.Info("LoggingSupport.Event." + callerName);
        }

        private void LogThisEventWithContext(string @class, string method, [CallerMemberName] string callerName = null)
        {
            logging.Info($"LoggingSupport.Event.{callerName}.{@class}.{method}");
        }


    }
}
