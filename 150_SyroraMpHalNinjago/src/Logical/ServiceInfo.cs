/*
 * Immutable record of one service's id, handle, version and status. IsAvailable is set once in the
 * constructor, when status equals 0xFF, and ToString pads Id to three digits, so 7 prints as 007.
 */
using System;

namespace Syrora.MpHal.Ninjago.Logical
{
    public class ServiceInfo
    {
        public int Id { get; }
        public byte Handle { get; }
        public Version Version { get; }
        public int Status { get; }
        public bool IsAvailable { get; }

        public ServiceInfo(int id, byte handle, Version version, byte status)
        {
            Id = id;
            Handle = handle;
            Version = version;
            Status = status;
            IsAvailable = status == 0xFF;
        }

        public override string ToString()
        {
            return $"Id: {Id:D3}, Handle: {Handle}, Status: {Status}, Version: {Version}";
        }
    }
}
