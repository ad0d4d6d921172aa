/*
 * Hands out a private token per device, keyed by the combined serial format and number. Without
 * external storage, the first token stored for a serial stays in an in-memory dictionary for the
 * life of this instance and never expires. With storage, a stored token is reused while it is
 * inside the provider's validity window, and each use refreshes its timestamp. Otherwise the token
 * is removed, and a fresh one is generated and stored with the current time. RemoveToken touches
 * only the external storage.
 */
using System;
using System.Collections.Concurrent;

using Syrora.MpHal.ChipService.PreConnection;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService
{
    internal class PrivateTokenProvider : IPrivateTokenProvider
    {
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly IPrivateTokenStorage privateStorage; // can contain null, use null-conditional operator on usage
        /// <summary>
        /// This dictionary is used only when privateStorage is null. Entries are never removed or
        /// expired, so RemoveToken does not clear them.
        /// </summary>
        private readonly ConcurrentDictionary<int, int> serialNumberWithPrivateToken = new ConcurrentDictionary<int, int>();
        private readonly ILogger logger;

        public PrivateTokenProvider(IDateTimeProvider dateTimeProvider = null, IPrivateTokenStorage privateStorage = null, ILoggerProvider loggerProvider = null)
        {
            this.dateTimeProvider = dateTimeProvider ?? new DateTimeProvider(10);
            this.privateStorage = privateStorage;
            this.logger = loggerProvider?.GetLogger<PrivateTokenProvider>();
        }

        public int GetOrAddPrivateTokenForDevice(SerialNumber serial)
        {
            int serialNumber = SerialNumberHelper.Combine(serial.Format, serial.Number);
            // The time is read once, so the validity check, the prolonged timestamp and any newly
            // added token all use the same instant.
            DateTime currentDateTime = this.dateTimeProvider.GetCurrentDateTime();
            int privateToken;

            if (this.privateStorage == null)
            {
                //get from volatile storage
                privateToken = this.serialNumberWithPrivateToken.GetOrAdd(serialNumber, this.dateTimeProvider.GetNextPrivateToken());
                this.logger?.Debug(() => $"Using private token from volatile storage: serial={serialNumber}, token={privateToken}.");
            }
            else
            {
                if (this.privateStorage.TryGetToken(serialNumber, out int storedPrivateToken, out long timestampTicks))
                {
                    if (IsTokenValid(timestampTicks, currentDateTime))
                    {
                        // Writing the current ticks makes the window slide. A token used regularly
                        // stays valid, and it expires only after the full validity span passes
                        // without a call.
                        this.privateStorage.TryProlongToken(serialNumber, currentDateTime.Ticks);
                        privateToken = storedPrivateToken;
                        this.logger?.Debug(() => $"Using private token from external storage: serial={serialNumber}, token={privateToken}.");
                    }
                    else
                    {
                        //current token is not valid
                        RemoveToken(serial);
                        privateToken = GenerateAndAdd();
                    }
                }
                else
                {
                    //token isn't stored in external storage
                    privateToken = GenerateAndAdd();
                }
            }

            return privateToken;

            // this function expect that this.privateStorage isn't null!
            int GenerateAndAdd()
            {
                // This is reached only from the storage branch, so privateStorage is non-null
                // here. The new token gets the same currentDateTime ticks that the validity check
                // used.
                int generatedPrivateToken = this.dateTimeProvider.GetNextPrivateToken();
                privateStorage.AddToken(serialNumber, generatedPrivateToken, currentDateTime.Ticks);
                this.logger?.Debug(() => $"Adding private token to external storage: serial={serialNumber}, token={generatedPrivateToken}.");
                return generatedPrivateToken;
            }
        }

        public void RemoveToken(SerialNumber serial)
        {
            int serialNumber = SerialNumberHelper.Combine(serial.Format, serial.Number);
            this.privateStorage?.RemoveToken(serialNumber);
            this.logger?.Debug(() => $"Removing private token from external storage: serial={serialNumber}.");
        }

        private bool IsTokenValid(long timestamp, DateTime currentDateTime)
        {
            // Example with a validity of 30 minutes: a timestamp exactly 30 minutes old still
            // passes because the comparison is inclusive, while 30 minutes and one tick fails.
            return (currentDateTime - new DateTime(timestamp)) <= TimeSpan.FromMinutes(this.dateTimeProvider.TokenValidityTimeSpanInMinutes);
        }
    }
}
