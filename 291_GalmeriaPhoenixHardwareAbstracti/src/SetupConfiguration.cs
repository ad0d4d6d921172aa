/*
 * Client and fitting details sent inside DeviceConfiguration: age, per-side audiogram, RECD
 * inputs, instrument style, vent diameter and earpiece, plus supported levels and MPO targets and
 * text settings for transducer and audiometry. ToString gives a one-line summary of a subset of
 * these.
 */
using static System.FormattableString;
using System.Runtime.Serialization;
// ReSharper disable UnusedAutoPropertyAccessor.Global

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class SetupConfiguration
    {
        [DataMember] public int ClientAgeInMonths { get; set; }
        [DataMember] public Sideable<AudiogramSetup> ClientAudiogram { get; set; }
        [DataMember] public Sideable<RECDSetup> RECDSetup { get; set; }
        [DataMember] public string Transducer { get; set; }
        [DataMember] public string AudiometryMethod { get; set; }
        [DataMember] public string AudiometryUnit { get; set; }
        [DataMember] public string LanguageTonality { get; set; }
        [DataMember] public Sideable<string> InstrumentStyle { get; set; }
        [DataMember] public LevelId[] SupportedLevels { get; set; }
        [DataMember] public RationaleId[] SupportedMpoTargets { get; set; }
        [DataMember] public Spectrum AbrCorrections { get; set; }
        [DataMember] public Sideable<double> EquivalentVentDiameter { get; set; }
        [DataMember] public Sideable<string> Earpiece { get; set; }
        [DataMember] public Sideable<string> EarpieceType { get; set; }

        public override string ToString()
        {
            // string.Create with InvariantCulture formats the numbers without culture; a null
            // Sideable prints as empty text, so a null ClientAudiogram gives "[ClientAudiogram
            // left : ]", and each AudiogramSetup side adds its own ToString. RECDSetup, the
            // arrays, vent diameter and earpieces are left out.
            return string.Create(System.Globalization.CultureInfo.InvariantCulture,
                $"SetupConfiguration: [{nameof(AudiometryUnit)}: {AudiometryUnit}], [{nameof(AudiometryMethod)}: {AudiometryMethod}], " +
                $"[{nameof(Transducer)} : {Transducer}], [{nameof(LanguageTonality)}: {LanguageTonality}], [{nameof(ClientAgeInMonths)}: {ClientAgeInMonths}], " +
                $"[{nameof(AbrCorrections)}: {AbrCorrections}] , [{nameof(ClientAudiogram)} left : {ClientAudiogram?.Left}], " +
                $"[{nameof(ClientAudiogram)} right : {ClientAudiogram?.Right}], [{nameof(InstrumentStyle)} left: {InstrumentStyle?.Left}], " +
                $"[{nameof(InstrumentStyle)} right: {InstrumentStyle?.Right}]");
        }
    }
}
