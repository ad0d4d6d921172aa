/*
 * Single exit of the something-went-wrong screen: closing it asynchronously.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.SomethingWentWrong;

public interface ISomethingWentWrongFlow
{
    Task CloseAsync();
}
