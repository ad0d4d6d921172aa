/*
 * Maintains the ordered list of curves shown on a fitting graph and routes every change to it
 * through a cancellable action processor. Each public method checks disposal and then queues an
 * action. The actions rebuild, refresh, extend, trim or clear the shared curves list, while
 * maskedCurves holds types removed through RemoveCurves so rebuilds and refreshes keep them out
 * until AddCurves lifts the mask. Whenever the processor raises ActionProcessed, a snapshot of the
 * list is posted to the UI synchronization context as CurvesProcessed. Sorting runs after a
 * non-empty rebuild or when curves were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
	[Export(typeof(ICurvesProcessor), IsSingleton = false)]
	public sealed class CurvesProcessor : ICurvesProcessor, IDisposable
	{
		[ImportingFactory]
		public delegate CurvesProcessor Factory(bool isSynchronous);

		public event EventHandler<CurvesProcessedEventArgs>? CurvesProcessed;

		private const string DefaultCurvesSortingContext = "Graph.Curves";

		private const string SplogramCurvesSortingContext = "Graph.Curves.Splogram";

		private const string AudiologicalViewCurvesSortingContext = "Graph.Curves.AudiologicalView";

		/// <summary>
		/// Curve types hidden by RemoveCurves. They are compared with Curve.CurveType through
		/// ToString.
		/// </summary>
		private readonly List<UiCurveType> maskedCurves = new List<UiCurveType>();

		private readonly Lazy<ISortingService> sortingService;

		private readonly IProvideUiSynchronizationContext provideUiSynchronizationContext;

		private readonly ICancellableActionProcessor cancellableActionProcessor;

		private List<Curve> curves = new List<Curve>();

		private bool disposed;

		[ImportingConstructor]
		public CurvesProcessor(
			bool isSynchronous,
			Lazy<ISortingService> sortingService,
			IProvideUiSynchronizationContext provideUiSynchronizationContext,
			ICancellableActionProcessorFactory cancellableActionProcessorFactory)
		{
			this.sortingService = sortingService;
			this.provideUiSynchronizationContext = provideUiSynchronizationContext;
			cancellableActionProcessor = cancellableActionProcessorFactory.Create(isSynchronous);
			cancellableActionProcessor.ActionProcessed += OnActionProcessed;
		}

		public void UpdateCurves(IEnumerable<ICurveDataProvider> curveDataProviders, GraphConfiguration graphConfiguration)
		{
			EnsureNotDisposed();
			if (curveDataProviders == null)
			{
				return;
			}

			// GraphType is read from graphConfiguration only when the action runs, not when it is
			// queued, so a null configuration fails inside the action.
			cancellableActionProcessor.Process(new CancellableAction(cancellationToken =>
			{
				UpdateCurvesAction(curveDataProviders, graphConfiguration.GraphType, cancellationToken);
			}));
		}

		public void RefreshCurves(string[] curvesToUpdate, IEnumerable<ICurveDataProvider> curveDataProviders, GraphConfiguration graphConfiguration)
		{
			EnsureNotDisposed();
			if (curveDataProviders == null)
			{
				return;
			}

			cancellableActionProcessor.Process(new CancellableAction(cancellationToken =>
			{
				RefreshCurvesAction(curvesToUpdate, curveDataProviders, graphConfiguration.GraphType, cancellationToken);
			}));
		}

		public void AddCurves(UiCurveType[] curveTypes, IEnumerable<ICurveDataProvider> curveDataProviders, GraphConfiguration graphConfiguration)
		{
			EnsureNotDisposed();
			if (curveDataProviders == null)
			{
				return;
			}

			cancellableActionProcessor.Process(new CancellableAction(cancellationToken =>
			{
				AddCurvesAction(curveTypes, curveDataProviders, graphConfiguration.GraphType, cancellationToken);
			}));
		}

		public void RemoveCurves(UiCurveType[] curveTypes)
		{
			EnsureNotDisposed();
			cancellableActionProcessor.Process(new CancellableAction(_ =>
			{
				RemoveCurvesAction(curveTypes);
			}));
		}

		public void ClearCurves()
		{
			EnsureNotDisposed();
			cancellableActionProcessor.Process(new CancellableAction(_ =>
			{
				ClearCurvesAction();
			}));
		}

		/// <summary>
		/// Repeated calls return early. After disposal, every other public method throws
		/// ObjectDisposedException.
		/// </summary>
		public void Dispose()
		{
			if (disposed)
			{
				return;
			}

			cancellableActionProcessor.ActionProcessed -= OnActionProcessed;
			cancellableActionProcessor.Dispose();
			disposed = true;
		}

		private void OnActionProcessed(object? sender, EventArgs e)
		{
			// The list is copied before posting, so subscribers get the curves as of this moment
			// and are unaffected by later reassignment or additions. The Curve objects themselves
			// are shared with the snapshot.
			var curvesCopy = new List<Curve>(curves);
			provideUiSynchronizationContext.SynchronizationContext.Post(() =>
			{
				CurvesProcessed?.Invoke(this, new CurvesProcessedEventArgs(curvesCopy));
			}, DispatcherPriority.Normal);
		}

		private void EnsureNotDisposed()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(nameof(CurvesProcessor));
			}
		}

		private void UpdateCurvesAction(IEnumerable<ICurveDataProvider> curveDataProviders, GraphType graphType, CancellationToken cancellationToken)
		{
			// A full rebuild starts from an empty list, so a cancelled run leaves only the curves
			// gathered before cancellation, unsorted.
			curves = new List<Curve>();
			foreach (var curveDataProvider in curveDataProviders)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					// Sort and invoke callback only if there were no intermediate calls to UpdateCurves which will do this for us.
					return;
				}
				// Types masked by RemoveCurves are filtered out of each provider's result.
				curves.AddRange(curveDataProvider.GetCurves().Where(s => maskedCurves.All(r => r.ToString() != s.CurveType)));
			}

			// An empty rebuild skips the sorting service entirely.
			if (curves.Any())
			{
				SortCurves(graphType);
			}
		}

		private void RefreshCurvesAction(string[] curvesToUpdate, IEnumerable<ICurveDataProvider> curveDataProviders, GraphType graphType, CancellationToken cancellationToken)
		{
			var newCurveAdded = false;
			// Providers update curves in place through the array they receive, and these updates
			// act on the CreateCopy results that now make up the list.
			curves = curves.Select(x => x.CreateCopy()).ToList();
			foreach (var curveDataProvider in curveDataProviders)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					// Sort and invoke callback only if there were no intermediate calls to UpdateCurves which will do this for us.
					return;
				}

				var workingCopy = curves.ToArray();
				var updateResult = curveDataProvider.UpdateCurves(curvesToUpdate, workingCopy);
				curveDataProvider.UpdateSelectedRange(workingCopy);

				// Removal matches on type and Z. double.Epsilon is the smallest positive double,
				// so Z must in effect be exactly equal.
				curves.RemoveAll(c => updateResult.RemovedCurves.Any(removed => removed.CurveType == c.CurveType && Math.Abs(c.Z - removed.Z) < double.Epsilon));

				foreach (var addedCurve in updateResult.NewCurves)
				{
					// A new curve whose type is masked is discarded, and it does not count as an
					// addition.
					if (maskedCurves.All(c => c.ToString() != addedCurve.CurveType))
					{
						curves.Add(addedCurve);
						newCurveAdded = true;
					}
				}
			}

			// Without additions the order is left as it is, because updates and removals alone do
			// not trigger a sort.
			if (!newCurveAdded)
			{
				return;
			}

			if (!cancellationToken.IsCancellationRequested)
			{
				// Sort and invoke callback only if there were no intermediate calls to UpdateCurves which will do this for us.
				SortCurves(graphType);
			}
		}

		private void AddCurvesAction(UiCurveType[] curveTypes, IEnumerable<ICurveDataProvider> curveDataProviders, GraphType graphType, CancellationToken cancellationToken)
		{
			// Ids are computed before unmasking and skip types already in the list. For example,
			// adding SPL and UCL while SPL curves are shown asks providers only for UCL.
			var curveIds = curveTypes.Select(c => c.ToString()).Where(id => curves.All(curve => curve.CurveType != id)).ToArray();
			// Unmasking happens even if no provider returns a curve, so a later UpdateCurves
			// includes these types again.
			curveTypes.ForEach(m => maskedCurves.Remove(m));

			var newCurveAdded = false;
			foreach (var curveDataProvider in curveDataProviders)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				var newCurves = curveDataProvider.GetCurves(curveIds);
				if (newCurves != null && newCurves.Any())
				{
					curves.AddRange(newCurves);
					newCurveAdded = true;
				}
			}

			if (!newCurveAdded)
			{
				return;
			}

			if (!cancellationToken.IsCancellationRequested)
			{
				// Sort and invoke callback only if there were no intermediate calls to UpdateCurves which will do this for us.
				SortCurves(graphType);
			}
		}

		private void RemoveCurvesAction(UiCurveType[] curveTypes)
		{
			foreach (var curveType in curveTypes)
			{
				curves.RemoveAll(c => c.CurveType == curveType.ToString());
				// The mask survives ClearCurves and full rebuilds until AddCurves removes it.
				if (maskedCurves.Contains(curveType) == false)
				{
					maskedCurves.Add(curveType);
				}
			}
		}

		private void ClearCurvesAction()
		{
			curves.Clear();
		}

		private void SortCurves(GraphType graphType)
		{
			// SPLogram and FLogram share one sorting context and AudiologicalView has its own.
			// Every other graph type uses the default context.
			string sortingContext = DefaultCurvesSortingContext;
			switch (graphType)
			{
				case GraphType.SPLogram:
				case GraphType.FLogram:
					sortingContext = SplogramCurvesSortingContext;
					break;
				case GraphType.AudiologicalView:
					sortingContext = AudiologicalViewCurvesSortingContext;
					break;
			}

			var levelDependant = new[]
			{
					UiCurveType.SPL.ToString(),
					UiCurveType.UCL.ToString(),
					UiCurveType.SOFTSPL.ToString(),
					UiCurveType.SOFTspeech.ToString(),
					UiCurveType.INPUT.ToString(),
					UiCurveType.OUTPUT.ToString(),
					UiCurveType.MAXVGmpo.ToString()
			};
			// Level-dependent types are keyed with the integer part of Z, so an SPL curve at Z
			// 65.7 sorts under "SPL65" and one at 80 under "SPL80". Other types sort by type name
			// alone, and the label is also passed to the sorting service.
			curves = sortingService.Value.Sort(sortingContext, curves, curve =>
				{
					var originalType = curve.CurveType;
					if (levelDependant.Contains(originalType))
					{
						return originalType + ((int)curve.Z).ToString(System.Globalization.CultureInfo.InvariantCulture);
					}
					return originalType;
				},
				curve => curve.Label, false).ToList(); // Curve sorting is not stable, so make sure at least it is deterministic.
		}
	}
}
