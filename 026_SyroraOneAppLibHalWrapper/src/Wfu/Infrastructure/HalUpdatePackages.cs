/*
 * Read-only dictionary of combined update packages keyed by string. It wraps the given dictionary
 * without copying, so later changes to that dictionary show through.
 */
using System.Collections.ObjectModel;
using Syrora.MpHal.DeviceUpdateManager;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure;

/// <inheritdoc />
public sealed class HalUpdatePackages : ReadOnlyDictionary<string, CombinedUpdatePackage>
{
    public HalUpdatePackages(IDictionary<string, CombinedUpdatePackage> dictionary) : base(dictionary)
    {
    }
}
