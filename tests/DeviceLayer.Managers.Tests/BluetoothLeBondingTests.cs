using System.Collections.Concurrent;
using System.Reflection;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.Bluetooth;

namespace DeviceLayer.Managers.Tests;

public class BluetoothLeBondingTests
{
    /// <summary>Records the calls made on the Bluetooth LE device (no radio here).</summary>
    public class Device : DispatchProxy
    {
        public ConcurrentQueue<string> Calls { get; } = new();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Enqueue(method.Name);
            return method.ReturnType == typeof(Task) ? Task.CompletedTask : null;
        }
    }

    /// <summary>
    /// The options the chip service (connect and reconnect: bonding disabled) and the UTL channel (opening: none) pass
    /// leave the bond as it is; bond and unbond create and remove it.
    /// </summary>
    [Fact]
    public async Task ABluetoothLePortAcceptsTheBondingOptionsItsCallersPass()
    {
        var device = DispatchProxy.Create<IBluetoothLeDevice, Device>();
        var controller = new BluetoothLePortController(null, device, DispatchProxy.Create<IMediumController, Device>());

        foreach (var option in new[] { BondingOption.BondingDisabled, BondingOption.None, BondingOption.Create, BondingOption.Remove })
        {
            await controller.UpdateBondingAsync(option);
        }

        Assert.Equal(new[] { "CreateBondAsync", "RemoveBondAsync" }, ((Device)(object)device).Calls.Where(c => c.EndsWith("BondAsync")));
    }
}
