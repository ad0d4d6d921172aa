/*
 * Single exit of the update-app screen: going back asynchronously.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Update;

public interface IUpdateAppFlow
{
    Task GoBackAsync();
}
