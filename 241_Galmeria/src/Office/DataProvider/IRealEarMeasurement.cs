/*
 * One real-ear measurement with date and module id, holding RECD and REUR spectra; cloneable.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public interface IRealEarMeasurement
    {
        DateTime CreationDate { get; set; }
        int ModuleId { get; set; }

        ISpectrum RECD { get; set; }
        ISpectrum REUR { get; set; }

        IRealEarMeasurement Clone();
    }
}
