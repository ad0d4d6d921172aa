/*
 * Exercises the two remote paths into the player. The first test calls the remote control service
 * in process and expects typed faults when no scene is current or the id is unknown. The socket
 * tests stand in for the older fitting program: a TcpListener on loopback port 8331 accepts the
 * program's outgoing connection. A client connecting to port 8332 then sends commands as ASCII
 * text of the form Name#value, with '*' ending each message. The last test holds port 8332 first
 * and expects the receiver to report a disconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Syrora.SoundStudio.Communication;
using Syrora.SoundStudio.Communication.FaultContracts;
using Syrora.SoundStudio.Genie.PlayerIntegration;
using Syrora.SoundStudio.Integration;
using Syrora.SoundStudio.Logic.Contracts;

namespace SoundStudio.Tests
{
    public class RemoteControlTests
    {
        [Fact]
        public void The_fitting_program_plays_a_scene_by_id_and_gets_faults_for_unknown_scenes()
        {
            var application = new FakeApplicationState();
            using (var host = new SoundStudioHost(configure: b => b.RegisterInstance(application).As<IApplicationState>()))
            {
                var scene = ScenePlaybackTests.StoreScene(host, "Church", ScenePlaybackTests.StoreSound(host, "Bells", 2));
                var remote = host.Resolve<ISoundStudioRemoteControl>();

                // Nothing has been played yet, so PlayCurrent has no current scene to act on.
                Assert.Throws<FaultException<NoCurrentScene>>(() => remote.PlayCurrent());
                Assert.Throws<FaultException<InvalidSceneId>>(() => remote.PlayScene(Guid.NewGuid()));
                remote.PlayScene(scene.Id);

                Assert.Same(scene, host.Resolve<IPlayerRemoteControl>().CurrentScene);
                // Polling until the scene's time passes 0.1 shows that playback is advancing
                // before the pause is sent.
                Assert.True(ScenePlaybackTests.WaitFor(() => scene.CurrentTime > 0.1));
                remote.PauseCurrent();
                Assert.False(scene.IsPlaying);
            }
        }

        [Fact]
        public void The_older_fitting_program_talks_to_the_player_over_the_loopback_sockets()
        {
            var application = new FakeApplicationState();
            var genie = new TcpListener(IPAddress.Loopback, 8331);
            // ReuseAddress lets this listener bind again right after an earlier test's listener on
            // the same port has stopped.
            genie.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            genie.Start();
            try
            {
                using (var host = new SoundStudioHost(configure: b => b.RegisterInstance(application).As<IApplicationState>()))
                {
                    var manager = host.Resolve<IIntegrationManager>();
                    // The accept is begun before Integrate and then awaited afterwards with a
                    // five-second limit.
                    var accepted = genie.AcceptTcpClientAsync();

                    manager.Integrate(true, "GenieGenesis", null, null);

                    Assert.True(accepted.Wait(5000), "no connection to the fitting program");
                    using (var fromSoundStudio = accepted.Result)
                    {
                        // The first message arriving on the program's outgoing link must be
                        // SoundStudioConnected.
                        Assert.Equal("SoundStudioConnected", ReadMessage(fromSoundStudio.GetStream()));
                        using (var toSoundStudio = Connect(8332))
                        {
                            var command = Encoding.ASCII.GetBytes("VolumeChanged#40*");
                            toSoundStudio.GetStream().Write(command, 0, command.Length);
                            // A volume of 40 is passed on as a master volume of 0.4, in the
                            // invariant-culture text the fake records.
                            Assert.True(ScenePlaybackTests.WaitFor(() => application.Calls.Contains("ChangeMasterVolume 0.4")));
                        }

                        manager.FinalizeIntegration();
                    }
                }
            }
            finally
            {
                genie.Stop();
            }
        }

        [Fact]
        public void A_player_state_the_player_does_not_know_leaves_the_link_to_the_older_fitting_program_open()
        {
            // The integrator shares one link per process, so the link is built here for this test.
            var player = new GenieCommands();
            var genie = new TcpListener(IPAddress.Loopback, 8331);
            genie.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            genie.Start();
            try
            {
                using (var host = new SoundStudioHost())
                {
                    var accepted = genie.AcceptTcpClientAsync();
                    // The factory takes the command executors directly, so commands reach the
                    // test's GenieCommands and not the application state.
                    var link = host.Resolve<GenesisSoundStudioWrapper.Factory>()(player);
                    Assert.True(accepted.Wait(5000), "no connection to the fitting program");
                    using (var fromSoundStudio = accepted.Result)
                    {
                        using (var toSoundStudio = Connect(8332))
                        {
                            // Both messages go in one write. The volume that follows the unhandled
                            // "playing" state must still arrive, so that state must not close the
                            // link.
                            var commands = Encoding.ASCII.GetBytes("PlayerStateChanged#playing*VolumeChanged#40*");
                            toSoundStudio.GetStream().Write(commands, 0, commands.Length);
                            Assert.True(ScenePlaybackTests.WaitFor(() => player.Volumes.Contains(40)));
                        }

                        // The link was built outside the integration manager, so its connections
                        // are closed here before the host is disposed.
                        link.CloseAllConnections();
                    }
                }
            }
            finally
            {
                genie.Stop();
            }
        }

        [Fact]
        public void A_receiver_started_while_its_port_is_taken_reports_a_disconnect()
        {
            var taken = new TcpListener(IPAddress.Loopback, 8332);
            taken.Start();
            try
            {
                using (var host = new SoundStudioHost())
                {
                    var receiver = host.Resolve<ISocketCommunicationReceiver>();
                    var disconnected = new ManualResetEventSlim();
                    receiver.Disconnected += (s, e) => disconnected.Set();

                    // Port 8332 is already bound by the listener above, so the receiver cannot
                    // listen and is expected to raise Disconnected within five seconds.
                    receiver.StartReceivingTcpData();

                    Assert.True(disconnected.Wait(5000));
                }
            }
            finally
            {
                taken.Stop();
            }
        }

        /// <summary>
        /// Serves as both executors and records each volume; player state changes are accepted and
        /// ignored.
        /// </summary>
        private sealed class GenieCommands : ISoundStudioCommandExecutorAccess, IChangeVolumeCommandExecutor, IChangePlayerStateCommandExecutor
        {
            public List<int> Volumes { get; } = new List<int>();

            public IChangeVolumeCommandExecutor VolumeChangedExecutor => this;

            public IChangePlayerStateCommandExecutor PlayerStateChangedExecutor => this;

            public void ExecuteVolumeChanged(int volume) => Volumes.Add(volume);

            public void ExecutePlayerStateChanged(SoundEngineState newState)
            {
            }
        }

        /// <summary>
        /// Retries the connect through WaitFor until the receiver is listening; a SocketException
        /// counts as "not yet".
        /// </summary>
        private static TcpClient Connect(int port)
        {
            var client = new TcpClient();
            Assert.True(ScenePlaybackTests.WaitFor(() =>
            {
                try
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }));
            return client;
        }

        /// <summary>
        /// Reads bytes until '*' or the end of the stream and returns them without the terminator,
        /// turning each byte into one char for the ASCII messages. The five-second read timeout
        /// makes a silent peer fail the read with an IOException instead of blocking.
        /// </summary>
        private static string ReadMessage(Stream stream)
        {
            stream.ReadTimeout = 5000;
            var message = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '*')
            {
                message.Append((char)b);
            }

            return message.ToString();
        }
    }
}
