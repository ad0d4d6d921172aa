namespace Galmeria.Phoenix.BusinessLogic.DeviceSimulation
{
    /// <summary>
    /// Spectrum represented in a polar form.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class PolarSpectrum
    {
        /// <summary>
        /// Gets or sets the frequency corresponding to the  <see cref="Magnitude"/> and <see cref="Phase"/> values.
        /// </summary>
        /// <value>
        /// The Hz frequencies.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public double[] Frequencies { get; set; }

        /// <summary>
        /// Gets or sets the magnitudes corresponding to the <see cref="Frequencies"/>.
        /// </summary>
        /// <value>
        /// The magnitudes.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public double[] Magnitude { get; set; }

        /// <summary>
        /// Gets or sets the phase angles (phi) corresponding to the <see cref="Frequencies"/>, <see cref="Magnitude"/>.
        /// </summary>
        /// <value>
        /// The phase.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public double[] Phase { get; set; }
    }


    /// <summary>
    /// Spectrum represented in a tuple-of-coordinates form.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class Inlets
    {
        /// <summary>
        /// Gets or sets the frontal inlet.
        /// </summary>
        /// <value>
        /// The front.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public PolarSpectrum Front { get; set; }

        /// <summary>
        /// Gets or sets the rear inlet.
        /// </summary>
        /// <value>
        /// The rear.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public PolarSpectrum Rear { get; set; }
    }
}
