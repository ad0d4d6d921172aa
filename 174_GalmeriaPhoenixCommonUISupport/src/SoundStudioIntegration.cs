/*
 * Finds an installed SoundStudio program and exposes one UICommand that launches it. The command
 * is built lazily on its first request. Building it searches the 32-bit registry views of the
 * current user and the local machine for installed builds, and keeps the first one whose
 * executable exists and whose command line interface major version is listed in the SoundStudio
 * configuration. The path and arguments found are stored in fields for later launches. If nothing
 * matches, the command reports itself unavailable and cannot execute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(ISoundStudioIntegration), IsSingleton = true)]
    public sealed class SoundStudioIntegration : ISoundStudioIntegration, ILoggable
    {
        private readonly Lazy<UICommand> openSoundStudioCommand;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<IConditionCatalog> conditionCatalog;
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly Lazy<IUsageLoggingCommon> usageLogger;

        /// <summary>
        /// These two are filled through the out parameters of the registry search and read by
        /// OpenSoundStudio.
        /// </summary>
        private string soundStudioExecutablePath;
        private string soundStudioCommandLineArgs;

        /// <summary>
        /// Stays None unless the registry search succeeds. Availability, execution and the launch
        /// itself all depend on this field.
        /// </summary>
        private SoundStudioType installedSoundStudioType = SoundStudioType.None;

        /// <summary>
        /// Logging object accessor. Always use this to log.
        /// </summary>
        private readonly Lazy<ILogging<SoundStudioIntegration>> logging;

        /// <inheritdoc />
        public ILogging Logging => this.logging?.Value;

        [ImportingConstructor]
        public SoundStudioIntegration(
            Lazy<IUsageLoggingCommon> usageLogger, 
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IConditionCatalog> conditionCatalog,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<SoundStudioIntegration>> logging = null)
        {
            this.logging = logging;
            this.usageLogger = usageLogger;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.conditionCatalog = conditionCatalog;
            // Lazy of T runs CreateCommand once, so the registry search happens on the first
            // request and every caller gets the same command instance.
            this.openSoundStudioCommand = new Lazy<UICommand>(this.CreateCommand);
            this.configurationManagerSupport = configurationManagerSupport;
        }

        /// <inheritdoc />
        public UICommand CreateOrGetOpenSoundStudioCommand()
        {
            return this.openSoundStudioCommand.Value;
        }

        private UICommand CreateCommand()
        {
            // The out arguments write straight into the fields. On failure they still receive null
            // and an empty string, and the type stays None.
            if (this.FindCompatibleSoundStudio2(out this.soundStudioExecutablePath, out this.soundStudioCommandLineArgs))
            {
                this.installedSoundStudioType = SoundStudioType.SoundStudio2;
            }
            else
            {
                this.Log().Warn("SoundStudio executable not found.");
            }

            // The command gets the launch, can-execute and availability delegates, which all read
            // the state set just above.
            return new UICommand(this.OpenSoundStudio, this.CanOpenSoundStudio, this.IsAvailableSoundStudio) { Id = "AudioPlayer.OpenSoundStudio" };
        }

        private void OpenSoundStudio()
        {
            if (this.installedSoundStudioType == SoundStudioType.None)
            {
                return;
            }

            try
            {
                // Launches the stored executable with the arguments from the configuration.
                Process.Start(new ProcessStartInfo { FileName = this.soundStudioExecutablePath, Arguments = this.soundStudioCommandLineArgs });
                // Usage is logged only after the launch call returns without an exception.
                this.usageLogger.Value.LogExternalTool(this.installedSoundStudioType.ToString());
            }
            catch (Exception e) when (e is Win32Exception || e is SystemException)
            {
                this.Log().Warn($"Not possible to launch SoundStudio", e);
            }
        }

        /// <summary>
        /// Executable only when a compatible install was found, remote assistance is off and the
        /// named condition from the catalog is false.
        /// </summary>
        private bool CanOpenSoundStudio()
        {
            if (!this.IsAvailableSoundStudio())
            {
                return false;
            }

            if (!this.remoteAssistanceStatus.Value.IsOff)
            {
                return false;
            }

            if (this.conditionCatalog.Value.IsTrue("IsTelririaProgrammerInOffsiteSession", null))
            {
                return false;
            }

            return true;
        }

        private bool IsAvailableSoundStudio()
        {
            return this.installedSoundStudioType != SoundStudioType.None;
        }

        /// <summary>
        /// Matches registry builds against configured versions. CommandArgs "2=-open|3" gives {"2":
        /// "-open", "3": ""}. If a build's CommandLineInterfaceVersion is 2.5, its major "2"
        /// matches and the executable starts with "-open".
        /// </summary>
        private bool FindCompatibleSoundStudio2(out string executablePath, out string commandLineArgs)
        {
            executablePath = null;
            commandLineArgs = "";

            var config = this.configurationManagerSupport.Value.LoadConfigurationDocument<SoundStudio>("SoundStudio", "CommonUI");
            // Entries are separated by '|', and empty entries produced by doubled separators are
            // dropped.
            var compatibleVersions = config.CommandArgs.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            var compatibleArgumentsByVersion = new Dictionary<string, string>();
            foreach (var compatibleVersion in compatibleVersions)
            {
                // Splitting is limited to two parts so arguments may themselves contain '='; an
                // entry without '=' or with an empty argument part starts that version without
                // arguments; an entry of only '=' is skipped.
                var args = compatibleVersion.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length == 0)
                {
                    continue;
                }

                // Assigning through the indexer lets a later entry for the same version replace an
                // earlier one instead of throwing.
                compatibleArgumentsByVersion[args[0]] = args.Length > 1 ? args[1] : string.Empty;
            }

            // Groups registry keys by build subkey name, ordered newest first by NumericComparer.
            var installedVersionsByBuilds = new SortedDictionary<string, List<RegistryKey>>(new NumericComparer());

            using (var currentUserMachine = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var userSoundStudio = currentUserMachine.OpenSubKey(@"SOFTWARE\DORRIVIO-Apps\SoundStudio"))
            using (var machineSoundStudio = localMachine.OpenSubKey(@"SOFTWARE\DORRIVIO-Apps\SoundStudio"))
            {
                // The current user hive is added first, so for a build name present in both hives
                // its user entry is tried before the machine entry.
                foreach (var soundStudio in new[] { userSoundStudio, machineSoundStudio })
                {
                    if (soundStudio != null)
                    {
                        foreach (var installedVersion in soundStudio.GetSubKeyNames())
                        {
                            if (!installedVersionsByBuilds.ContainsKey(installedVersion))
                            {
                                installedVersionsByBuilds[installedVersion] = new List<RegistryKey>();
                            }
                            installedVersionsByBuilds[installedVersion].Add(soundStudio);
                        }
                    }
                }

                // Builds are tried from the highest number down, and the first compatible one is
                // returned.
                foreach (var installedVersion in installedVersionsByBuilds)
                {
                    foreach (var soundStudio in installedVersion.Value)
                    {
                        using (var build = soundStudio.OpenSubKey(installedVersion.Key))
                        {
                            if (build != null)
                            {
                                // A missing ExecutablePath value becomes an empty string, which
                                // File.Exists rejects.
                                var soundStudioPath = build.GetValue("ExecutablePath", "").ToString();

                                if (File.Exists(soundStudioPath))
                                {
                                    using (var interfaces = build.OpenSubKey("Interfaces"))
                                    {
                                        if (interfaces != null)
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            if (Version.TryParse(interfaces.GetValue("CommandLineInterfaceVersion")?.ToString(), out var soundStudioCommandLineInterfaceVersion))
#pragma warning restore CA1416 // Validate platform compatibility
                                            {
                                                var major = soundStudioCommandLineInterfaceVersion.Major;
                                                // Only the major number is compared, formatted with
                                                // the invariant culture to match the configuration
                                                // keys.
                                                var soundStudioMajor = major.ToString(System.Globalization.CultureInfo.InvariantCulture);

                                                if (compatibleArgumentsByVersion.ContainsKey(soundStudioMajor))
                                                {
                                                    executablePath = soundStudioPath;
                                                    commandLineArgs = compatibleArgumentsByVersion[soundStudioMajor];
                                                    return true;
                                                }
                                            }
                                        }

                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Orders build names descending. When both parse as integers they compare numerically, so
        /// "10" comes before "9". Otherwise the reversed string comparison is used.
        /// </summary>
        private class NumericComparer : Comparer<string>
        {
            public override int Compare(string x, string y)
            {
                if (int.TryParse(x, out var i1) && int.TryParse(y, out var i2))
                {
                    return Comparer<int>.Default.Compare(i2, i1);
                }

                return Comparer<string>.Default.Compare(y, x);
            }
        }

        private enum SoundStudioType
        {
            None,
            SoundStudio2
        }
    }
}
