using System.Threading.Tasks;

namespace Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport;

/// <summary>
/// Defines the <see cref="IHelpAndSupportFlow" />
/// </summary>
public interface IHelpAndSupportFlow
{
    /// <summary>
    /// The GoBackAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    Task GoBackAsync();

    /// <summary>
    /// The GoToConsumerSupport.
    /// </summary>
    /// <param name="consumerSupportEmail">The consumerSupportEmail<see cref="string"/>.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    Task GoToConsumerSupport(string consumerSupportEmail);

    /// <summary>
    /// The NotifyServiceUnavailable.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    Task NotifyServiceUnavailable();

    /// <summary>
    /// The NotifyNoInternet.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    Task NotifyNoInternet();

    /// <summary>
    /// The GoToTroubleshooting.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    Task GoToTroubleshooting();
}
