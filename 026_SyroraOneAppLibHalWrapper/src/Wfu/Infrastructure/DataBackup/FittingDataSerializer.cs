/*
 * Converts DeviceData to and from XML text with a DataContractSerializer, passing UTF-8 bytes
 * through a memory stream. Serialize and Deserialize share one serializer built for DeviceData.
 */
using System.Runtime.Serialization;
using System.Text;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.DataBackup;

internal sealed class FittingDataSerializer : IFittingDataSerializer
{
    private readonly DataContractSerializer _contractSerializer;

    public FittingDataSerializer()
    {
        _contractSerializer = new DataContractSerializer( typeof( DeviceData ) );
    }

    public string Serialize( DeviceData deviceData )
    {
        using MemoryStream coverStream = new MemoryStream();
        _contractSerializer.WriteObject( coverStream, deviceData );

        byte[] data = coverStream.ToArray();
        // The bytes written by WriteObject are decoded as UTF-8, and Deserialize encodes them back
        // the same way.
        return Encoding.UTF8.GetString( data, 0, data.Length );
    }

    public DeviceData? Deserialize( string serializedDeviceData )
    {
        using MemoryStream memStream = new MemoryStream( Encoding.UTF8.GetBytes( serializedDeviceData ) );
        // ReadObject's result is cast to DeviceData, so content of another type throws instead of
        // returning null.
        DeviceData? deviceData = ( DeviceData? )_contractSerializer.ReadObject( memStream );
        return deviceData;
    }
}
