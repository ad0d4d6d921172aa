/*
 * Checks what the analytics engines record to JSON-lines files in a per-test temp directory, which
 * Dispose removes. Configuration builds an AnalyticsConfiguration pointing at that directory, with
 * an optional whitelist of event names and versions. Recorded parses events-<country>.jsonl line
 * by line. One test shows that an event tracked before Initialize is still written, and that the
 * two screen events carry serial numbers 1 and 2. The other test shows three things: only
 * whitelisted anonymous events are kept, a personal-context event is dropped, and re-initializing
 * with another whitelist stops further events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.DataDriven.Analytics.Config;
using Syrora.OneApp.Lib.LogPoints.Core;

namespace Galmeria.Tests
{
    public class AnalyticsTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per test instance keeps the files of different tests apart.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "analytics-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(directory)) Directory.Delete(directory, true);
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

        /// <summary>
        /// The country passed to Initialize as "DK" appears lower-cased in the file name.
        /// </summary>
        private List<JsonNode> Recorded(string country)
            => File.ReadAllLines(Path.Combine(directory, $"events-{country}.jsonl")).Select(l => JsonNode.Parse(l)).ToList();

        [Fact]
        public void EventsAndThePlatformTelemetryAreRecorded()
        {
            // The engine behind the analytics wrapper, created as the log points' composition creates it.
            var analytics = new AnalyticsWrapper(settingsProvider: null);
            // This event is tracked before Initialize, yet it is recorded with serial number 1.
            analytics.TrackEvent(new ScreenEntered("Welcome"));

            // The optional data dictionary surfaces in the telemetry event under OptionalData.
            analytics.Initialize(Configuration(), "DK", new Dictionary<string, string> { { "Clinic", "North" } });
            analytics.TrackEvent(new ScreenEntered("Speechmap"));

            var events = Recorded("dk");
            var telemetry = events.Single(e => (string)e["name"] == "TelemetryEvent");
            Assert.Equal(Environment.MachineName, (string)telemetry["data"]["DeviceModelName"]);
            Assert.Equal("North", (string)telemetry["data"]["OptionalData"]["Clinic"]);
            var screens = events.Where(e => (string)e["name"] == "ScreenEntered").ToList();
            Assert.Equal(new[] { "Welcome", "Speechmap" }, screens.Select(e => (string)e["data"]["Screen"]));
            Assert.Equal(new long[] { 1, 2 }, screens.Select(e => (long)e["serialNumber"]));
        }

        [Fact]
        public void OnlyWhitelistedEventsAndConsentedPersonalEventsAreRecorded()
        {
            var analytics = new LogPointsAnalytics(settingsProvider: null);
            // skipTelemetryEvent keeps the file to the tracked events alone, so the assertion can
            // list them exactly.
            analytics.Initialize(Configuration(null, ("ScreenEntered", new Version(1, 0))), "DK", skipTelemetryEvent: true);

            analytics.TrackEvent(new ScreenEntered("Anonymous"));
            analytics.TrackEvent(new ScreenEntered("Personal", EventPrivacyContext.CreatePersonalContext(Guid.NewGuid().ToString(), new Version(1, 0), "user-1", "b2c")));
            // The second Initialize replaces the whitelist, so ScreenEntered 1.0 is no longer
            // listed.
            analytics.Initialize(Configuration(null, ("SomethingElse", new Version(1, 0))), "DK", skipTelemetryEvent: true);
            analytics.TrackEvent(new ScreenEntered("NotListed"));

            Assert.Equal(new[] { "Anonymous" }, Recorded("dk").Select(e => (string)e["data"]["Screen"]));
        }
    }
}
