/*
 * Lets callers query any IView about closing, busy state and cleanup: a view without
 * IViewLifetimeManagement can close, is never busy, and needs no cleanup.
 */
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
	internal static class ViewExtensions
	{
		public static bool CanClose(this IView view, string[] statesToEnter)
		{
			return !(view is IViewLifetimeManagement viewLifetimeManagement) || viewLifetimeManagement.CanClose(statesToEnter);
		}

		public static bool IsBusy(this IView view)
		{
			return view is IViewLifetimeManagement viewLifetimeManagement && viewLifetimeManagement.IsBusy();
		}

		public static void CleanupAfterClosing(this IView view)
		{
			(view as IViewLifetimeManagement)?.CleanupAfterClosing();
		}
	}
}
