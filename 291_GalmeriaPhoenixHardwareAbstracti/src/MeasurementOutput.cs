/*
 * Measured curve with the base fields plus the Ucl, Ac, Target, SplThreshold and SplUcl spectra;
 * its copy constructor adds these five to the base copy, each through its own Copy so null stays
 * null.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class MeasurementOutput : MeasurementBase
    {
        public MeasurementOutput() { }
        
        public MeasurementOutput(MeasurementOutput source) : base(source)
        {            
            Target=source.Target?.Copy();
            Ucl=source.Ucl?.Copy();
            Ac=source.Ac?.Copy();
            SplThreshold=source.SplThreshold?.Copy();
            SplUcl=source.SplUcl?.Copy();
        }
        
        [DataMember]
        public Spectrum Ucl { get; set; }
        [DataMember]
        public Spectrum Ac { get; set; }

        [DataMember]
        public Spectrum Target { get; set; }

        [DataMember]
        public Spectrum SplThreshold { get; set;  }

        [DataMember]
        public Spectrum SplUcl { get; set;  }

        /// <summary>
        /// Hides the base Copy to return MeasurementOutput; the cast holds because the override
        /// below builds a MeasurementOutput, and Copy called through a MeasurementBase reference
        /// reaches it too.
        /// </summary>
        public new MeasurementOutput Copy() => (MeasurementOutput)CopyInternal();
        protected override MeasurementBase CopyInternal() => new MeasurementOutput(this);
    }
}
