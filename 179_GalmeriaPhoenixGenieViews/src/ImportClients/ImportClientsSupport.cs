using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ImportClients
{
    /// <summary>
    /// The open file dialog of the client import (ImportClientsViewModel asks for the file to import through it).
    /// </summary>
    [Export(typeof(IImportClientsSupport), IsSingleton = true)]
    public class ImportClientsSupport : ImportClientSupportBase
    {
        [ImportingConstructor]
        public ImportClientsSupport(Lazy<IPreferenceManager> preferenceManager, Lazy<IPhoenixStringResolver> phoenixStringResolver)
            : base(preferenceManager, phoenixStringResolver)
        {
        }

        protected override string GetPreferenceCategory()
        {
            return "DataSettings";
        }
    }
}
