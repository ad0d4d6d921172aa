using System.Collections.Generic;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

/// <summary>
/// Indicates that the user has denied the app the
/// Bluetooth permission that is required to scan or connect to HIs.
/// </summary>
public sealed class NoBluetoothPermissionMessage : AppMessage
{
    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.NoBluetoothPermission;

    /// <inherit-doc/>
    protected override IEnumerable<object?> EqualityComponents => DefaultEqualityComponents;
}
