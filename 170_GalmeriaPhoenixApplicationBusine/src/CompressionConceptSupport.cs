/*
 * Answers whether a session's instrument uses the hybrid 1-and-24 compression concept, in two
 * layers. The named "Implementation" export does the real query: it takes the first instrument in
 * the session's selection snapshot and compares that instrument's "FVM.CompressionConcept" variant
 * from the variability model against the hybrid value. The default export wraps that
 * implementation, stores one answer per session id, and drops a session's entry whenever a
 * selection change, session data copy or load, or session close event arrives, so the next query
 * recomputes.
 */
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade {

  /// <summary>
  /// Provides capability querying for the compression concept.
  /// </summary>
  [Export("Implementation", typeof(ICompressionConceptSupport), IsSingleton = true)]
  public class CompressionConceptSupport: ICompressionConceptSupport {
    /// <summary>
    /// Both dependencies are Lazy, so they are only resolved on the first query.
    /// </summary>
    private readonly System.Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
    private readonly System.Lazy<IQueryVariabilityModel> variabilityModel;

    [ImportingConstructor]
    public CompressionConceptSupport(System.Lazy<IInstrumentSelectionManager> instrumentSelectionManager, System.Lazy<IQueryVariabilityModel> variabilityModel) {
      this.instrumentSelectionManager = instrumentSelectionManager;
      this.variabilityModel = variabilityModel;
    }

    public bool IsHybridCompression1And24Supported(string sessionId) {

      // A null snapshot or an empty one both end up as null here, because of the ?. operator and
      // FirstOrDefault.
      var currentFeInstrument = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId)?.AsEnumerable().FirstOrDefault();

      if (currentFeInstrument is null) {
        return false;
      }

      // Any variant other than the exact hybrid string, including null, gives false.
      return this.variabilityModel.Value.GetVariant(currentFeInstrument.InstrumentId.ToHearingDeviceConfiguration(), "FVM.CompressionConcept") == "FVM.CompressionConcept.Hybrid_1And24";
    }
  }

  /// <summary>
  /// Provides capability querying for the compression concept. Results are cached.
  /// </summary>
  [Export(typeof(ICompressionConceptSupport), IsSingleton = true)]
  public class CompressionConceptSupportCached: ICompressionConceptSupport {
    private readonly ICompressionConceptSupport compressionConceptSupport;

    /// <summary>
    /// Maps session id to the last computed answer; entries stay until one of the subscribed events
    /// removes them.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> cache = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();

    [ImportingConstructor]
    public CompressionConceptSupportCached([Instance("Implementation")] ICompressionConceptSupport compressionConceptSupport, IEventAggregator eventAggregator) {
      this.compressionConceptSupport = compressionConceptSupport;

      eventAggregator.Subscribe<SelectionChangedEvent>(this.OnSelectionChanged);
      eventAggregator.Subscribe<SessionDataCopiedEvent>(this.OnSessionDataCopied);
      eventAggregator.Subscribe<SessionDataLoadedEvent>(this.OnSessionDataLoaded);
      eventAggregator.Subscribe<SessionClosedEvent>(this.OnSessionClosed);
    }


    /// <summary>
    /// Under concurrent calls for the same session, the factory may run more than once, but only
    /// one result is stored; a null sessionId makes the dictionary throw.
    /// </summary>
    public bool IsHybridCompression1And24Supported(string sessionId) =>
      this.cache.GetOrAdd(sessionId, _ => this.compressionConceptSupport.IsHybridCompression1And24Supported(sessionId));

    private void OnSelectionChanged(SelectionChangedEvent e) => this.InvalidateCache(e.FittingSessionId);

    private void OnSessionClosed(SessionClosedEvent e) => this.InvalidateCache(e.FittingSessionId);

    private void OnSessionDataLoaded(SessionDataLoadedEvent e) => this.InvalidateCache(e.FittingSessionId);

    private void OnSessionDataCopied(SessionDataCopiedEvent e) => this.InvalidateCache(e.FittingSessionId);

    /// <summary>
    /// Removing a missing key is a no-op, so events for sessions that were never queried do no
    /// harm.
    /// </summary>
    private void InvalidateCache(string sessionId) => this.cache.TryRemove(sessionId, out var _);
  }
}
