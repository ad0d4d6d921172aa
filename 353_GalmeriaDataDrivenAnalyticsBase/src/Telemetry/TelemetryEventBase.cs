/*
 * Describes the device an application runs on, for the start-up telemetry event.
 * TelemetryEventBase always uses an anonymous privacy context. It exposes each device detail as a
 * public property that asks the IDeviceInfoProviderBase again on each read, through
 * TryGetObjectTelemetryValue. A missing provider or a throwing getter gives that property its
 * type's default, so an unreadable detail reads as null instead of raising an exception.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.DataDriven.Analytics.Base.Logging;

namespace Galmeria.DataDriven.Analytics.Telemetry
{
    public class ScreenInfo
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }

    /// <summary>What every platform tells about the device the application runs on.</summary>
    public interface IDeviceInfoProviderBase
    {
        string OSFullName { get; }

        ulong TotalPhysicalMemory { get; }

        string Processor { get; }

        string DeviceModelName { get; }

        string UplinkType { get; }

        string DevicePlatform { get; }

        ScreenInfo ScreenResolution { get; }
    }

    /// <summary>Identifiers of the machine, from which its persistent id is made.</summary>
    public interface IMachineInfoProvider
    {
        string[] GetInfos();
    }

    /// <summary>
    /// The telemetry event sent once when analytics starts: the device's details (a value that
    /// cannot be read is left out and logged) and the application's optional telemetry data.
    /// </summary>
    public abstract class TelemetryEventBase : EventBase
    {
        private readonly ILoggingFacility logger;

        protected TelemetryEventBase(ILoggingFacility logger, IDeviceInfoProviderBase deviceInfoProvider, Dictionary<string, string> optionalData = null)
            : base(EventPrivacyContext.CreateAnonymousContext())
        {
            this.logger = logger;
            DeviceInfoProvider = deviceInfoProvider;
            // A null dictionary becomes an empty one, so OptionalData is never null.
            OptionalData = optionalData ?? new Dictionary<string, string>();
        }

        [JsonIgnore]
        protected IDeviceInfoProviderBase DeviceInfoProvider { get; }

        public override Version EventVersion => new Version(1, 0, 0, 0);

        public Dictionary<string, string> OptionalData { get; }

        public string OSFullName => TryGetStringTelemetryValue(() => DeviceInfoProvider.OSFullName);

        /// <summary>
        /// Read as ulong? so that a failed read gives null rather than 0. The default of ulong? is
        /// null, and on success the provider's plain ulong converts to it.
        /// </summary>
        public ulong? TotalPhysicalMemory => TryGetObjectTelemetryValue<ulong?>(() => DeviceInfoProvider.TotalPhysicalMemory);

        public string Processor => TryGetStringTelemetryValue(() => DeviceInfoProvider.Processor);

        public string DeviceModelName => TryGetStringTelemetryValue(() => DeviceInfoProvider.DeviceModelName);

        public string UplinkType => TryGetStringTelemetryValue(() => DeviceInfoProvider.UplinkType);

        public string DevicePlatform => TryGetStringTelemetryValue(() => DeviceInfoProvider.DevicePlatform);

        public ScreenInfo ScreenResolution => TryGetObjectTelemetryValue(() => DeviceInfoProvider.ScreenResolution);

        protected string TryGetStringTelemetryValue(Func<string> read)
        {
            // Strings take the generic path with T as string, so a failure gives null.
            return TryGetObjectTelemetryValue(read);
        }

        protected T TryGetObjectTelemetryValue<T>(Func<T> read)
        {
            // With no provider the default comes back without a log entry; only a throwing getter
            // is logged.
            if (DeviceInfoProvider == null)
            {
                return default;
            }

            try
            {
                return read();
            }
            catch (Exception e)
            {
                // Logged as a Warning that names the event. Through ?. a null logger still lets
                // the default be returned; EventName comes from the subclass.
                logger?.Log(LogLevel.Warning, $"Telemetry value of {EventName} could not be read: {e.Message}");
                return default;
            }
        }
    }
}
