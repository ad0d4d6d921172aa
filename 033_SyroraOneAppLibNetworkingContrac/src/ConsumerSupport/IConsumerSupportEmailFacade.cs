/*
 * Asynchronous checks for consumer-support and encrypted-attachment availability, plus retrieval
 * of the support email as a ConsumerSupportFacadeParameter.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.Contracts.ConsumerSupport;

public interface IConsumerSupportEmailFacade
{
    Task<bool> CheckIfConsumerSupportIsAvailable();

    Task<ConsumerSupportFacadeParameter> GetConsumerSupportEmail();

    Task<bool> CheckIfEncryptedAttachmentIsAvailable();
}
