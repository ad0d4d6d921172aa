/*
 * Plain data holder for one instrument logging row, filled by InstrumentLoggingDAO with
 * decompressed Data.
 */
using System;

namespace Galmeria.Office.Standalone
{
    internal class InstrumentLogging : IInstrumentLogging
    {
        public int Id { get; set; }

        public string Data { get; set; }

        public DateTime DateCreated { get; set; }

        public string Description { get; set; }

        public int? DataFormatVersion { get; set; }
    }
}
