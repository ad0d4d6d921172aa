/*
 * Holds a module's name, path and command-line argument, and implements IOasModule with fixed
 * answers: not a REM module, no REM protocol, index 0 and no save-dialog handling.
 */
#region Usings

#region Office usings

using Galmeria.Office.DataProvider;

#endregion

#endregion

namespace Galmeria.Office.Standalone
{
    public class StandaloneModule : Galmeria.Office.DataProvider.IOasModule
    {
        public string Path { get; private set; }

        public string CommandLineArgument { get; private set; }

        #region Constructor

        public StandaloneModule(string name, string path, 
            string commandLineArgument)
        {
            // The three values are set once here because their setters are private.
            ModuleName = name;
            Path = path;
            CommandLineArgument = commandLineArgument;
        }

        #endregion

        #region IOasModule implementation

        /// <summary>
        /// Get-only and never assigned in the constructor, so it always reports false.
        /// </summary>
        public bool IsActive { get; }

        public bool IsRemModule { get { return false; } }

        public bool IsRemProtocolSupported { get { return false; } }

        public int ModuleIndex { get { return 0; } }

        public string ModuleName { get; private set; }

        public bool IsSaveDialogHandledByModule { get { return false; } }

        // A standalone module runs without an office host, so there is nobody to ask to activate,
        // close or store; the requests have no effect.
        public void RequestActivateModule()
        {
        }

        public void RequestCloseModule()
        {
        }

        public void RequestStoreData()
        {
        }

        #endregion
    }
}
