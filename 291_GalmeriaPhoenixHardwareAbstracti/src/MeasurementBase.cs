/*
 * Shared fields of a measured curve: side, input level, slot, three spectra and optional aided and
 * unaided SII. The copy constructor takes value fields over and runs each spectrum through its own
 * Copy, and Copy goes through the virtual CopyInternal so subclasses return copies of their own
 * type.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class MeasurementBase    {
        /// <summary>
        /// source must not be null, since its fields are read straight away; null spectra stay
        /// null.
        /// </summary>
        public MeasurementBase(MeasurementBase source)                
        {
            InputLevel = source.InputLevel;
            Ltass=source.Ltass?.Copy();
            Percentile30=source.Percentile30?.Copy();
            Percentile99=source.Percentile99?.Copy();
            Side=source.Side;
            Slot =source.Slot;
            AidedSii =source.AidedSii;
            UnaidedSii =source.UnaidedSii;
        }

        public MeasurementBase()
        {
            //constructor required for wcf serialization
        }

        [DataMember]
        public StrictSide Side { get; set; }

        [DataMember]
        public LevelId InputLevel { get; set; }

        [DataMember]
        public int Slot { get; set; }

        [DataMember]
        public Spectrum Ltass { get; set; }

        [DataMember]
        public Spectrum Percentile30 { get; set; }

        [DataMember]
        public Spectrum Percentile99 { get; set; }

        [DataMember]
        public double? AidedSii { get; set; }

        [DataMember]
        public double? UnaidedSii { get; set; }        
        
        /// <summary>
        /// Calling this on a MeasurementOutput yields a MeasurementOutput, since CopyInternal is
        /// overridden there.
        /// </summary>
        public MeasurementBase Copy() => CopyInternal();

        protected virtual MeasurementBase CopyInternal() => new(this);
    }
}
