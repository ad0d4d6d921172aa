/*
 * Adds to the permission facade the two actions the permission screens call: ask or open settings,
 * and leave.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.NoBluetoothPermission;

public interface INoBluetoothPermissionFlow : INoBluetoothPermissionFacade
{
    Task RequestPermissionOrOpenSettingsAsync();

    Task GoBackAsync();
}
