/*
 * Feeds CommandLineHandler three argument sets through a host whose application state is the
 * recording fake: a start line, a line handed over later, and a close switch. The assertions check
 * the result returned for each and the window calls that were recorded.
 */
using System;
using Autofac;
using Syrora.SoundStudio.Integration;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Shell;

namespace SoundStudio.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void The_start_command_line_integrates_and_a_handed_over_one_plays_in_the_running_instance()
        {
            var application = new FakeApplicationState();
            using (var host = new SoundStudioHost(configure: b =>
            {
                b.RegisterInstance(application).As<IApplicationState>();
                b.RegisterType<CommandLineHandler>();
            }))
            {
                var handler = host.Resolve<CommandLineHandler>();
                var sceneId = Guid.NewGuid();

                // The second argument is true only for the start line; the other two lines are
                // handled as passed to a running instance.
                var atStart = handler.Handle(new[] { "-m", "Generic", "-l", "de-DE", "-a", "-s" }, true);
                var handedOver = handler.Handle(new[] { "--integrationmode", "generic", "-g", sceneId.ToString() }, false);
                var close = handler.Handle(new[] { "-x" }, false);

                Assert.Equal(CommandLineResult.Screenshots, atStart);
                Assert.Contains("ChangeCulture de-DE", application.Calls);
                Assert.Contains("PlaySoundOrScene " + sceneId, application.Calls);
                Assert.Equal(1, application.Calls.FindAll(c => c.StartsWith("LoadBrandTheme pack:")).Count);
                Assert.False(host.Resolve<IAudiologicalVerificationModeManager>().AudiologicalVerificationModeEnabled);
                Assert.Equal(CommandLineResult.None, handedOver);
                Assert.Equal(CommandLineResult.Close, close);
                // List.Contains compares whole strings, so this needs a recorded call whose URI
                // printed as nothing, such as a null URI.
                Assert.Contains("LoadBrandTheme ", application.Calls);
            }
        }
    }
}
