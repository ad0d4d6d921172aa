/*
 * Takes platform-specific link data and runs the extracted deep link with the given execution
 * type.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Deeplinks;

public interface IDeepLinkExtractor<in T>
{
    void ExtractAndRun(T platformSpecificData, DeepLinkExecutionType executionType);
}
