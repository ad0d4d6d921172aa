using System.Threading.Tasks;

namespace Syrora.OneApp.Module.AboutTheApp.Core.AppInfo;

/// <summary>
/// Defines the <see cref="IAboutTheAppFlow" />
/// </summary>
public interface IAboutTheAppFlow
{
    /// <summary>
    /// The GoBackAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    Task GoBackAsync();

    /// <summary>
    /// The ShowOpenSourceSoftwareView.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    Task ShowOpenSourceSoftwareView();

    /// <summary>
    /// The NotifyServiceUnavailableAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    Task NotifyServiceUnavailableAsync();

    /// <summary>
    /// The NotifyNoInternetAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    Task NotifyNoInternetAsync();
}
