using System.Threading.Tasks;

namespace Syrora.OneApp.Module.AboutTheApp.Core.Notifications;

/// <summary>
/// Defines the <see cref="INotificationManagementFlow" />.
/// </summary>
public interface INotificationManagementFlow
{
    /// <summary>
    /// The GoBackAsync.
    /// </summary>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    Task GoBackAsync();
}
