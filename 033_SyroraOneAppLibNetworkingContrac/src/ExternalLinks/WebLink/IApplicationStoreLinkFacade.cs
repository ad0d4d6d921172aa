/*
 * Opens the application's store link asynchronously; the task returns no value.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;

public interface IApplicationStoreLinkFacade
{
    Task OpenStoreAppLink();
}
