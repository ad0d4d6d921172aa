/*
 * Covers two settings paths. The first is the beam type the customer view shows, saved per scene
 * through the settings manager and read back after a restart. The second is the trace entry
 * written when a scene is played, captured by pointing NLog at an in-memory target whose layout
 * joins the Action, User and SceneName event properties with '|'.
 */
using System.Linq;
using NLog;
using NLog.Config;
using NLog.Targets;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Model;

namespace SoundStudio.Tests
{
    public class CustomerViewAndTelemetryTests
    {
        [Fact]
        public void What_the_customer_view_shows_is_kept_per_scene_with_the_cardioid_beam_as_default()
        {
            using (var host = new SoundStudioHost())
            {
                var sound = ScenePlaybackTests.StoreSound(host, "Voices", 1);
                var beamed = ScenePlaybackTests.StoreScene(host, "Party", sound);
                var other = ScenePlaybackTests.StoreScene(host, "Car", sound);
                var settings = host.Resolve<IHcpSettingsManager>();

                settings.SetBeamType(beamed, BeamType.Picture);
                settings.Save();

                using (var restarted = new SoundStudioHost(host.Root))
                {
                    var reloaded = restarted.Resolve<IHcpSettingsManager>();
                    Assert.Equal(BeamType.Picture, reloaded.GetBeamType(beamed));
                    Assert.Equal(BeamType.Cardioid, reloaded.GetBeamType(other));
                    // A scene without a stored choice and a null scene both fall back to Cardioid.
                    Assert.Equal(BeamType.Cardioid, reloaded.GetBeamType(null));
                }
            }
        }

        [Fact]
        public void Playing_a_scene_is_traced_as_a_user_action_with_the_scene_and_the_anonymous_user()
        {
            var memory = new MemoryTarget { Layout = "${event-properties:item=Action}|${event-properties:item=User}|${event-properties:item=SceneName}" };
            var configuration = new LoggingConfiguration();
            configuration.AddRule(LogLevel.Trace, LogLevel.Fatal, memory);
            // The global NLog configuration affects every logger in the process, which is why the
            // finally block resets it to null.
            LogManager.Configuration = configuration;
            try
            {
                using (var host = new SoundStudioHost())
                {
                    var scene = ScenePlaybackTests.StoreScene(host, "Market", ScenePlaybackTests.StoreSound(host, "Crowd", 1));
                    var user = host.Resolve<IUserTrackingInfo>().UserId;

                    host.Resolve<IPlayerRemoteControl>().PlayScene(scene, false);

                    Assert.Contains("PlayScene|" + user + "|Market", memory.Logs);
                    Assert.False(string.IsNullOrEmpty(user));
                    // The user id must be non-empty and must not contain the operating system's
                    // user name.
                    Assert.DoesNotContain(System.Environment.UserName, user);
                }
            }
            finally
            {
                LogManager.Configuration = null;
            }
        }
    }
}
