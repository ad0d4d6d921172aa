/*
 * Pairs a sensor name and description with at most one running performance sensor, which can be
 * replaced, restarted or disposed.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal class SensorWrapper: IDisposable
    {
		private IPerformanceSensor performanceSensor;

		public string Description { get; }

		public string SensorName { get; }

		public SensorWrapper(string sensorName, string description)
		{
			SensorName = sensorName;
			Description = description;
		}
		
		/// <summary>
		/// A still-running sensor is stepped as "Restart" and disposed before the new one is taken
		/// over.
		/// </summary>
		public void SetPerformanceSensor(IPerformanceSensor sensor)
		{
			if (performanceSensor != null)
			{
				performanceSensor.Step("Restart");
				performanceSensor.Dispose();
				performanceSensor = null;
			}

			performanceSensor = sensor;
		}

	    /// <summary>
	    /// The copy carries name and description only and starts with no performance sensor.
	    /// </summary>
	    public SensorWrapper Copy()
	    {
			return new SensorWrapper(SensorName, Description);
	    }

	    /// <summary>
	    /// Repeated calls are harmless, since the field is cleared after disposal.
	    /// </summary>
	    public void Dispose()
	    {
		    performanceSensor?.Dispose();
		    performanceSensor = null;
	    }

    }
}
