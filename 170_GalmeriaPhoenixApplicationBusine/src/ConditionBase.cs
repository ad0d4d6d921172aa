/*
 * Base for conditions that register a boolean evaluator in the condition catalog and cache its
 * result per payload. Register stores the fitting-context accessor, hands Evaluate to the catalog
 * under Id, then lets the subclass subscribe its invalidating events; it must run before any
 * evaluation, since IsTrue reads Context. Evaluate computes IsTrue once per payload key and reuses
 * it until Invalidate or the last Unlock clears the cache; while locked it returns
 * DefaultConditionValueWhenLocked instead. All cache and lock-count access is serialized on
 * lockObject.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
	public abstract class ConditionBase : ICondition
	{
		private readonly object lockObject = new object();
		/// <summary>
		/// Keyed by payload, with null stored under nullGuard because Dictionary does not accept
		/// null keys.
		/// </summary>
		private readonly Dictionary<object, Boolean> conditionCache = new Dictionary<object, Boolean>();

		/// <summary>
		/// Counts outstanding Lock calls; evaluations are suspended while it is above zero.
		/// </summary>
		private int locksCount = 0;
		private readonly ConditionSupport conditionSupport;
		private static readonly object nullGuard = new object();



		protected ConditionBase(ConditionSupport conditionSupport)
		{
			this.conditionSupport = conditionSupport;
		}

		/// <summary>
		/// Initialized with an empty handler so it can be raised without a null check.
		/// </summary>
		internal event EventHandler InvalidateRequested = (e, k) => { };

		public abstract String Id { get; }

		public void Register(Func<FittingContext> fittingContext)
		{
			Context = fittingContext;
			// The catalog holds Evaluate, not IsTrue, so every catalog lookup goes through locking
			// and caching.
			conditionSupport.Catalog.RegisterCondition(this.Id, this.Evaluate);

			// Runs after Context is set. The filters registered here call fittingContext() when an
			// event arrives, so they compare against the session current at that moment.
			this.WhenToInvalidateThisCondition(fittingContext);
		}

		/// <summary>
		/// Returned while locked and never cached; false unless a subclass overrides it.
		/// </summary>
		protected virtual bool DefaultConditionValueWhenLocked
		{
			get { return false; }
		}

		protected Func<FittingContext> Context
		{
			get;
			private set;
		}

		protected abstract bool IsTrue(object payload);

		protected abstract void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext);

		protected void IsInvalidatedBy<TEvent>(Func<TEvent, bool> filter = null) where TEvent : PhoenixEvent<TEvent>, new()
		{
			conditionSupport.ConditionInvalidatingEventHandler.RegisterInvalidateOn(this, filter);
		}

		/// <summary>
		/// Gets condition value from catalog.
		/// </summary>
		/// <param name="id">Is the identifier for condition, eq. "ConditionId"</param>
		/// <param name="args">Optional arguments for condition, eq. "new { S1="Test", S2=123 }"</param>
		/// <returns>Condition value from catalog.</returns>
		protected Boolean GetConditionValue(string id, object args = null)
		{
			// Returns false when no condition has that id. Otherwise the registered delegate runs,
			// which for ConditionBase subclasses is their cached Evaluate.
			return conditionSupport.Catalog.TryGetCondition(id, out var condition) && condition(args);
		}

		public void Invalidate()
		{
			// The cache is cleared under the lock, but the event is raised after the lock is
			// released.
			lock (lockObject)
				ClearCache();

			InvalidateRequested(this, EventArgs.Empty);
		}

		public void Lock()
		{
			lock (lockObject)
				locksCount++;
		}

		public void Unlock()
		{
			lock (lockObject)
			{
				locksCount--;

				// Only the last Unlock clears the cache. After two Lock calls, the first Unlock
				// leaves the count at 1 and evaluations still return the default; the second
				// brings it to 0, and the next Evaluate recomputes.
				if (locksCount == 0)
					ClearCache();

				if (locksCount < 0)
					throw new InvalidOperationException("Unlock method was called more times than Lock method. Please verify your locking/unlocking logic.");
			}
		}

		private bool Evaluate(Object data)
		{
			lock (lockObject)
			{
				if (locksCount > 0)
					return DefaultConditionValueWhenLocked;

				// A StateMachineConditionInput payload is treated as no payload, so it shares the
				// null cache entry and IsTrue receives null.
				if (data is StateMachineConditionInput)
					data = null;

				var dataKey = (Object)data ?? nullGuard;
				if (!conditionCache.TryGetValue(dataKey, out Boolean cachedValue))
				{
					// IsTrue runs inside the lock, so concurrent evaluations of the same condition
					// wait for it.
					cachedValue = IsTrue(data);
					conditionCache.Add(dataKey, cachedValue);
				}

				return cachedValue;
			}
		}

		protected virtual void ClearCache()
		{
			conditionCache.Clear();
		}

		protected virtual void IsInvalidatedWhenInstrumentDataChanges(Func<FittingContext> fittingContext)
		{
			// Each filter compares the event's session with the one current when the event
			// arrives.
			IsInvalidatedBy<SelectionChangedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
			IsInvalidatedBy<SessionClosedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);

			IsInvalidatedBy<SessionDataLoadedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
			IsInvalidatedBy<SessionDataCopiedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		}
	}
}
