/*
 * One module known to the office system: active and REM flags, index and name, a save-dialog flag,
 * and requests to activate, close or store data.
 */
namespace Galmeria.Office.DataProvider
{
    public interface IOasModule
    {
        bool IsActive { get; }
        
        bool IsRemModule { get; }
        bool IsRemProtocolSupported { get; }

        int ModuleIndex { get; }
        
        string ModuleName { get; }

        bool IsSaveDialogHandledByModule { get; }

        void RequestActivateModule();

        void RequestCloseModule();

        void RequestStoreData();
    }
}
