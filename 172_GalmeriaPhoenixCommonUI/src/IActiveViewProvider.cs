/*
 * Queries for the views that are active now: the single overall active view, the active view for
 * one region or for any of several regions, all active views of one region, and the whole active
 * view stack.
 */
using System.Collections.Generic;

using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IActiveViewProvider
    {
        IView ActiveView { get; }

        IView GetActiveViewByRegion(string regionName);

        IView GetActiveViewByRegions(IEnumerable<string> regionNames);

        IView[] GetActiveViewsByRegion(string regionName);

        IView[] GetActiveViewStack();
    }
}
