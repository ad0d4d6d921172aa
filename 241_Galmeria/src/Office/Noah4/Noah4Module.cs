/*
 * Holds a module's name and index for the IOasModule interface. Only ModuleName and ModuleIndex
 * are assigned, so the four boolean flags always read false.
 */
using System;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.Noah4
{

    public class Noah4Module : IOasModule
    {

        public bool IsActive
        {
            get;
        }

        public bool IsRemModule
        {
            get;
        }

        public bool IsRemProtocolSupported
        {
            get;
        }

        public int ModuleIndex
        {
            get;
        }

        public string ModuleName
        {
            get;
        }

        public bool IsSaveDialogHandledByModule
        {
            get;
        }

        public Noah4Module(string moduleName, int moduleId)
        {
            ModuleName = moduleName;
            // moduleId is stored unchanged as ModuleIndex.
            ModuleIndex = moduleId;
        }

        public void RequestActivateModule()
        {
            throw new NotImplementedException();
        }

        public void RequestCloseModule()
        {
            throw new NotImplementedException();
        }

        public void RequestStoreData()
        {
            throw new NotImplementedException();
        }
    }
}
