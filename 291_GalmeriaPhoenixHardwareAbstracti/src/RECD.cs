/*
 * A RECD curve with its source, earpiece and type as text; GetMeasuredRecd returns one per side,
 * and DeviceSetup holds one per side.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class RECD
    {
        [DataMember]
        public string Source { get; set; }
        [DataMember]
        public Spectrum Spectrum { get; set; }
        [DataMember]
        public string Earpiece { get; set; }
        [DataMember]
        public string RecdType { get; set; }

        /// <summary>
        /// Text fields are shared, strings being immutable; Spectrum goes through its own Copy, and
        /// null stays null.
        /// </summary>
        public RECD Copy()
        {
            return new RECD
            {
                Source = Source,
                Spectrum = Spectrum?.Copy(),
                Earpiece= Earpiece,
                RecdType= RecdType
            };
        }
    }
}
