/*
 * Exposes the locally selected communication medium and offers a method to select a medium.
 */
namespace Galmeria.Phoenix.CommonUI.Support.CommunicationDevices
{
    public interface ILocalSelectedCommunicationDeviceProvider
    {
        CommunicationMediumData LocalSelectedCommunicationDevice { get; }
        void SelectCommunicationDevice(CommunicationMediumData communicationDevice);
    }
}
