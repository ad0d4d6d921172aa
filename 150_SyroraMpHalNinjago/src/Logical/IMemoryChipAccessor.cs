using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// The memory accessor for NinjaGo meant for read commands to the chip!
    /// </summary>
    public interface IMemoryChipAccessor : ICoreChipAccessor
    {
        /// <summary>
        /// The cache component of the chip accessor.
        /// </summary>
        IChipCache Cache { get; }

        /// <summary>
        /// Initializes the chip accessor by opening a session and / or a transaction pipeline.
        /// </summary>
        /// <param name="cacheContainer">The initial cache container to use.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task InitializeAsync(IMemoryMapContainer cacheContainer);

        /// <summary>
        /// Optimizes the given variables by matching their values with the ones cached (matched values are cleared in the original variables).
        /// </summary>
        /// <param name="variables">The variables to optimize.</param>
        /// <param name="threshold">Threshold for comparison. (e.g. Single floating values: it defines the difference between the numbers under which they are still considered to be the same)</param>
        /// <returns>The variables which the values have been cleared.</returns>
        IVariable[] OptimizeWithCache(IEnumerable<IVariable> variables, int threshold = 0);

        /// <summary>
        /// Reads raw (= physical) HiMemory on the instrument.
        /// </summary>
        /// <remarks>Internal use only.</remarks>
        /// <param name="physicalMemory">The physical memory that should be written to HiApplication.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task ReadRawAsync(PhysicalMemoryCollection physicalMemory);

        /// <summary>
        /// Writes raw (= physical) HiMemory on the instrument.
        /// </summary>
        /// <remarks>Internal use only.</remarks>
        /// <param name="physicalMemory">The physical memory that should be written to HiApplication.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task WriteRawAsync(PhysicalMemoryCollection physicalMemory);

        /// <summary>
        /// Wrties the <paramref name="transaction"/> to the instrument.
        /// Note: Beware when used to write IO4+ End User Settings are written to the instrument's Ram!
        /// </summary>
        /// <param name="transaction">The variables to write in transaction.</param>
        /// <param name="cancellationToken">Cancellation token to be used in transaction.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task WriteAsync(IWriteRamTransaction transaction, CancellationToken cancellationToken);

        /// <summary>
        /// Writes the <paramref name="transaction"/> to the instrument and  End User Settings to NVRAM (EUS in transaction are applied to Ram!)
        /// Note: EUS cache is not updated with the values in the <paramref name="transaction"/>, if you want that use the WriteAsync method with only the IWriteRamTransaction parameter.
        /// </summary>
        /// <param name="transaction">The variables to write in transaction.</param>
        /// <param name="endUserSettings">The End User to write to NVRAM</param>
        /// <param name="cancellationToken">Cancellation token to be used in transaction.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task WriteAsync(IWriteRamTransaction transaction, IEnumerable<EndUserSettings> endUserSettings, CancellationToken cancellationToken);

        /// <summary>
        /// Clears the EUS cache.
        /// </summary>
        void ClearEusCache();

        /// <summary>
        /// Clears the EUS cache for the specified EUS names / variable names.
        /// </summary>
        /// <param name="eusNames">The EUS names / variable names to clear.</param>
        void ClearEusCache(IEnumerable<string> eusNames);
    }
}
