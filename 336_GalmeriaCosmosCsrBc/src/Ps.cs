using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// The BlueCore persistent store through BCCMD: a key holds an array of words, looked up in
    /// the store(s) selected.
    /// </summary>
    public class Ps
    {
        /// <summary>
        /// Which stores a PS access uses (the BCCMD "stores" word).
        /// </summary>
        public enum Stores : ushort
        {
            /// <summary>Default search order: RAM, implementation, factory, ROM.</summary>
            Combined = 0x0000,
            Implementation = 0x0001,
            /// <summary>The factory settings in flash.</summary>
            DefaultFlash = 0x0002,
            Rom = 0x0004,
            /// <summary>The transient RAM store the running firmware uses.</summary>
            ActivePs = 0x0008,
        }

        private readonly BccmdClient bccmd;

        public Ps(BccmdClient bccmd)
        {
            this.bccmd = bccmd;
        }

        /// <summary>
        /// Number of words the key holds.
        /// </summary>
        public ushort Size(ushort key, Stores store)
        {
            ushort[] reply = bccmd.Get(BccmdClient.VARID_PSSIZE, new ushort[] { key, 0, (ushort)store });
            return reply[1];
        }

        public ushort[] Read(ushort key, Stores store)
        {
            ushort length = Size(key, store);
            ushort[] request = new ushort[3 + length];
            request[0] = key;
            request[1] = length;
            request[2] = (ushort)store;
            ushort[] reply = bccmd.Get(BccmdClient.VARID_PS, request);
            ushort[] value = new ushort[length];
            Array.Copy(reply, 3, value, 0, length);
            return value;
        }

        public void Write(ushort key, ushort[] value, Stores store)
        {
            ushort[] request = new ushort[3 + value.Length];
            request[0] = key;
            request[1] = (ushort)value.Length;
            request[2] = (ushort)store;
            value.CopyTo(request, 3);
            bccmd.Set(BccmdClient.VARID_PS, request);
        }
    }

    /// <summary>
    /// Persistent store keys the device layer reads.
    /// </summary>
    public static class PsKeys
    {
        /// <summary>
        /// The device serial number, two words (high, low).
        /// </summary>
        public const ushort PS_KEY_DEVICE_SERIAL = 0x028A;
    }
}
