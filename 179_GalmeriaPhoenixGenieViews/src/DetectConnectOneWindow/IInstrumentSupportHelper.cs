/*
 * Decides from an instrument's data whether that instrument is supported in the current mode.
 */
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    public interface IInstrumentSupportHelper
    {
        bool IsInstrumentSupportedInCurrentMode(IInstrumentData instrumentData);
    }
}
