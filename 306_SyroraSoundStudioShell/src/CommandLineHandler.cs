using System;
using System.Collections.Generic;
using CommandLine;
using Syrora.SoundStudio.Integration;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Shell
{
    /// <summary>What the window has to do after a command line was applied.</summary>
    public enum CommandLineResult
    {
        None,
        Close,
        Screenshots,
    }

    /// <summary>
    /// Applies a command line: -x closes the program; -m integrates with the fitting program named by the mode
    /// (with -l the culture and -g a scene or sound to play); -a turns on audiological verification; -s turns on
    /// the screenshot hotkeys.
    /// </summary>
    [Component(Lifecycle.Singleton)]
    public sealed class CommandLineHandler
    {
        private static readonly Logger<CommandLineHandler> Logger = new NLogLogger<CommandLineHandler>();
        private readonly IIntegrationManager integrationManager;
        private readonly IAudiologicalVerificationModeManager verificationModeManager;

        public CommandLineHandler(IIntegrationManager integrationManager, IAudiologicalVerificationModeManager verificationModeManager)
        {
            this.integrationManager = integrationManager;
            this.verificationModeManager = verificationModeManager;
        }

        public CommandLineResult Handle(IEnumerable<string> commandLine, bool applicationStart)
        {
            var result = CommandLineResult.None;
            using (var parser = new Parser(settings =>
            {
                settings.CaseSensitive = false;
                settings.IgnoreUnknownArguments = true;
                settings.HelpWriter = null;
            }))
            {
                parser.ParseArguments<CommandLineOptions>(commandLine)
                      .WithParsed(options => result = Apply(options, applicationStart))
                      .WithNotParsed(errors => Logger.Debug(nameof(Handle), "The command line could not be read: " + string.Join(", ", errors)));
            }

            return result;
        }

        private CommandLineResult Apply(CommandLineOptions options, bool applicationStart)
        {
            if (options.Close)
            {
                integrationManager.FinalizeIntegration();
                return CommandLineResult.Close;
            }

            verificationModeManager.AudiologicalVerificationModeEnabled = options.AudiologicalVerification;
            var sceneOrSound = options.SceneOrSoundGuid;
            integrationManager.Integrate(applicationStart, options.IntegrationMode, options.CultureName, sceneOrSound == Guid.Empty ? null : sceneOrSound);
            return options.Screenshots ? CommandLineResult.Screenshots : CommandLineResult.None;
        }
    }
}
