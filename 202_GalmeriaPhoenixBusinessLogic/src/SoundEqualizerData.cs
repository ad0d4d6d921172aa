/*
 * Holds the sound equalizer settings of one program slot, serialized as a data contract, and
 * provides a Copy method that produces an independent instance.
 */
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Low, Service = "Godzilla")]
    [DataContract]
    [SessionDataContract]
    public class SoundEqualizerData
    {
        [DataDictionary(ValidFrom = "23.2")]
        [DataMember(Order = 10)]
        public ProgramSlot Program { get; set; }

        [DataDictionary(ValidFrom = "23.2")]
        [DataMember(Order = 20)]
        public Rationale Rationale { get; set; }

        [DataDictionary(ValidFrom = "23.2")]
        [DataMember(Order = 30)]
        public ProgramTemplate ProgramTemplate { get; set; }

        [DataDictionary(ValidFrom = "23.2")]
        [DataMember(Order = 40)]
        public int[] Values { get; set; }

        [DataDictionary(ValidFrom = "23.2")]
        [DataMember(Order = 50)]
        public bool IsEqualizerAvailable { get; set; }

        public SoundEqualizerData Copy()
        {
            // Rationale and ProgramTemplate go through their own Copy, and Program is assigned as
            // is. Select followed by ToArray builds a new int array, so writing to the copy's
            // Values leaves the source untouched; a null Values stays null.
            return new SoundEqualizerData
            {
                Program = Program,
                ProgramTemplate = ProgramTemplate?.Copy(),
                Rationale = Rationale?.Copy(),
                Values = Values?.Select(x => x).ToArray(),
                IsEqualizerAvailable = IsEqualizerAvailable
            };
        }
    }
}
