namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.Exceptions;

/// <summary>
/// Bluetooth could not be brought up for pairing (the iOS flow logs it and stays on its step).
/// </summary>
public sealed class BluetoothInitializationException : Exception
{
    public BluetoothInitializationException(string message, Exception? innerException = null)
        : base(message, innerException)
    {
    }
}
