/*
 * Per-side RECD inputs held in SetupConfiguration: a RECD, a Spectrum and a setup description as
 * text.
 */
using System.Runtime.Serialization;
// ReSharper disable UnusedAutoPropertyAccessor.Global

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public class RECDSetup
    {        
        [DataMember] public RECD VerifitMeausuredRECD { get; set; }
        [DataMember] public Spectrum FittingApplicationRECDData { get; set; }
        [DataMember] public string FittingApplicationRECDMeasurementSetup { get; set; }
    }
}
