/*
 * Holds the options parsed from the command line by the CommandLine library, each with a short and
 * a long name and none required. SceneOrSoundGuid turns the guid text into a nullable Guid.
 */
using System;
using CommandLine;

namespace Syrora.SoundStudio.Shell
{
    internal class CommandLineOptions
    {
        public const string CloseLongName = "close";

        [Option('x', CloseLongName, Default = false, Required = false)]
        public bool Close { get; set; }

        [Option('m', "integrationmode", Default = null, Required = false)]
        public string IntegrationMode { get; set; }

        [Option('l', "language", Default = null, Required = false)]
        public string CultureName { get; set; }

        [Option('g', "guid", Default = null, Required = false)]
        public string SceneOrSoundGuidText { get; set; }
        
        [Option('a', "audiologicalverification", Default = false, Required = false)]
        public bool AudiologicalVerification { get; set; }
        
        [Option('s', "screenshots", Default = false, Required = false)]
        public bool Screenshots { get; set; }

        public Guid? SceneOrSoundGuid
        {
            get
            {
                // Missing or empty text gives null, while text that does not parse gives
                // Guid.Empty. For example, "abc" yields Guid.Empty, so callers can tell "no guid
                // given" from "bad guid given".
                if (string.IsNullOrEmpty(SceneOrSoundGuidText))
                    return null;
                Guid result;
                return Guid.TryParse(SceneOrSoundGuidText, out result) ? result : Guid.Empty;
            }
        }
    }
}
