/*
 * Adds two caches to a core accessor it owns and otherwise forwards calls to that core. Writes
 * send only the end-user settings that the settings cache reports as changed. After the core call
 * returns, a write records those settings and updates the chip cache with the written values and
 * scope selections, and reads record in the same way. The chip cache exists only after
 * InitializeAsync with a memory map container; until then every chip-cache step is skipped. HI
 * commands run on the core first and then pass through the interceptors registered for their
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Logical.Interceptor;
using Syrora.MpHal.Ninjago.Protocol;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// Memory access to one hearing instrument on top of a core accessor: values read or written
    /// go into the chip cache, and end-user settings are only sent when they changed since the last
    /// successful write.
    /// </summary>
    public class MemoryChipAccessor : IMemoryChipAccessor
    {
        private readonly ICoreChipAccessor core;
        /// <summary>
        /// Lives as long as the accessor. Only the ClearEusCache methods empty it.
        /// </summary>
        private readonly IEusCache eusCache = new EusCache();
        /// <summary>
        /// Optional. Without it, HI commands run with no interceptors.
        /// </summary>
        private readonly IHICommandInterceptorProvider interceptorProvider;
        /// <summary>
        /// Null until the container overload of InitializeAsync runs. After that the same object is
        /// kept and only its contents are replaced.
        /// </summary>
        private ChipCache cache;

        public MemoryChipAccessor(ICoreChipAccessor coreChipAccessor, IHICommandInterceptorProvider interceptorProvider = null)
        {
            core = coreChipAccessor ?? throw new ArgumentNullException(nameof(coreChipAccessor));
            this.interceptorProvider = interceptorProvider;
        }

        /// <summary>Null until <see cref="InitializeAsync(IMemoryMapContainer)"/> has run.</summary>
        public IChipCache Cache => cache;

        public string Port => core.Port;

        public ProgrammingProtocol ProgrammingProtocol => core.ProgrammingProtocol;

        public IHICommandEventFactoryProvider CommandEventFactoryProvider => core.CommandEventFactoryProvider;

        public event EventHandler<EventDataReceivedEventArgs> OnDataReceived
        {
            add => core.OnDataReceived += value;
            remove => core.OnDataReceived -= value;
        }

        public async Task InitializeAsync(IMemoryMapContainer cacheContainer)
        {
            // The core is initialized first. If that throws, the cache is neither created nor
            // replaced.
            await core.InitializeAsync().ConfigureAwait(false);
            if (cache == null)
            {
                cache = new ChipCache(cacheContainer);
            }
            else
            {
                // Reusing the object keeps references taken earlier from the Cache property
                // pointing at the live cache.
                cache.ReplaceCache(cacheContainer);
            }
        }

        /// <summary>
        /// Without a cache nothing is known about the instrument, so every variable is kept.
        /// </summary>
        public IVariable[] OptimizeWithCache(IEnumerable<IVariable> variables, int threshold = 0)
        {
            // threshold is passed to the cache unchanged. Without a cache the result is a copy of
            // the input as an array.
            return cache?.ClearMatchingVariableValues(variables, threshold) ?? variables.ToArray();
        }

        public async Task ReadRawAsync(PhysicalMemoryCollection physicalMemory)
        {
            // Raw reads go straight to the programming protocol, past the core's state. They reach
            // the cache only once the read has completed.
            await ProgrammingProtocol.ReadAsync(physicalMemory, CommandEventFactoryProvider, getNextTransactionId: null).ConfigureAwait(false);
            cache?.UpdateRaw(physicalMemory);
        }

        public async Task WriteRawAsync(PhysicalMemoryCollection physicalMemory)
        {
            // Uses CancellationToken.None, so a raw write cannot be cancelled.
            await ProgrammingProtocol.WriteAsync(physicalMemory, CommandEventFactoryProvider, CancellationToken.None, getNextTransactionId: null).ConfigureAwait(false);
            cache?.UpdateRaw(physicalMemory);
        }

        public Task WriteAsync(IWriteRamTransaction transaction, CancellationToken cancellationToken)
        {
            return WriteAsync(transaction, null, cancellationToken);
        }

        /// <summary>
        /// Scope changes go first, then the content, then the state changes, all in one write.
        /// </summary>
        public Task WriteAsync(IWriteRamTransaction transaction, IEnumerable<EndUserSettings> endUserSettings, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(transaction);
            // An empty transaction is skipped only when no settings are given. A non-null settings
            // collection, even an empty one, still goes through the write.
            if (!transaction.HasActions && endUserSettings == null)
            {
                return Task.CompletedTask;
            }

            // Example: scope change A, variable V and state change S become [A, V, S], one array
            // for one write.
            var variables = transaction.ScopeChanges.Concat(transaction.Variables).Concat(transaction.StateChanges).ToArray();
            return WriteAsync(cancellationToken, endUserSettings, variables);
        }

        public void ClearEusCache()
        {
            eusCache.Clear();
        }

        public void ClearEusCache(IEnumerable<string> eusNames)
        {
            eusCache.Clear(eusNames);
        }

        /// <summary>
        /// Unlike the container overload, this one leaves the chip cache as it is.
        /// </summary>
        public Task InitializeAsync() => core.InitializeAsync();

        public Task InitializeMinimalAsync() => core.InitializeMinimalAsync();

        /// <summary>
        /// After the instrument ran the commands, the result-decoding interceptors of the commands decode their raw
        /// results (detect information), and the cache-aware ones bring the cache (once there is one) in line with what
        /// the commands changed on the instrument (controlled state, sessions).
        /// </summary>
        public async Task ExecuteHICommandsAsync(params IHICommand[] commands)
        {
            await core.ExecuteHICommandsAsync(commands).ConfigureAwait(false);
            // The interceptors are fetched once per call and shared by all commands.
            var all = interceptorProvider?.GetHICommandInterceptors() ?? [];
            // Cache-aware interceptors are dropped while there is no cache; the decoding ones
            // still run.
            var interceptors = cache == null ? [] : all.OfType<IHICommandCacheAwareInterceptor>().ToArray();
            // Commands are handled in their given order. For each command, every matching decoding
            // interceptor is awaited before any cache-aware one runs.
            foreach (var command in commands)
            {
                foreach (var decoding in all.OfType<IHICommandResultDecodingInterceptor>().Where(i => i.CommandName == command.Name))
                {
                    await decoding.Execute(command).ConfigureAwait(false);
                }

                foreach (var interceptor in interceptors.Where(i => i.CommandName == command.Name))
                {
                    interceptor.Execute(command, cache);
                }
            }
        }

        public Task<bool> ResetInstrumentAsync(ResetType resetType = ResetType.SoftReset, bool waitForInstrumentReady = true)
            => core.ResetInstrumentAsync(resetType, waitForInstrumentReady);

        public Task<Dictionary<string, int>> IdentifyAsync() => core.IdentifyAsync();

        public Task<DetectInformation> GetDetectInformationAsync(int detectInfo) => core.GetDetectInformationAsync(detectInfo);

        public Task<ICollection<ServiceInfo>> ServiceDiscovery() => core.ServiceDiscovery();

        public Task CloseAsync() => core.CloseAsync();

        public Task<IHICommand> ExecuteDetectHICommandAsync(IHICommand command) => core.ExecuteDetectHICommandAsync(command);

        public Task<Version> GetDetectInfoServiceVersion() => core.GetDetectInfoServiceVersion();

        public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod) => core.SetKeepAlivePeriodAsync(keepAlivePeriod);

        public Task<VerifyInstrumentResults> VerifyInstrumentReadyAsync(VerifyInstrumentOptions checkOptions = VerifyInstrumentOptions.All,
            bool throwsIfNotReady = true, int? applicationTimeout = null)
            => core.VerifyInstrumentReadyAsync(checkOptions, throwsIfNotReady, applicationTimeout);

        public Task VerifyImageChecksumAsync(uint expectedChecksum, uint imageSize) => core.VerifyImageChecksumAsync(expectedChecksum, imageSize);

        public Task VerifyInstrumentAsync(int serialFormat, int serialNumber, bool isSessionRequired)
            => core.VerifyInstrumentAsync(serialFormat, serialNumber, isSessionRequired);

        public async Task ChangeProgramAsync(int program, ProgramChangeOptions options)
        {
            await core.ChangeProgramAsync(program, options).ConfigureAwait(false);
            // The cache follows only after the core has changed the program without throwing.
            cache?.UpdateAfterProgramChange(program);
        }

        public Task WriteAsync(CancellationToken cancellationToken, params IVariable[] transactionVariables)
            => WriteAsync(cancellationToken, null, transactionVariables);

        public async Task WriteAsync(CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] transactionVariables)
        {
            // Null stays null, so the core writes no settings; otherwise only the changed ones
            // pass. Example: given X unchanged and Y changed, only Y is sent and then recorded.
            var changedSettings = endUserSettings == null ? null : eusCache.GetChangedEndUserSettings(endUserSettings).ToList();
            await core.WriteAsync(cancellationToken, changedSettings, transactionVariables).ConfigureAwait(false);
            // Recorded only after the core write returns. If the write throws, the settings cache
            // is left as it was.
            if (changedSettings != null)
            {
                eusCache.AddOrUpdate(changedSettings);
            }

            // Scope activations are commands to the instrument, not values of the memory map: the cache takes what they
            // selected (the activated record's vector and the parent scope's pointer).
            cache?.Apply(transactionVariables.Where(v => v is not ScopeSelectionVariable).ToArray());
            cache?.UpdateAfterActivateControlVectors(transactionVariables.OfType<ScopeSelectionVariable>().Select(v => v.ToControlVectorActivationInfo()).ToArray());
        }

        public Task ReadAsync(params IVariable[] variables) => ReadAsync(null, variables);

        public async Task ReadAsync(IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables)
        {
            // Read settings are recorded in full, not filtered.
            await core.ReadAsync(endUserSettings, variables).ConfigureAwait(false);
            if (endUserSettings != null)
            {
                eusCache.AddOrUpdate(endUserSettings);
            }

            // Runs only after the core read returns, so the cache takes the values just read.
            cache?.Apply(variables);
        }

        public ProgrammingProtocolVersions GetProgrammingProtocolVersion() => core.GetProgrammingProtocolVersion();

        public void Dispose()
        {
            // The core is owned here, so disposing this accessor disposes the core too.
            core.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
