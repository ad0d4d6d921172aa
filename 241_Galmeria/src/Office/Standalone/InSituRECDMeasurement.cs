/*
 * Plain data holder for one in-situ RECD measurement row, filled by InSituRECDMeasurementDao with
 * decompressed Data.
 */
using System;

namespace Galmeria.Office.Standalone
{
    internal class InSituRECDMeasurement : IInSituRECDMeasurement
    {
        public int Id { get; set; }

        public string Data { get; set; }

        public DateTime DateCreated { get; set; }

        public string Description { get; set; }

        public int? DataFormatVersion { get; set; }
    }
}
