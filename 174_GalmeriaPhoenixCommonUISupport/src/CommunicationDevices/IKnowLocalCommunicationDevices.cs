/*
 * Exposes the array of communication medium entries known locally.
 */
namespace Galmeria.Phoenix.CommonUI.Support.CommunicationDevices
{
    public interface IKnowLocalCommunicationDevices
    {
        CommunicationMediumData[] LocalCommunicationDevices { get; }
    }
}
