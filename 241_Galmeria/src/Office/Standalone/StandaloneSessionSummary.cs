/*
 * Data holder for a standalone session summary: ids, creation date, module id, and instrument and
 * remote control details.
 */
#region Usings

#region System usings

#region Microsoft

using Microsoft.Win32;

#endregion

#region Other

using System.Xml.XPath;

#endregion

#endregion

#region Office usings

using Galmeria.Office.DataProvider;
using Galmeria.Office.Standalone;
using System;

#endregion

#endregion

namespace Galmeria.Office.Standalone
{
    internal class StandaloneSessionSummary : IStandaloneSessionSummary
    {
        public StandaloneSessionSummary()
        {
            // Both Sideable containers are created here and their setters are private, so callers
            // fill them in place and never find them null.
            InstrumentName = new Sideable<string>();
            InstrumentSerialNumber = new Sideable<string>();
        }

        public int Id { get; set; }

        public int ClientId { get; set; }

        public DateTime CreationDate { get; set; }

        public int ModuleId { get; set; }

        public Sideable<string> InstrumentName { get; private set; }

        public Sideable<string> InstrumentSerialNumber { get; private set; }
        
        public string RemoteControlName { get; set; }

        public string RemoteControlSerialNumber { get; set; }
    }
}
