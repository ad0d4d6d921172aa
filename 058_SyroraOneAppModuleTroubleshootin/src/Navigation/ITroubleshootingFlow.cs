using System.Threading.Tasks;
using Syrora.OneApp.Module.Contracts.Troubleshooting;

namespace Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

public interface ITroubleshootingFlow : ITroubleshootingFacade
{
    Task GoBackToAsync();
}
