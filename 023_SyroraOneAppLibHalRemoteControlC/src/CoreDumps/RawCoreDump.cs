/*
 * Core dump whose bytes are held as a Base64 string; null bytes become an empty string.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.CoreDumps;

public sealed class RawCoreDump
{
    public int Id { get; }
    public string Data { get; }

    public RawCoreDump(int id, byte[] data)
    {
        Id = id;
        Data = data == null ? string.Empty : Convert.ToBase64String(data);
    }
}
