/*
 * Session-stored holder of per-side ClientRECDData, starting as an empty Sideable. Copy puts the
 * same Sideable instance into the new holder.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;

[SessionDataContract]
public class VerifitTemporaryClientRECDData : IGenericDataObject
{
    public const string Name = "VerifitTemporaryClientRECDData";

    public IGenericDataObject Copy()
    {
        return new VerifitTemporaryClientRECDData
        {
            ClientRECDData = this.ClientRECDData
        };
    }

    public Sideable<ClientRECDData> ClientRECDData { get; set; } = new ();
}
