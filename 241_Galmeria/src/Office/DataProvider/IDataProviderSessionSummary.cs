/*
 * Summary of one fitting session: module id, creation date, description, session id, per-side
 * selected instruments and a remote control summary.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public interface IDataProviderSessionSummary
    {
        int ModuleId { get; set; }
        DateTime CreationDate { get; set; }
        string Description { get; set; }

        /// <summary>
        /// SessionId is getter-only while the descriptive fields are settable.
        /// </summary>
        ISessionId SessionId { get; }
        ISideable<IInstrumentSummary> SelectedInstruments { get; }
        IExternalDeviceSummary RemoteControlSummary { get; set; }

        IDataProviderSessionSummary Clone();
    }
}
