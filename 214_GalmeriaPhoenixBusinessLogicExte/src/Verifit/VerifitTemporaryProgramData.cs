/*
 * Session-stored set of three gain matrices: initial, adjusted and before measurement, each null
 * until assigned. Copy builds a new holder and calls Copy on every matrix that is not null.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;

[SessionDataContract]
public class VerifitTemporaryProgramData : IGenericDataObject
{
    public const string Name = "VerifitTemporaryProgramData";

    public MatrixDoubleProdRegs InitialGain { get; set; } = null;

    public MatrixDoubleProdRegs AdjustedGain { get; set; }

    public MatrixDoubleProdRegs GainBeforeMeasurement { get; set; } = null;

    public IGenericDataObject Copy()
    {
        return new VerifitTemporaryProgramData
        {
            InitialGain = this.InitialGain?.Copy(),
            AdjustedGain = this.AdjustedGain?.Copy(),
            GainBeforeMeasurement = this.GainBeforeMeasurement?.Copy()
        };
    }
}
