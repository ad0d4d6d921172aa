/*
 * Session-stored holder for print data. Copy duplicates it through its own Copy and keeps null as
 * null.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;

[SessionDataContract]
public class VerifitTemporaryPrintData : IGenericDataObject
{
    public const string Name = "VerifitTemporaryPrintData";

    public VerifitPrintData PrintData { get; set; }

    public IGenericDataObject Copy()
    {
        return new VerifitTemporaryPrintData
        {
            PrintData = this.PrintData?.Copy()
        };
    }
}
