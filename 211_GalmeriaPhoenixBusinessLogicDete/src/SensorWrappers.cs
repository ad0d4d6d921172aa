/*
 * Builds the connect-flow sensor templates, all under one sensor name, with descriptions of the
 * form "<process>.<description>".
 */
using System.Runtime.CompilerServices;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal static class SensorWrappers
    {
        private const string SensorName = "BusinessPerformanceAreas:ConnectFlow";
        private const string DetectionProcess = "Detection";
        private const string ConnectionProcess = "Connection";

        /// <summary>
        /// Each description is "Detection." plus the compiler-supplied caller member name;
        /// LoggingSupport tells sensors apart only by that description.
        /// </summary>
        public static SensorWrapper DetectionUntilInstrumentFound { get; } = CreateConnectFlowSensor(DetectionProcess);
        public static SensorWrapper DetectionUntilDetectionStartedCallback { get; } = CreateConnectFlowSensor(DetectionProcess);
        public static SensorWrapper HiDetection { get; } = CreateConnectFlowSensor(DetectionProcess);
        public static SensorWrapper ProcessingDetectedHi { get; } = CreateConnectFlowSensor(DetectionProcess);

        /// <summary>
        /// Returns a new template on every call, e.g. "Connection.MethodCall.Foo.Bar" for class Foo
        /// and method Bar.
        /// </summary>
        public static SensorWrapper CreateMethodSensor(string @class, string method)
        {
            return CreateConnectFlowSensor(ConnectionProcess, $"MethodCall.{@class}.{method}");
        }

        private static SensorWrapper CreateConnectFlowSensor(string process, [CallerMemberName] string description = null)
        {
            return new SensorWrapper(SensorName, $"{process}.{description}");
        }
    }
}
