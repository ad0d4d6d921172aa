/*
 * Wraps one GATT descriptor handle and forwards reads and writes to the owning client by handle;
 * once InvalidateCache has run, every operation throws before reaching the client.
 */
using System;
using System.Threading.Tasks;

namespace Galmeria.Cosmos {
  internal class CsrGattDescriptor : IGattDescriptor {
    #region Constructors
    public CsrGattDescriptor (CsrGattClient client, UInt16 handle, Guid uuid) {
      this.client = client;
      this.handle = handle;
      this.uuid = uuid;
    }
    #endregion

    #region Methods
    public async Task<byte[]> ReadAsync () {
      CheckValid ();
      return await client.Read (handle);
    }

    /// <summary>
    /// Starts the long read at offset 0, so the value is fetched from its first byte.
    /// </summary>
    public async Task<byte[]> ReadLongAsync () {
      CheckValid ();
      return await client.ReadLongAsync (handle, 0, false);
    }

    public async Task WriteAsync (byte[] value) {
      CheckValid ();
      await client.Write (handle, value);
    }

    internal void InvalidateCache () {
      valid = false;
    }

    private void CheckValid () {
      if (!valid)
        throw new InvalidOperationException ("Object is no longer valid");
    }
    #endregion

    #region Properties
    public UInt16 Handle {
      get { return handle; }
    }

    public Guid Uuid {
      get { return uuid; }
    }
    #endregion

    #region Fields
    private CsrGattClient client;
    /// <summary>
    /// Starts true and is only ever cleared, so an invalidated descriptor cannot become usable
    /// again.
    /// </summary>
    private bool valid = true;
    private UInt16 handle;
    private Guid uuid;
    #endregion
  }
}
