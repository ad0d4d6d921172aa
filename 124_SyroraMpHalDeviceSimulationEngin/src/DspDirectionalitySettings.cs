using System.Collections.Generic;
using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Directionality stage combining control path, directed gain and fixed beamformer.
    /// </summary>
    [DataContract]
    public class DspDirectionalitySettings : Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        /// <summary>
        /// control path settings
        /// </summary>
        [DataMember]
        public CtrlPathSettings Dirpath { get; set; }


        /// <summary>
        /// directed gain settings
        /// </summary>
        [DataMember]
        public DirGainSettings Dirgain { get; set; }

        /// <summary>
        /// a fixed beamformer for each of the 21 frequency bands, complex valued (4 -element column vector in each band).
        /// </summary>
        [DataMember]
        public IDictionary<string, Complex[]> FixedBeamformer { get; set; }
    }
}
