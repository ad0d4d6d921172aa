/*
 * Drives the fitting-system client library against the simulated equipment server started by the
 * shared fixture. Most tests connect by requesting server info and waiting for its event, then
 * call an application and assert on the event each request raises. Wait.For subscribes before it
 * starts each request, so no reply can be missed. Other tests do one of three things: start their
 * own servers on the fixture's address with older versions, scan address ranges with the network
 * scanner, or point the client at a closed port. Failures arrive as events; getProbeGUIDE on
 * unsupported equipment throws instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Gallavia.Common;
using Gallavia.Exceptions;
using Gallavia.FittingSystem;
using Gallavia.ProbeGUIDE;
using Gallavia.Speechmap;
using ApplicationException = Gallavia.Exceptions.ApplicationException;

namespace Gallavia.Tests
{
    /// <summary>
    /// IClassFixture shares one EquipmentFixture, and so one running server, across all tests of
    /// this class.
    /// </summary>
    public class MeasurementSystemTests : IClassFixture<EquipmentFixture>
    {
        private readonly EquipmentFixture equipment;

        public MeasurementSystemTests(EquipmentFixture equipment)
        {
            this.equipment = equipment;
        }

        /// <summary>
        /// Returns the client only after onServerInfo has fired, so callers get a client that has
        /// already received the server's info.
        /// </summary>
        private IFittingSystem Connect(IPAddress address, int port)
        {
            var fittingSystem = FittingSystem.FittingSystem.getFittingSystem(address, port, "api-key");
            Wait.For<IEquipment>(h => fittingSystem.onServerInfo += h, () => fittingSystem.getServerInfo());
            return fittingSystem;
        }

        [Fact]
        public void ScanFindsTheSimulatedEquipmentAndTheFittingServiceConnectsToIt()
        {
            var scanner = new NetworkScanner.NetworkScanner();
            // With a single address, the scan covers just that address and is finished when
            // onStart returns, because getServerList is read right after it.
            scanner.onStart(equipment.Address);

            var found = Assert.Single(scanner.getServerList());
            Assert.Equal("clfs", found.service.symbol);
            // The scanner reports the command port from the equipment's service listing, which
            // must equal the server's CommandPort.
            Assert.Equal(equipment.Server.CommandPort, found.service.port);

            var fittingSystem = FittingSystem.FittingSystem.getFittingSystem(found.ipaddress, found.service.port, "api-key");
            var server = Wait.For<IEquipment>(h => fittingSystem.onServerInfo += h, () => fittingSystem.getServerInfo());
            Assert.Equal("vf2", server.model.symbol.name);
            Assert.Equal(EquipmentFixture.DeviceVersion, server.serverversion);

            var configurations = Wait.For<IConfigurations>(h => fittingSystem.onGetConfiguration += h, () => fittingSystem.GetConfiguration());
            // The current equipment offers 11 MaxTMSPL choices, and setting the last one must be
            // confirmed with true.
            Assert.Equal(11, configurations.maxtmspl.Count);
            Assert.True(Wait.For<bool>(h => fittingSystem.onSetConfiguration += h, () => fittingSystem.SetConfiguration(configurations.maxtmspl.Last())));
        }

        [Fact]
        public void SpeechmapMeasurementThroughTheFittingServiceReturnsResults()
        {
            var speechmap = Connect(equipment.Address, equipment.Server.CommandPort).getSpeechmap();

            var configs = Wait.For<ISpeechmapConfigs>(h => speechmap.onSpeechmapConfigs += h, () => speechmap.getAppConfigurations(true));
            var mode = configs.modes.Single(m => m.key == "rem");
            var side = configs.sides.Single(s => s.key == "left");
            var stimulus = mode.stimuli.First();
            Assert.All(mode.stimuli, s => Assert.StartsWith("speech", s.key));

            var errors = new List<string>();
            // Exceptions are collected so that a timeout message can show why no results arrived.
            // The handlers lock because events may be raised off the test thread.
            speechmap.onApplicationException += (s, e) => { lock (errors) errors.Add(e.Error + " " + e.Message); };
            speechmap.onServerException += (s, e) => { lock (errors) errors.Add(e.Error + " " + e.Message); };
            var progress = new List<IMeasurementProgress>();
            speechmap.onMeasurementProgress += (s, p) => { lock (progress) progress.Add(p); };
            // The measurement gets 60 seconds instead of the default 30. The errors delegate is
            // only invoked to build the failure message.
            var results = Wait.For<IMeasurementResults>(h => speechmap.onMeasurementResults += h,
                () => speechmap.setMeasurementTest(mode, side, configs.testnumbers.First(), stimulus, stimulus.levels.Single(l => l.key == "avg65"), null), 60, () => string.Join("; ", errors));

            Assert.NotEmpty(results.left_ltass.points);
            Assert.NotEmpty(results.left_targets.points);
            lock (progress) Assert.NotEmpty(progress);
        }

        [Fact]
        public void ProbeGuideStepThroughTheFittingService()
        {
            var probeGuide = Connect(equipment.Address, equipment.Server.CommandPort).getProbeGUIDE();

            var left = Wait.For<IConfigs>(h => probeGuide.onConfigs += h, () => probeGuide.getAppConfigurations()).sides.Single(s => s.key == "left");
            Assert.True(Wait.For<bool>(h => probeGuide.onAppOpen += h, () => probeGuide.setAppOpen(left)));

            var measuring = new List<bool>();
            var stopped = new System.Threading.ManualResetEventSlim();
            // Each onMeasuring value is recorded, and the first false signals that the measurement
            // has stopped.
            probeGuide.onMeasuring += (s, value) => { lock (measuring) measuring.Add(value); if (!value) stopped.Set(); };
            probeGuide.startMeasurement(left);
            // Cancelling only after true has been reported lets the true-then-false sequence form.
            // SpinUntil returns false after 10 seconds without failing, so the assertions below
            // catch a missing start.
            System.Threading.SpinWait.SpinUntil(() => { lock (measuring) return measuring.Contains(true); }, TimeSpan.FromSeconds(10));
            probeGuide.cancelMeasurement();

            Assert.True(stopped.Wait(TimeSpan.FromSeconds(10)));
            // Exactly one start notification and one stop notification are expected.
            lock (measuring) Assert.Equal(new[] { true, false }, measuring);
            Assert.True(Wait.For<bool>(h => probeGuide.onAppClose += h, () => probeGuide.setAppClose()));
        }

        [Fact]
        public void RangeScanAcrossAnAddressBlockBoundaryFindsTheEquipment()
        {
            // From the last address of the block below the equipment's, so the start's last octet
            // exceeds the end's.
            var bytes = equipment.Address.GetAddressBytes();
            uint start = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bytes, 0)) - bytes[3] - 1u;
            // The number is converted back to network byte order for the IPAddress constructor.
            var from = new IPAddress(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)start)));
            var scanner = new NetworkScanner.NetworkScanner();

            scanner.onStart(from, equipment.Address);

            // The scan must still find exactly one server, at the equipment's address.
            Assert.Equal(equipment.Address, Assert.Single(scanner.getServerList()).ipaddress);
        }

        [Fact]
        public void ScanWithAnotherServiceFilterReportsNothing()
        {
            var scanner = new NetworkScanner.NetworkScanner();
            var done = false;
            scanner.onDone += (s, e) => done = true;

            // The third argument filters by service symbol. The equipment lists "clfs", as the
            // first test shows, so "noah" matches nothing. onDone has already fired when onStart
            // returns.
            scanner.onStart(equipment.Address, equipment.Address, "noah");

            Assert.True(done);
            Assert.Empty(scanner.getServerList());
        }

        [Theory]
        [InlineData("3.1.0")]
        [InlineData("2.5.0")]
        public void LegacyEquipmentGetsPlainCommandsAndNoMaxTmsplChoices(string version)
        {
            // A separate server on the same address reports a legacy version and is disposed at
            // the end of the test.
            using var legacy = new EquipmentServer.EquipmentServer(equipment.Address, 0, -1, "vf2", version);
            legacy.Start();

            var fittingSystem = Connect(equipment.Address, legacy.CommandPort);
            var configurations = Wait.For<IConfigurations>(h => fittingSystem.onGetConfiguration += h, () => fittingSystem.GetConfiguration());
            var speechmap = fittingSystem.getSpeechmap();
            var configs = Wait.For<ISpeechmapConfigs>(h => speechmap.onSpeechmapConfigs += h, () => speechmap.getAppConfigurations(false));

            // Legacy equipment offers no MaxTMSPL choices, and its Speechmap configuration
            // includes an "srem" mode.
            Assert.Empty(configurations.maxtmspl);
            Assert.Contains(configs.modes, m => m.key == "srem");
        }

        [Fact]
        public void ProbeGuideNeedsEquipmentVersion3_3_21962()
        {
            // Version 3.3.21000 is below the fixture's DeviceVersion of 3.3.21962.
            using var older = new EquipmentServer.EquipmentServer(equipment.Address, 0, -1, "vf2", "3.3.21000");
            older.Start();

            var fittingSystem = Connect(equipment.Address, older.CommandPort);

            // Availability is read from the server info that Connect waited for. Speechmap stays
            // available while ProbeGUIDE does not.
            Assert.True(fittingSystem.IsApplicationAvailable_Speechmap());
            Assert.False(fittingSystem.IsApplicationAvailable_ProbeGUIDE());
            // Asking for the unavailable application throws an ApplicationException rather than
            // raising an event.
            var e = Assert.Throws<ApplicationException>(() => fittingSystem.getProbeGUIDE());
            Assert.Equal(ErrorEnum.ApplicationUnavailable, e.Error);
        }

        [Fact]
        public void EquipmentErrorCodesArriveAsApplicationExceptions()
        {
            var fittingSystem = Connect(equipment.Address, equipment.Server.CommandPort);
            var unknown = new UnknownOption();

            // The equipment's error code for the unknown key comes back through
            // onApplicationException, not as a thrown exception.
            var e = Wait.For<ApplicationException>(h => fittingSystem.onApplicationException += h, () => fittingSystem.SetConfiguration(unknown));

            Assert.Equal(ErrorEnum.InvalidParamters, e.Error);
        }

        [Fact]
        public void UnreachableEquipmentIsReportedAsConnectionUnavailable()
        {
            // Binding to port 0 and stopping at once yields a port with no listener, so the
            // connection attempt fails.
            var listener = new TcpListener(equipment.Address, 0);
            listener.Start();
            var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var fittingSystem = FittingSystem.FittingSystem.getFittingSystem(equipment.Address, closedPort, "api-key");
            var e = Wait.For<ServerException>(h => fittingSystem.onServerException += h, () => fittingSystem.getServerInfo());

            Assert.Equal(ErrorEnum.ConnectionUnavailable, e.Error);
        }

        /// <summary>
        /// This is a MaxTMSPL option whose key is not among the equipment's choices.
        /// </summary>
        private sealed class UnknownOption : IMaxTMSPL
        {
            public string key => "999";

            public string title => "999";
        }
    }
}
