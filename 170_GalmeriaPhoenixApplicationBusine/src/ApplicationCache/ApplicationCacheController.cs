/*
 * Sits in the fitting-engine event chain between the aggregating broker and the
 * "FittingEngineEventBrokerCallback" broker. Each overridden event first drops the cached data it
 * makes stale, then forwards the event, so downstream listeners only see the event once the stale
 * entries are gone. Depending on the event, it clears the session's CacheDataPackage in
 * dataStorage, calls targeted invalidation on individual accessors, or does both. Accessors are
 * picked by interface type from the injected lazy list. Exported as the "ApplicationCache" cache
 * broker, it also handles explicit invalidation requests by deleting the session's storage
 * outright.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    [Export(typeof(IApplicationCacheController), IsSingleton = true)]
    [Export("FittingEngineCacheSupport", typeof(IFittingEngineEventBroker), IsSingleton = true)]
    [Export("ApplicationCache", typeof(ICacheBroker), IsSingleton = true)]
	internal sealed class ApplicationCacheController : WrappedEventBroker, IApplicationCacheController, ILoggable, ICacheBroker
	{
        private readonly IApplicationCacheDataStorage dataStorage;
	    /// <summary>
	    /// Lazy, so an accessor is only built when GetAccessor reaches it in the array.
	    /// </summary>
	    private readonly Lazy<IApplicationCacheDataAccessor>[] dataAccessors;


		public ILogging Logging { get; private set; }

		[ImportingConstructor]
        public ApplicationCacheController([Instance("FittingEngineEventBrokerCallback")]
																																IFittingEngineEventBroker wrapped,
                                          IApplicationCacheDataStorage dataStorage,
                                          Lazy<IApplicationCacheDataAccessor>[] dataAccessors,
                                          [Instance(IsOptional = true)]
                                          ILogging<ApplicationCacheController> logging = null) : base(wrapped)
        {
	        Logging = logging;
		    this.dataStorage = dataStorage;
            this.dataAccessors = dataAccessors;
        }

        /// <summary>
        /// Deletes the package rather than emptying it, so the next Lock for this session creates a
        /// fresh package with new version strings.
        /// </summary>
        public void Clear(string fittingSessionId)
        {
            dataStorage.Delete(fittingSessionId);
            GetAccessor<IResponseManagerCacheDataAccessor>().OnSessionClosed(fittingSessionId);
            this.Log().Info("Clear: {0}", fittingSessionId);
        }

		/// <summary>
		/// The instrument-selection cache is process-wide, not per session, so loading any session
		/// clears it completely.
		/// </summary>
		public override void SessionDataLoaded(string fittingSessionId, string loadResult, string info)
		{
			Invalidate(fittingSessionId);
			GetAccessor<IInstrumentSelectionSupportCacheAccessor>().Invalidate();
			base.SessionDataLoaded(fittingSessionId, loadResult, info);
		}

		public override void SelectionChanged(string fittingSessionId, StrictSide[] sides, string requestId)
		{
			Invalidate(fittingSessionId);
			base.SelectionChanged(fittingSessionId, sides, requestId);
		}

		public override void CrosReceptionChanged(string fittingSessionId)
		{
			Invalidate(fittingSessionId);
			base.CrosReceptionChanged(fittingSessionId);
		}

		/// <summary>
		/// No session id here, so only the global instrument-selection cache is cleared; session
		/// packages are left untouched.
		/// </summary>
		public override void AvailableInstrumentsChanged()
		{
			GetAccessor<IInstrumentSelectionSupportCacheAccessor>().Invalidate();
			base.AvailableInstrumentsChanged();
		}

		public override void InstrumentSettingsRequerySuggested(string fittingSessionId)
		{
			Invalidate(fittingSessionId);
			base.InstrumentSettingsRequerySuggested(fittingSessionId);
		}

        /// <summary>
        /// The cache is copied before forwarding, so listeners reacting to the copy already find
        /// the destination session populated.
        /// </summary>
        public override void SessionDataCopied(string sourceSessionId, string destinationSessionId)
        {
            dataStorage.Copy(sourceSessionId, destinationSessionId);
            this.Log().Info("Copy: {0} -> {1}", sourceSessionId, destinationSessionId);
            base.SessionDataCopied(sourceSessionId, destinationSessionId);
        }

		/// <summary>
		/// Invalidate goes through Lock, which creates a package if none exists, so after this the
		/// storage still holds an empty entry for the session; only Clear removes the entry.
		/// </summary>
		public override void SessionClosed(string fittingSessionId)
		{
		    Invalidate(fittingSessionId);
            GetAccessor<IResponseManagerCacheDataAccessor>().OnSessionClosed(fittingSessionId);
		    base.SessionClosed(fittingSessionId);
		}

		/// <summary>
		/// Targeted: only the trimmer entries for this path are dropped; the session package keeps
		/// its contents.
		/// </summary>
		public override void TrimmerChanged(string fittingSessionId, string[] trimmerPath)
		{
            GetAccessor<ITrimmerManagerCacheDataAccessor>().Invalidate(fittingSessionId, trimmerPath);		    
			base.TrimmerChanged(fittingSessionId, trimmerPath);
		}

		public override void ResponseChanged(string fittingSessionId, Sideable<ChangedResponseCurve[]> changedCurves)
		{
            GetAccessor<IResponseManagerCacheDataAccessor>().Invalidate(fittingSessionId, changedCurves);
            base.ResponseChanged(fittingSessionId, changedCurves);
        }

	    /// <summary>
	    /// Marks the audiogram curve as changed on each listed side, with Programs left null. One
	    /// array instance is shared by all sides, and an empty sides array gives an empty matrix.
	    /// </summary>
	    public override void AudiogramChanged(string fittingSessionId, StrictSide[] sides)
	    {
            var changedCurve = new[] { new ChangedResponseCurve {CurveType = CurveType.Audiogram, Programs = null} };
	        var changeMatrix = new Sideable<ChangedResponseCurve[]>();
	        foreach (var side in sides)
	        {
	            changeMatrix.Assign(side,changedCurve);
	        }
            GetAccessor<IResponseManagerCacheDataAccessor>().Invalidate(fittingSessionId, changeMatrix);

		    base.AudiogramChanged(fittingSessionId, sides);
		}

		public override void ReprescriptionSuggested(string fittingSessionId, string info)
		{
			// The info string carries the represcription cases as XML, and both the response and
			// trimmer caches invalidate by those cases.
			var cases = info.FromXmlString<ReprescriptionCases>();
		    GetAccessor<IResponseManagerCacheDataAccessor>().Invalidate(fittingSessionId, cases);
		    GetAccessor<ITrimmerManagerCacheDataAccessor>().Invalidate(fittingSessionId, cases);
			base.ReprescriptionSuggested(fittingSessionId, info);
		}

		public override void RemDataChanged(string fittingSessionId, StrictSide[] sides, REMDataKind remDataKind)
		{
			// Only measure configuration and measure phase changes affect the program manager
			// cache; other REM kinds are just forwarded.
			if (remDataKind == REMDataKind.MeasureConfig || remDataKind == REMDataKind.MeasurePhase)
			{
				GetAccessor<IProgramManagerCacheDataAccessor>().Invalidate(fittingSessionId);
			}
			base.RemDataChanged(fittingSessionId, sides, remDataKind);
		}

		public override void AcousticsChanged(string fittingSessionId, StrictSide side)
		{
			Invalidate(fittingSessionId);
			base.AcousticsChanged(fittingSessionId, side);
		}

        public override void ClientAgeChanged(string fittingSessionId)
        {
            GetAccessor<ITrimmerManagerCacheDataAccessor>().Invalidate(fittingSessionId);
            GetAccessor<IResponseManagerCacheDataAccessor>().Invalidate(fittingSessionId);
            base.ClientAgeChanged(fittingSessionId);
        }

        public override void ProgramManagerStateChanged(string fittingSessionId, ProgramManagerOperation? programManagerOperation)
        {
            Invalidate(fittingSessionId);
            base.ProgramManagerStateChanged(fittingSessionId, programManagerOperation);
        }

        /// <summary>
        /// Updates the program manager cache with the new slot instead of invalidating it.
        /// </summary>
        public override void ActiveProgramChanged(string fittingSessionId, ProgramSlot activeSlotId)
        {
            GetAccessor<IProgramManagerCacheDataAccessor>().UpdatedCacheData(fittingSessionId, activeSlotId);
            base.ActiveProgramChanged(fittingSessionId, activeSlotId);
        }

        /// <summary>
        /// Clears the response-manager entries first, then empties the package while holding its
        /// monitor, so the clear does not interleave with other code working inside a
        /// CacheDataLocker on the same session.
        /// </summary>
        private void Invalidate(string fittingSessionId)
        {
            GetAccessor<IResponseManagerCacheDataAccessor>().Invalidate(fittingSessionId);
            using (var locker = this.dataStorage.Lock(fittingSessionId))
            {
                locker.Cache.Clear();
            }

            this.Log().Info("Invalidate: {0}", fittingSessionId);
        }
        /// <summary>
        /// First resolves each Lazy in order until one matches, returning the first accessor that
        /// implements T. It throws InvalidOperationException if none does.
        /// </summary>
        private T GetAccessor<T>() where T : IApplicationCacheDataAccessor
        {
            return (T)dataAccessors.First(e => e.Value is T).Value;
        }

        /// <summary>
        /// The same as Clear: the session's package is deleted, not just emptied.
        /// </summary>
        public void InvalidateCacheRequested(string fittingSessionId)
        {
            Clear(fittingSessionId);
        }
    }
}
