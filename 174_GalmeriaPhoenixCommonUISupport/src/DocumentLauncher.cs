/*
 * Opens documents with the application Windows associates with their extension, and opens HTML
 * help pages, with an optional '#' anchor, in the default browser. Both public methods apply the
 * same checks in order: the launcher must accept the path, the path must have an extension, and
 * that extension must have a subkey under HKEY_CLASSES_ROOT. Failed checks return DocNotFound or
 * NotAssociated before anything is started. Launch then shell-executes the file, while LaunchHtml
 * reads the browser's open command from the registry and either runs it through the command
 * interpreter or starts the browser executable directly.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Support.DocumentLauncherHelpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(IDocumentLauncher), IsSingleton = true)]
    public class DocumentLauncher : IDocumentLauncher, ILoggable
    {
        private readonly IRegistryAccess registryAccess;
        private readonly IProcessLauncher processLauncher;
        /// <summary>
        /// Optional; it stays null when no logger is supplied, and Logging then returns null
        /// instead of throwing.
        /// </summary>
        private readonly Lazy<ILogging<DocumentLauncher>> logging;

        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public DocumentLauncher(IRegistryAccess registryAccess, IProcessLauncher processLauncher,
            [Instance(IsOptional = true)] Lazy<ILogging<DocumentLauncher>> logging = null)
        {
            this.logging = logging;
            this.registryAccess = registryAccess;
            this.processLauncher = processLauncher;
        }

        public LaunchResult Launch(string fileName)
        {
            // Checked first, so a missing document is reported as DocNotFound even when its
            // extension has no association.
            if (!processLauncher.CanLaunch(fileName))
            {
                return LaunchResult.DocNotFound;
            }

            string extension = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(extension))
            {
                return LaunchResult.NotAssociated;
            }

            // Only the presence of the extension key under HKEY_CLASSES_ROOT, such as '.pdf', is
            // tested; the handler it points to is not inspected.
            if (!registryAccess.HasSubKey(RegistryScope.ClassesRoot, extension, false))
            {
                return LaunchResult.NotAssociated;
            }

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    UseShellExecute = true
                };

                processLauncher.Start(startInfo);
            }
            catch (Win32Exception ex)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Unable to open the file '{0}' with the associated application", fileName);
                this.Log().Error(message, ex);

                // Only Win32Exception is turned into LaunchError here.
                return LaunchResult.LaunchError;
            }

            return LaunchResult.Ok;
        }

        public LaunchResult LaunchHtml(string filePath)
        {
            // Only the part before the first '#' names the file on disk: for
            // C:\Help\index.htm#setup the checks use C:\Help\index.htm, while the full string is
            // kept for building the URI.
            string fileNameWithExtension = filePath?.Split('#')[0];

            if (!processLauncher.CanLaunch(fileNameWithExtension))
            {
                return LaunchResult.DocNotFound;
            }

            string extension = Path.GetExtension(fileNameWithExtension);
            if (string.IsNullOrEmpty(extension))
            {
                return LaunchResult.NotAssociated;
            }

            if (!registryAccess.HasSubKey(RegistryScope.ClassesRoot, extension, false))
            {
                return LaunchResult.NotAssociated;
            }

            try
            {
                // Get default browser
                string cmd = GetDefaultBrowserCmd();
                if (cmd == null)
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "Unable to find default browser");
                    this.Log().Error(message);

                    return LaunchResult.LaunchError;
                }

                string fileUriWithAnchor = new Uri(filePath).AbsoluteUri.Replace("%23", "#");

                // A '%1' placeholder marks a command template to run through the interpreter;
                // without one, the value is taken to name the browser executable.
                if (cmd.Contains("%1"))
                {
                    // The caret keeps the command interpreter from treating '&' in the URI as a
                    // command separator. The quoted placeholder is replaced first so that it
                    // leaves no surrounding quotes, and then any bare '%1' is replaced.
                    string escapedFileUri = fileUriWithAnchor.Replace("&", "^&");
                    cmd = cmd.Replace("\"%1\"", escapedFileUri);
                    cmd = cmd.Replace("%1", escapedFileUri);

                    string cmdPath = processLauncher.GetCmdProcessPath();
                    if (cmdPath == null)
                    {
                        string message = string.Format(CultureInfo.InvariantCulture, "Unable to open command line interpreter");
                        this.Log().Error(message);
                        return LaunchResult.LaunchError;
                    }

                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = cmdPath,
                        Arguments = "/c " + cmd,
                        UseShellExecute = true

                    };

                    processLauncher.Start(startInfo);

                    this.Log().Debug("Help process launched: " + cmd);
                }
                else // If we already have exe not cmd
                {
                    // Starts the executable directly, so the URI is passed without caret escaping.
                    string exePath = GetExePath(cmd);
                    if (exePath == null)
                    {
                        string message = string.Format(CultureInfo.InvariantCulture, "Unable to find default browser executable file");
                        this.Log().Error(message);

                        return LaunchResult.LaunchError;
                    }

                    processLauncher.Start(exePath, fileUriWithAnchor);
                }
            }
            catch (Win32Exception ex)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Unable to open the file '{0}' with the associated application",
                    fileNameWithExtension);
                this.Log().Error(message, ex);

                return LaunchResult.LaunchError;
            }

            return LaunchResult.Ok;
        }

        /// <summary>
        /// Strips every double quote and, unless the result already ends in '.exe', cuts it just
        /// after the last '.exe' (case-insensitive): "C:\Apps\browser.exe" -nohome becomes
        /// C:\Apps\browser.exe.
        /// </summary>
        private static string GetExePath(string cmd)
        {
            string path = cmd.Replace("\"", "");
            if (!path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(0, path.LastIndexOf(".exe", StringComparison.OrdinalIgnoreCase) + ".exe".Length);
            }

            return path;
        }

        /// <summary>
        /// Returns the raw open-command string, or null. The per-user http UserChoice ProgId takes
        /// precedence; for one specific ProgId, the IE.HTTP command is tried first, and if it is
        /// empty the ProgId's own shell\open\command is read. Without a UserChoice, the http class
        /// command is used.
        /// </summary>
        private string GetDefaultBrowserCmd()
        {
            string userChoice = registryAccess.GetRegistryValue(RegistryScope.CurrentUser,
                @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice",
                "ProgId");

            if (userChoice != null)
            {
                // UWP/Edge
                if (userChoice == "AppXq0fevzme2pys62n3e0fbqa7peapykr8v")
                {
                    string cmd = registryAccess.GetRegistryValue(RegistryScope.ClassesRoot, @"IE.HTTP\shell\open\command", null);
                    if (!string.IsNullOrEmpty(cmd))
                    {
                        return cmd;
                    }
                }

                // Browser not covered by previous UserChoice logic
                string command = userChoice + @"\shell\open\command";
                return registryAccess.GetRegistryValue(RegistryScope.ClassesRoot, command, null);
            }

            return registryAccess.GetRegistryValue(RegistryScope.ClassesRoot, @"http\shell\open\command", null);
        }
    }
}
