/*
 * Creates a server, then services on that server, then characteristics on a service, each step
 * taking the objects from the step before.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface IGattFactory
	{
		IGattServer CreateServer();
		IGattService CreateService(IGattServer server, string guid, bool isPrimary);
		IGattCharacteristic CreateCharacteristic(IGattServer server, IGattService service, string uid, CharacteristicProperties properties, AttributePermissions permissions);
	}
}
