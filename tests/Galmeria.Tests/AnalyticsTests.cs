using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.DataDriven.Analytics.Base.Logging;
using Galmeria.DataDriven.Analytics.Config;
using Galmeria.DataDriven.Analytics.Platforms;
using Galmeria.DataDriven.Analytics.Telemetry;

namespace Galmeria.Tests
{
    public class AnalyticsTests : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), "analytics-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(directory)) Directory.Delete(directory, true);
        }

        /// <summary>A desktop platform: the platform telemetry of 156 with this machine's details.</summary>
        private sealed class DesktopAnalytics : AnalyticsUniform
        {
            public DesktopAnalytics(IDeviceInfoProvider deviceInfo) : base(null, deviceInfo) { }

            public override void Initialize(AnalyticsConfiguration configuration, string targetCountry, bool skipTelemetryEvent = false, Dictionary<string, string> optionalTelemetryData = null, ILogger logger = null)
                => InitializeUniform(configuration, targetCountry, skipTelemetryEvent, optionalTelemetryData, logger, new MachineInfo());

            internal override void TrackTelemetry(ILoggingFacility loggingFacility, Dictionary<string, string> optionalTelemetryData)
                => TrackEvent(new TelemetryEvent(loggingFacility, _deviceInfoProvider as IDeviceInfoProvider, optionalTelemetryData));
        }

        private sealed class MachineInfo : IMachineInfoProvider
        {
            public string[] GetInfos() => new[] { Environment.MachineName };
        }

        private sealed class DeviceInfo : IDeviceInfoProvider
        {
            public string OSFullName => Environment.OSVersion.VersionString;
            public ulong TotalPhysicalMemory => 8UL << 30;
            public string Processor => "x64";
            public string DeviceModelName => "Workstation";
            public string UplinkType => "Ethernet";
            public string DevicePlatform => "linux";
            public ScreenInfo ScreenResolution => new ScreenInfo { Width = 1920, Height = 1080 };
            public MainDisplay MainDisplay => throw new InvalidOperationException("no display");
            public string DeviceIdiom => "Desktop";
            public string DeviceManufacturer => "Clinic";
            public string DeviceType => "Physical";
        }

        private sealed class ScreenEntered : EventBase
        {
            public ScreenEntered(string screen, EventPrivacyContext privacy = null) : base(privacy ?? EventPrivacyContext.CreateAnonymousContext())
            {
                Screen = screen;
                Device = new HIDevice { Side = Side.Left };
            }

            public override string EventName => "ScreenEntered";
            public override Version EventVersion => new Version(1, 0);
            public string Screen { get; }
        }

        private AnalyticsConfiguration Configuration(Guid? personalId = null, params (string, Version)[] whitelist)
            => new AnalyticsConfiguration((Guid.NewGuid(), personalId), "Fitting", "1.0", "LINUX", "brand", "market", directory, 1, false, whitelist);

        private List<JsonNode> Recorded(string country)
            => File.ReadAllLines(Path.Combine(directory, $"events-{country}.jsonl")).Select(l => JsonNode.Parse(l)).ToList();

        [Fact]
        public void EventsAndThePlatformTelemetryAreRecorded()
        {
            var analytics = new DesktopAnalytics(new DeviceInfo());
            analytics.TrackEvent(new ScreenEntered("Welcome"));

            analytics.Initialize(Configuration(), "DK", optionalTelemetryData: new Dictionary<string, string> { { "Clinic", "North" } });
            analytics.TrackEvent(new ScreenEntered("Speechmap"));

            var events = Recorded("dk");
            var telemetry = events.Single(e => (string)e["name"] == nameof(TelemetryEvent));
            Assert.Equal("Workstation", (string)telemetry["data"]["DeviceModelName"]);
            Assert.Equal("Desktop", (string)telemetry["data"]["DeviceIdiom"]);
            Assert.Null(telemetry["data"]["MainDisplay"]);
            Assert.Equal("North", (string)telemetry["data"]["OptionalData"]["Clinic"]);
            var screens = events.Where(e => (string)e["name"] == "ScreenEntered").ToList();
            Assert.Equal(new[] { "Welcome", "Speechmap" }, screens.Select(e => (string)e["data"]["Screen"]));
            Assert.Equal(new long[] { 1, 2 }, screens.Select(e => (long)e["serialNumber"]));
        }

        [Fact]
        public void OnlyWhitelistedEventsAndConsentedPersonalEventsAreRecorded()
        {
            var analytics = new DesktopAnalytics(new DeviceInfo());
            analytics.Initialize(Configuration(null, ("ScreenEntered", new Version(1, 0))), "DK", skipTelemetryEvent: true);

            analytics.TrackEvent(new ScreenEntered("Anonymous"));
            analytics.TrackEvent(new ScreenEntered("Personal", EventPrivacyContext.CreatePersonalContext(Guid.NewGuid().ToString(), new Version(1, 0), "user-1", "b2c")));
            analytics.Initialize(Configuration(null, ("SomethingElse", new Version(1, 0))), "DK", skipTelemetryEvent: true);
            analytics.TrackEvent(new ScreenEntered("NotListed"));

            Assert.Equal(new[] { "Anonymous" }, Recorded("dk").Select(e => (string)e["data"]["Screen"]));
        }
    }
}
