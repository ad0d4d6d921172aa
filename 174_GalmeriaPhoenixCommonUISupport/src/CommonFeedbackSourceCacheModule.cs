/*
 * Caches one feedback limit source per fitting session, kept in a separate dictionary for each
 * side, so repeated lookups do not go back to the feedback limit manager. GetSource fills the
 * cache on demand through the lazily resolved manager. The event handlers registered in Initialize
 * drop entries for a single session when its data, selection, program state or relevant trimmers
 * change. A fitting context change clears both sides completely.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support
{
	/// <summary>
	/// Derived modules must call Initialize so that the handlers are subscribed; without them,
	/// cached sources are never invalidated and can go stale.
	/// </summary>
	public abstract class CommonFeedbackSourceCacheModule : Module, IFeedbackSourceCache
	{
		/// <summary>
		/// Keys are fitting session ids; Left and Right each hold their own dictionary, so the same
		/// session id can have different sources per side.
		/// </summary>
		private readonly Sideable<ConcurrentDictionary<string, FeedbackLimitSource>> cache;

		private readonly Lazy<IFeedbackLimitManager> feedbackLimitManager;

		protected CommonFeedbackSourceCacheModule(Lazy<IFeedbackLimitManager> feedbackLimitManager, IModuleSupport moduleSupport)
			: base(moduleSupport)
		{
			this.feedbackLimitManager = feedbackLimitManager;
			cache = new Sideable<ConcurrentDictionary<string, FeedbackLimitSource>>
			{
				Left = new ConcurrentDictionary<string, FeedbackLimitSource>(),
				Right = new ConcurrentDictionary<string, FeedbackLimitSource>()
			};
		}

		public override void Initialize()
		{
			SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoaded, EventThread.UIThread);
			SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested, EventThread.UIThread);
			SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged, EventThread.UIThread);
			SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.UIThread);
			SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.UIThread);
			SubscribeToEvent<FittingContextChangedEvent>(OnContextChanged, EventThread.UIThread);
		}

		public FeedbackLimitSource GetSource(string sessionId, StrictSide side, ProgramSlot slot)
		{
			// Only the active program is cached, because the key is the session id alone and holds
			// no slot.
			if (slot != ProgramSlot.ActiveProgram)
			{
				throw new ArgumentException("Only ProgramSlot.ActiveProgram are supported.", "slot");
			}
			// A miss calls the manager once for this session and side and stores the result; later
			// calls with the same session and side return the stored source until it is
			// invalidated.
			return cache.Value(side).GetOrAdd(sessionId, (string id) => feedbackLimitManager.Value.GetSource(id, side, slot));
		}

		/// <summary>
		/// Removes the session from both sides, since the events that trigger this carry no side; a
		/// missing key is simply ignored.
		/// </summary>
		protected void InvalidateSessionCache(string sessionId)
		{
			FeedbackLimitSource value;
			cache.Left.TryRemove(sessionId, out value);
			cache.Right.TryRemove(sessionId, out value);
		}

		protected void InvalidateCache()
		{
			cache.Left.Clear();
			cache.Right.Clear();
		}

		private void OnSessionDataLoaded(SessionDataLoadedEvent e)
		{
			InvalidateSessionCache(e.FittingSessionId);
		}

		private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
		{
			InvalidateSessionCache(e.FittingSessionId);
		}

		private void OnSelectionChanged(SelectionChangedEvent e)
		{
			InvalidateSessionCache(e.FittingSessionId);
		}

		private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
		{
			InvalidateSessionCache(e.FittingSessionId);
		}

		private void OnTrimmerChanged(TrimmerChangedEvent e)
		{
			// Invalidates only if at least one changed path has Section "AntiFeedback" and Map
			// "LimitSource" or "LimitActionHi"; for example, an AntiFeedback path with any other
			// Map leaves the cache untouched.
			if (e.TrimmerPath.Where((string p) => TrimmerPath.GetPart(p, TrimmerPathKey.Section) == "AntiFeedback" && new string[2] { "LimitSource", "LimitActionHi" }.Contains(TrimmerPath.GetPart(p, TrimmerPathKey.Map))).ToArray().Length != 0)
			{
				InvalidateSessionCache(e.FittingSessionId);
			}
		}

		private void OnContextChanged(FittingContextChangedEvent e)
		{
			// The event carries no single session id, so every entry on both sides is dropped.
			InvalidateCache();
		}
	}
}
