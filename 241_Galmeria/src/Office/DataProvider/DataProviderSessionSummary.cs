/*
 * Holds the summary of one session and copies it on request. Clone copies the plain fields and the
 * session id reference, clones the remote control summary when there is one, and clones each
 * side's selected instrument through that instrument's own Clone method.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// The summary of one fitting session as a data provider reads or creates it.
    /// </summary>
    public class DataProviderSessionSummary : IDataProviderSessionSummary
    {
        /// <summary>
        /// This container is created with the object and never replaced, so SelectedInstruments
        /// always hands out the same instance, and callers fill it side by side through its
        /// indexer.
        /// </summary>
        private Sideable<IInstrumentSummary> selectedInstruments = new Sideable<IInstrumentSummary>();

        public int ModuleId { get; set; }

        public DateTime CreationDate { get; set; }

        public string Description { get; set; }

        public ISessionId SessionId { get; set; }

        public ISideable<IInstrumentSummary> SelectedInstruments
        {
            get { return selectedInstruments; }
        }

        public IExternalDeviceSummary RemoteControlSummary { get; set; }

        public IDataProviderSessionSummary Clone()
        {
            var clone = new DataProviderSessionSummary
            {
                ModuleId = ModuleId,
                CreationDate = CreationDate,
                Description = Description,
                SessionId = SessionId,
                RemoteControlSummary = RemoteControlSummary == null ? null : RemoteControlSummary.Clone()
            };
            // Only sides that hold an instrument are copied. An empty side keeps whatever the new
            // container holds by default, so no null is cloned.
            foreach (StrictSide side in StrictSide.Sides)
            {
                if (selectedInstruments[side] != null)
                {
                    clone.selectedInstruments[side] = selectedInstruments[side].Clone();
                }
            }

            return clone;
        }
    }
}
