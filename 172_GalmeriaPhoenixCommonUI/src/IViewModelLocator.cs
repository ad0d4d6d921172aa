using System;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Finds the view model of a view that the composition creates (instead of a view factory).
    /// </summary>
    public interface IViewModelLocator
    {
        /// <summary>
        /// A new view model for a view of <paramref name="viewType"/>.
        /// </summary>
        IViewModel GetViewModel(Type viewType);
    }
}
