/*
 * Flow a popup calls to dismiss itself, awaited as a task.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Popups.Infrastructure;

public interface IPopupDismissingFlow
{
    Task DismissAsync();
}
