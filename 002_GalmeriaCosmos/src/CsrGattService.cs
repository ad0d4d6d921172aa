/*
 * Represents one GATT service spanning Handle to LastHandle and discovers its included services
 * and characteristics through the shared client the first time they are asked for. Each list is
 * cached after the first discovery that does not fail. Included-service discovery is serialized by
 * a semaphore on the client, and characteristic discovery by this service's own semaphore, so
 * concurrent callers wait and later ones get the cached list. Discovered characteristics are
 * registered in the client's value-handle map, and InvalidateCache marks this service and
 * everything found under it as unusable.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Cosmos {
  internal class CsrGattService : IGattService, IDisposable {
    #region Constructors
    public CsrGattService (CsrGattClient client, UInt16 handle, UInt16 lastHandle, Guid uuid) {
      this.client = client;
      this.handle = handle;
      this.lastHandle = lastHandle;
      this.uuid = uuid;
      characteristicDiscoveryLock = new SemaphoreSlim (1);
    }

    ~CsrGattService () {
      Dispose ();
    }
    #endregion

    #region Methods
    public void Dispose () {
      if (characteristicDiscoveryLock != null) {
        characteristicDiscoveryLock.Dispose ();
        characteristicDiscoveryLock = null;
      }
    }

    public async Task<IList<IGattService>> FindIncludedServicesAsync () {
      client.CheckConnected ();
      CheckValid ();
      // The lock is taken before the flag check so two callers cannot both start discovery; the
      // early return releases it itself because it lies outside the try.
      await client.serviceDiscoveryLock.WaitAsync ();

      if (includedServicesDiscovered) {
        client.serviceDiscoveryLock.Release ();
        return includedServices;
      }

      var retval = default (Task<IList<IGattService>>);
      try {
        retval = client.FindIncludedServices (this);
        // The continuation caches only a non-faulted result, so a failed discovery leaves the flag
        // false and the next call retries; the later await on retval rethrows the failure.
        await retval.ContinueWith (antecedent => {
          if (!antecedent.IsFaulted) {
            includedServicesDiscovered = true;
            includedServices = antecedent.Result;
          }
        });
      } finally {
        client.serviceDiscoveryLock.Release ();
      }

      return await retval;
    }

    public async Task<IList<IGattCharacteristic>> GetCharacteristicsAsync () {
      client.CheckConnected ();
      CheckValid ();
      await characteristicDiscoveryLock.WaitAsync ();

      if (allCharacteristicsDiscovered) {
        characteristicDiscoveryLock.Release ();
        return characteristics;
      }

      var retval = default (Task<IList<IGattCharacteristic>>);
      try {
        retval = client.GetCharacteristics (this);
        await retval.ContinueWith (antecedent => {
          if (!antecedent.IsFaulted) {
            allCharacteristicsDiscovered = true;
            characteristics = antecedent.Result;

            foreach (var c in characteristics)
              client.valueHandleMap.Add (c.ValueHandle, (CsrGattCharacteristic)c);
          }
        });
      } finally {
        characteristicDiscoveryLock.Release ();
      }

      // Searches the whole client map, not just this service's characteristics, for the first one
      // with short id 0x2A05 and subscribes it for indications; any exception is swallowed so this
      // step cannot fail the query.
      try {
        var serviceChangedUuid = UuidUtils.ConvertShortIdToUuid ((UInt16)0x2A05);
        foreach (var kvp in client.valueHandleMap) {
          var characteristic = kvp.Value;
          if (characteristic.Uuid.CompareTo (serviceChangedUuid) == 0) {
            await characteristic.SubscribeAsync (GattClientConfiguration.Indication);
            break;
          }
        }
      } catch { }

      return await retval;
    }

    /// <summary>
    /// Clearing allCharacteristicsDiscovered lets a later query rediscover, and invalidation
    /// recurses through cached characteristics and included services; includedServicesDiscovered is
    /// left unchanged.
    /// </summary>
    internal void InvalidateCache () {
      valid = false;
      allCharacteristicsDiscovered = false;

      foreach (var characteristic in characteristics)
        ((CsrGattCharacteristic)characteristic).InvalidateCache ();

      foreach (var service in includedServices)
        ((CsrGattService)service).InvalidateCache ();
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

    public UInt16 LastHandle {
      get { return lastHandle; }
    }

    public Guid Uuid {
      get { return uuid; }
    }
    #endregion

    #region Fields
    private CsrGattClient client;
    private bool valid = true;
    private bool allCharacteristicsDiscovered = false;
    private bool includedServicesDiscovered = false;
    private UInt16 handle, lastHandle;
    private Guid uuid;
    private IList<IGattCharacteristic> characteristics = new List<IGattCharacteristic> ();
    private IList<IGattService> includedServices = new List<IGattService> ();
    private SemaphoreSlim characteristicDiscoveryLock;
    #endregion
  }
}
