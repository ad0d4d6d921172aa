using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// This class provides an implementation of the IRealEarMeasurement.
    /// </summary>
    /// <preliminary />
    public class RealEarMeasurement : IRealEarMeasurement
    {
        /// <summary>
        /// Creates a new instance of RealEarMeasurement.
        /// </summary>
        public RealEarMeasurement()
        {
            // Local time is used, not UTC.
            CreationDate = DateTime.Now;
            // Zero is the value the constructor gives when no equipment has been set.
            ModuleId = 0;
            // Both spectra start as empty instances rather than null.
            RECD = new Spectrum();
            REUR = new Spectrum();
        }

        #region IRealEarMeasurement Members

        /// <summary>
        /// Gets or sets the creation date of the measurement.
        /// </summary>
        /// <value>The creation date.</value>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the id of the measurement equipment.
        /// </summary>
        /// <value>The ISO-identification code of HI-manufacturers.</value>
        public int ModuleId { get; set; }

        /// <summary>
        /// Gets or sets the Real Ear Calculated Difference.
        /// </summary>
        /// <value>The RECD spectrum.</value>
        public ISpectrum RECD { get; set; }

        /// <summary>
        /// Gets or sets the Real Ear Unaided Response.
        /// </summary>
        /// <value>The REUR spectrum.</value>
        public ISpectrum REUR { get; set; }

        #endregion

        #region IDeepCloneable Members

        /// <summary>
        /// This method performs a deep copy of the object. I.e. it creates a memberwise copy of the class and for member which are refrence types
        /// this method will call the IDeepCloneable.
        /// </summary>
        public IRealEarMeasurement Clone()
        {
            // MemberwiseClone copies CreationDate and ModuleId; the spectra are then replaced so
            // the copy does not share them with the original.
            var rem = (RealEarMeasurement)MemberwiseClone();
            rem.RECD = RECD != null ? RECD.Clone() : null;
            rem.REUR = REUR != null ? REUR.Clone() : null;
            return rem;
        }
        #endregion
    }
}
