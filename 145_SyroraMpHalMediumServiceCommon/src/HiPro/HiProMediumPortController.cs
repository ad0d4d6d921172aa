using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.HiPro
{
   /// <summary>
   /// Class for handling communication with HiPro medium device.
   /// </summary>
   internal class HiproMediumPortController : IMediumPortController, IDisposable
   {
      /// <summary>
            /// Private field IHiproMediumFacade
            /// </summary>
      private IHiproMediumFacade facade;

      /// <summary>
            /// Protected field string
            /// </summary>
      protected readonly string port;

      /// <summary>
            /// Private field bool
            /// </summary>
      private bool connected;

      /// <summary>
      /// Private field bool
      /// </summary>
      private bool disposed;

      /// <summary>
      /// Initializes a new instance of the <see cref="HiproMediumPortController"/> class.
      /// </summary>
      /// <param name="facade">The facade.</param>
      /// <param name="port">The port.</param>
      internal HiproMediumPortController(IHiproMediumFacade facade, string port)
      {
         this.facade = facade;
         this.port = port;
      }

      /// <inheritdoc/>
      public virtual Task<bool> IsConnectedAsync()
      {
         // Connected needs both the shared facade to be logged in and this controller's own flag.
         return Task.FromResult(this.facade.IsOpen && this.connected);
      }

      /// <inheritdoc/>
      public Task<bool> ConnectAsync(ConnectOptions connectionOptions = null)
      {
         // Only sets a local flag and makes no device call, so it always succeeds.
         this.connected = true;
         return Task.FromResult(true);
      }

      /// <inheritdoc/>
      public Task<bool> DisconnectAsync()
      {
         this.connected = false;
         return Task.FromResult(true);
      }

      /// <inheritdoc/>
      public Task UpdateBondingAsync(BondingOption bondingOption)
      {
         // Bonding has no meaning on a wired link, so this completes at once.
         return Task.Delay(0);
      }

      /// <inheritdoc/>
      public Task<byte[]> ReadDetectInfoAsync(byte[] payload)
      {
         throw new NotSupportedException();
      }

      /// <inheritdoc/>
      public Task<byte[]> ReadIdentificationAsync(int readSize)
      {
         // The port is passed on each call so the facade can switch the box to it when needed.
         return this.facade.ReadIdentificationAsync(this.port, readSize);
      }

      /// <inheritdoc/>
      public Task<byte[]> SendReceiveAsync(byte[] writeData, int readSize)
      {
         return this.facade.SendReceiveAsync(this.port, writeData, readSize);
      }

      /// <inheritdoc/>
      public Task<System.Collections.Generic.IReadOnlyDictionary<string, string>> ReadGattCharacteristicsAsync()
      {
         throw new System.NotSupportedException("GATT Services are not supported for wired connections.");
      }

      /// <inheritdoc/>
      public Task<string[]> GetGattServiceUidsAsync()
      {
         throw new System.NotSupportedException("GATT Services are not supported for wired connections.");
      }

      /// <inheritdoc/>
      public virtual void Dispose(bool disposing)
      {
         // A repeated Dispose is a no-op. The facade is dropped but not disposed, because other
         // port controllers share it.
         if (this.disposed)
         {
            return;
         }
         if (disposing)
         {
            this.facade = null;
         }

         this.disposed = true;
      }

      /// <inheritdoc/>
      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}
