/*
 * Reads and writes a single UTF-8 XML preferences file whose path is resolved once, on first use.
 * The path comes from the CommonApplicationData app setting, or else from the folder of the
 * assembly that holds LocalMachinePreferenceStorage. Both public methods share that cached path
 * and the same error handling: exclusive-access IO errors are swallowed, other IO errors are
 * logged and rethrown, and any other exception is logged and swallowed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using ConfigurationManager = System.Configuration.ConfigurationManager;

namespace Galmeria.Phoenix.CommonUI.Preferences
{
    /// <summary>
    /// Exported as a singleton, so every importer shares one instance and therefore one cached
    /// path.
    /// </summary>
    [Export(typeof(IPreferenceFileSystem), IsSingleton = true)]
    public sealed class PreferenceFileSystem : IPreferenceFileSystem, ILoggable
    {
        #region Constants 
        private const string PreferenceCoreFileName = "UserPreferences.xml";
        #endregion

        #region Fields
        /// <summary>
        /// Filled by GetPreferencesFileName on the first read of Value; a null result from a failed
        /// lookup is cached too, so the folder is never looked up again for this instance.
        /// </summary>
        private readonly Lazy<string> preferencesFileName;
        #endregion

        #region Public Properties
        public ILogging Logging { get; private set; }
        #endregion

        #region Constructors
        [ImportingConstructor]
        public PreferenceFileSystem([Instance(IsOptional = true)] ILogging<PreferenceFileSystem> logging = null)
        {
            Logging = logging;
            // Deferring the lookup keeps configuration and disk access out of construction.
            preferencesFileName = new Lazy<string>(GetPreferencesFileName);
        }
        #endregion

        #region Public Functions
        public string ReadPreferencesXmlContent()
        {
            try
            {
                // With a null path (failed lookup), File.Exists returns false, so this returns
                // null just as it does for a missing file.
                if (!File.Exists(preferencesFileName.Value))
                {
                    return null;
                }

                return File.ReadAllText(preferencesFileName.Value, Encoding.UTF8);
            }
            catch (IOException ex)
            {
                // Ignore any exclusive file access violations.
                int errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                // The mask keeps the low 16 bits of the HRESULT, which hold the Win32 error code;
                // codes 32 and 33 skip logging and fall through to return null.
                if (errorCode != 32 && errorCode != 33)
                {
                    LogException("Unable to read the preference file '" + preferencesFileName.Value + "'", ex);
                    throw;
                }
            }
            catch (Exception ex)
            {
                LogException("Unable to read the preference file '" + preferencesFileName.Value + "'", ex);
            }

            // Reached only after a swallowed exception, so callers cannot tell an unreadable file
            // from a missing one.
            return null;
        }

        public void WritePreferencesXmlContent(string content)
        {
            try
            {
                // Replaces the whole file or creates it; a null path throws ArgumentNullException,
                // which the general handler below logs and swallows.
                File.WriteAllText(preferencesFileName.Value, content, Encoding.UTF8);
            }
            catch (IOException ex)
            {
                // Ignore any exclusive file access violations.
                int errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                // The two ignored codes end the method with no log entry, so the write is dropped
                // silently.
                if (errorCode != 32 && errorCode != 33)
                {
                    LogException("Unable to write the preference file '" + preferencesFileName.Value + "'", ex);
                    throw;
                }
            }
            catch (Exception ex)
            {
                LogException("Unable to write the preference file '" + preferencesFileName.Value + "'", ex);
            }
        }
        #endregion

        #region Non-Public Functions
        private string GetPreferencesFileName()
        {
            try
            {
                string folderName = ConfigurationManager.AppSettings["CommonApplicationData"];

                if (string.IsNullOrEmpty(folderName))
                {
                    // Location is empty for an assembly loaded from bytes, and then the bare file
                    // name resolves against the current working directory.
                    string assemblyName = typeof(LocalMachinePreferenceStorage).Assembly.Location;
                    return string.IsNullOrEmpty(assemblyName)
                        ? PreferenceCoreFileName
                        : Path.Combine(Path.GetDirectoryName(assemblyName), PreferenceCoreFileName);
                }

                // Example: %ProgramData%\App expands to the full folder path, the folder is
                // created if missing, and UserPreferences.xml is appended.
                folderName = Environment.ExpandEnvironmentVariables(folderName);
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(folderName);
                return Path.Combine(folderName, PreferenceCoreFileName);
            }
            catch (Exception ex)
            {
                LogException("Unable to access the folder that contains the local machine's preference file.", ex);
            }

            // A null here makes later reads return null and later writes log an error.
            return null;
        }

        private void LogException(string message, Exception ex)
        {
            this.Log().Error(message, ex);

            // The inner exception gets its own log entry, so its details are kept next to the
            // outer message.
            if (ex.InnerException != null)
            {
                this.Log().Error("Inner Exception", ex.InnerException);
            }
        }
        #endregion
    }
}
