/*
 * Sensor logging contract that logs an item under a sensor name, optionally with a custom XElement
 * serializer and a logger name. It answers enabled checks, creates composite and performance
 * sensors, and is disposable.
 */
using System;
using System.Xml.Linq;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	public interface ISensorLogging : IDisposable
	{
		void Sensor<T>(T item, string sensorName, string description = null, Func<T, XElement> customSerializer = null, string loggerName = null);
		ICompositeSensor CreateCompositeSensor();
		bool IsSensorEnabled(string sensorName);
		bool IsPerformanceSensorEnabled(string sensorName);
		IPerformanceSensor CreatePerformanceSensor(string sensorName, string description = null);
		void LogPerformanceMessage(string message);
	}
}
