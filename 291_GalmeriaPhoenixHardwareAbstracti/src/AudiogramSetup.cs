/*
 * Holds three Spectrum curves, Ac, Bc and Ucl, which ToString writes in that order through Append.
 */
using System.Runtime.Serialization;
using static System.FormattableString;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public class AudiogramSetup
    {
        [DataMember] public Spectrum Ac { get; set; }
        [DataMember] public Spectrum Bc { get; set; }
        [DataMember] public Spectrum Ucl { get; set; }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            Append("AC", Ac, sb);
            Append("BC", Bc, sb);
            Append("UCL", Ucl, sb);
            return sb.ToString();
        }

        private static void Append(string id, Spectrum audiogram, System.Text.StringBuilder sb)
        {
            // A null curve, null Frequencies or zero frequencies all print the not-defined text
            // instead of throwing.
            if (audiogram == null || audiogram.Frequencies == null || audiogram.Frequencies.Length == 0)
            {
                sb.Append(Invariant($"{id} audiogram not defined. "));
                return;
            }

            sb.Append(Invariant($"{id} audiogram values:"));
            // Values is read at each Frequencies index, so it needs at least as many entries;
            // frequencies {250, 500} with values {20, 35} append "(250,20), (500,35), ".
            for (var i = 0; i < audiogram.Frequencies.Length; i++)
                sb.Append(Invariant($"({audiogram.Frequencies[i]},{audiogram.Values[i]}), "));
        }
    }
}
