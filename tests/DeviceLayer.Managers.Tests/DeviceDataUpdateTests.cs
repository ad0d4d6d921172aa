using System.Security.Cryptography;
using System.Text.Json;
using Syrora.MpHal.DeviceUpdateManager;
using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class DeviceDataUpdateTests
{
    /// <summary>
    /// Wraps manifest and data as Base64 fields of the JSON the manager reads, with a fixed version
    /// 1.0. The manifest can be any bytes, so each test chooses whether it matches the data.
    /// </summary>
    private static DeviceDataUpdatePackage Package(byte[] manifest, byte[] data) => new()
    {
        UpdatePackageJson = JsonSerializer.Serialize(new
        {
            packageInfo = new { version = "1.0" },
            packageManifest = Convert.ToBase64String(manifest),
            packageData = Convert.ToBase64String(data),
        }),
    };

    [Fact]
    public async Task Device_data_package_is_sent_in_chunks_and_installed()
    {
        var host = new Host();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var updateManager = host.Get<IDeviceDataUpdateManager>();
        byte[] data = [.. Enumerable.Range(0, 150).Select(i => (byte)i)];
        var token = Guid.NewGuid();

        // The manifest is the hash of exactly the bytes sent, so validation passes.
        await updateManager.ApplyDeviceDataUpdatePackageAsync("session", port, token, Package(SHA256.HashData(data), data), PackageCategory.Nda);
        var status = await updateManager.GetDeviceDataUpdateStatusAsync("session", port);

        Assert.Equal(data, host.Device.InstalledDeviceDataPackage);
        Assert.Equal((token, DeviceDataUpdateStatus.Updated), (status.UpdateToken, status.DeviceDataUpdateStatus));
    }

    [Fact]
    public async Task Package_whose_data_does_not_match_its_manifest_is_refused_and_reported_failed()
    {
        var host = new Host();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var updateManager = host.Get<IDeviceDataUpdateManager>();
        var statuses = new System.Collections.Concurrent.ConcurrentQueue<DeviceDataUpdateStatus>();
        // The handler is registered before the apply call so the first status is not missed. The
        // queue is concurrent because events arrive on the managers' own queue.
        updateManager.DeviceDataUpdateStatusChanged += (_, e) => statuses.Enqueue(e.Status);
        byte[] data = [1, 2, 3];

        // The manifest hashes [9], not [1, 2, 3], so the apply call throws.
        await Assert.ThrowsAnyAsync<Exception>(() => updateManager.ApplyDeviceDataUpdatePackageAsync("session", port, Guid.NewGuid(), Package(SHA256.HashData([9]), data), PackageCategory.Nda));

        // Failed can arrive after the throw, so the test waits for it before comparing the whole
        // sequence.
        await Host.WaitUntilAsync(() => statuses.Contains(DeviceDataUpdateStatus.Failed));
        Assert.Null(host.Device.InstalledDeviceDataPackage);
        Assert.Equal([DeviceDataUpdateStatus.Validating, DeviceDataUpdateStatus.Installing, DeviceDataUpdateStatus.Failed], statuses);
    }
}
