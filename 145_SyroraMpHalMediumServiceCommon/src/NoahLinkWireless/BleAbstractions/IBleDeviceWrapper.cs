/*
 * A connectable BLE device with its address, name, and connection and bonding state. It offers
 * signal strength, service discovery, MTU negotiation, bonding with a passcode, and identity
 * resolution. ConnectAsync and UpdateConnectionParametersAsync take a latency and a supervision
 * timeout in milliseconds. PerformBondingAsync yields an IDeviceIdentity of the kind
 * IBondingManager.AddBondedDevice accepts. OnDisconnect reports a lost connection.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IBleDeviceWrapper : IDisposable
{
    string Address { get; }
    string DeviceName { get; }
    bool IsConnected { get; }
    string ActualAddress { get; }
    
    bool IsBondingEstablished { get; }

    Task<int> GetRssiAsync();
    Task<IServiceWrapper> DiscoverServiceAsync(string uuid);
    Task<IEnumerable<IServiceWrapper>> DiscoverAllServicesAsync();
    Task UpdateConnectionParametersAsync(ushort latency, ushort connectedSupervisionTimeoutInMilliseconds);
    Task DisconnectAsync();
    Task ConnectAsync(ushort latency, bool highPriority, ushort connectingSupervisionTimeoutInMilliseconds);
    Task<int> NegotiateMTUAsync();
    Task<IDeviceIdentity> PerformBondingAsync(string passcode);
    bool HasService(string uuid);
    bool IsCompany(int companyCode);
    Task<int> ResolveDeviceIdentityAsync(IDeviceIdentity[] deviceIdentitiesToResolve);
    Task ClearIdentityAsync();
    void ForgetServices();

    event EventHandler<DisconnectEventArgsWrapper>? OnDisconnect;
}
