/*
 * Collects batches of changed response curves for each fitting session, split into left and right,
 * and hands them back merged. AddEventData appends a batch under a lock. MergeAndGetEventData,
 * under the same lock, folds the pending batches into one by matching curves on curve type and
 * uniting their program slots. A lone batch is returned and cleared. Several batches are merged
 * and kept, so they come out on the next call, unless more than ten have been added since the last
 * clear.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache;

using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;

public sealed class ResponseChangedEventDataCollector
{
	/// <summary>
	/// Pending data for each fitting session id; entries are cleared but never removed.
	/// </summary>
	private readonly Dictionary<string, EventData> changedCurvesData = new();

	private readonly object lockObject = new();

	public void AddEventData(string fittingSessionId, Sideable<ChangedResponseCurve[]> changedCurves)
	{
		lock (lockObject)
		{
			if (!changedCurvesData.ContainsKey(fittingSessionId))
			{
				changedCurvesData[fittingSessionId] = new EventData();
			}

			changedCurvesData[fittingSessionId].Add(changedCurves);
		}
	}

	public Sideable<ChangedResponseCurve[]> MergeAndGetEventData(string fittingSessionId)
	{
		Sideable<ChangedResponseCurve[]> ret = null;

		lock (lockObject)
		{
			if (changedCurvesData.ContainsKey(fittingSessionId))
			{
				var responseCurveData = changedCurvesData[fittingSessionId];
				var dataCount = responseCurveData.CurrentEventData.Count;
				var mergedData = MergeEventData(responseCurveData.CurrentEventData);

				// Example: three pending batches give dataCount 3 and QueueLength 3, so the single
				// merged batch is stored and null is returned; the next call sees count 1 and
				// returns it. After eleven adds, QueueLength is 11 and the merge is returned at
				// once.
				if (dataCount == 1 || responseCurveData.QueueLength > 10)
				{
					ret = mergedData.First();
					responseCurveData.Clear();
				}
				else
				{
					// QueueLength is not reset here, so it keeps counting every batch added since
					// the last Clear.
					responseCurveData.CurrentEventData = mergedData;
				}
			}
		}

		return ret;
	}

	private static List<Sideable<ChangedResponseCurve[]>> MergeEventData(List<Sideable<ChangedResponseCurve[]>> currentData)
	{
		if (currentData is null || !currentData.Any() || currentData.Count == 1)
		{
			return currentData;
		}

		var leftChangedCurvesList = new List<ChangedResponseCurve>();
		var rightChangedCurvesList = new List<ChangedResponseCurve>();

		foreach (var changedCurvesData in currentData)
		{
			Add(leftChangedCurvesList, changedCurvesData.Left);
			Add(rightChangedCurvesList, changedCurvesData.Right);
		}

		var changedCurves = new Sideable<ChangedResponseCurve[]>
		{
			Left = leftChangedCurvesList.Any() ? leftChangedCurvesList.ToArray() : null,
			Right = rightChangedCurvesList.Any() ? rightChangedCurvesList.ToArray() : null,
		};

		return new List<Sideable<ChangedResponseCurve[]>> { changedCurves };
	}

	private static void Add(List<ChangedResponseCurve> collection, IEnumerable<ChangedResponseCurve> newData)
	{
		if (newData is null)
		{
			return;
		}

		foreach (var newItem in newData)
		{
			// The first curve seen for a curve type is kept, and later curves of that type only
			// add their program slots to it, updating that object in place.
			var current = collection.FirstOrDefault(e => e.CurveType == newItem.CurveType);
			if (current == null)
			{
				collection.Add(newItem);
			}
			else
			{
				var programHashSet = new HashSet<ProgramSlot>();
				Add(programHashSet, newItem.Programs);
				Add(programHashSet, current.Programs);
				current.Programs = programHashSet.ToArray();
			}
		}
	}

	private static void Add(HashSet<ProgramSlot> collection, IEnumerable<ProgramSlot> programs)
	{
		if (programs is null)
		{
			return;
		}

		foreach (var program in programs)
		{
			collection.Add(program);
		}
	}

	private sealed class EventData
	{
		public int QueueLength { get; private set; }

		public List<Sideable<ChangedResponseCurve[]>> CurrentEventData { get; set; }

		public EventData()
		{
			QueueLength = 0;
			CurrentEventData = new List<Sideable<ChangedResponseCurve[]>>();
		}

		public void Clear()
		{
			QueueLength = 0;
			CurrentEventData.Clear();
		}

		public void Add(Sideable<ChangedResponseCurve[]> newData)
		{
			QueueLength++;
			CurrentEventData.Add(newData);
		}
	}
}
