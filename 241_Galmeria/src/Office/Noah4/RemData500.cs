using System;
using System.Collections.Generic;

namespace Galmeria.Office.Noah4
{
    /// <summary>
    /// Noah real-ear measurement data in format 500. The layout of this format is not available,
    /// so the data is refused.
    /// </summary>
    internal sealed class RemData500
    {
        public RemData500(byte[] publicData)
        {
            throw new NotSupportedException("Noah REM data format 500 can not be read.");
        }

        public bool HasValidRECDData { get; }

        public IEnumerable<MeasurementPoint> RECDData { get; }

        public bool HasValidREURData { get; }

        public IEnumerable<MeasurementPoint> REURData { get; }
    }
}
