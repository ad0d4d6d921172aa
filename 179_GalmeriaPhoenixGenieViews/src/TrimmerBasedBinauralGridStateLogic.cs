/*
 * Resets both sides of a binaural trimmer grid to its initial layout while holding the base lock:
 * the first three column headers are expanded and the first row header is visible.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews
{
	public abstract class TrimmerBasedBinauralGridStateLogic<T> : TrimmerBasedBinauralGridState<T>
	{
		protected TrimmerBasedBinauralGridStateLogic(Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
		{
		}

		public override void LoadGridState()
		{
			using (AcquireLock())
			{
				LoadInitialFittingGridLayout();
			}
		}

		/// <summary>
		/// Both sides receive the same state arrays.
		/// </summary>
		void LoadInitialFittingGridLayout()
		{
			var columnExpandState = new[] { true, true, true };
			SetExpandedState(columnExpandState, this.Left.ColumnHeaders);
			SetExpandedState(columnExpandState, this.Right.ColumnHeaders);
			var rowIsHiddenState = new[] { false };
			SetHiddenState(rowIsHiddenState, this.Left.RowHeaders);
			SetHiddenState(rowIsHiddenState, this.Right.RowHeaders);
		}

		static void SetExpandedState(bool[] state, IList<HeaderViewModel> headers)
		{
			if (state == null || headers == null)
			{
				return;
			}

			// Copies only up to the shorter length: with five column headers only the first three
			// change, with two headers only those two change, and null input does nothing.
			for (var i = 0; i < state.Length && i < headers.Count; i++)
			{
				headers[i].IsExpanded = state[i];
			}
		}

		static void SetHiddenState(bool[] state, IList<HeaderViewModel> headers)
		{
			if (state == null || headers == null)
			{
				return;
			}

			for (var i = 0; i < state.Length && i < headers.Count; i++)
			{
				headers[i].IsHidden = state[i];
			}
		}
	}
}
