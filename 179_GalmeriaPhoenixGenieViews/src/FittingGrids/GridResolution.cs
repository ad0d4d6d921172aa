/*
 * Exposes three commands, one for each fitting-band count of 18, 20 and 24, and a CanCollapse flag
 * bound to the UI. Each command is enabled only when a named condition in the condition catalog
 * returns true. Those conditions are registered by
 * GridsResolutionSelectorFactoryBase.SubscribeToEvents, so until that has run, every lookup fails
 * and all three commands stay disabled.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    public class GridResolution<T> : NotifyPropertyChanged, IGridResolution<T>
    {        
        [ImportingConstructor]
        public GridResolution(Lazy<IFittingGridsResolutionSelectorFactory<T>> fittingGridsResolutionSelectorFactory,
            Lazy<IConditionCatalog> conditionCatalog)
        {
            // All three execute actions are the same. CanCollapse becomes true only if the passed
            // flag is true and neither the reduced-band preference nor the three-band preference
            // is currently selected.
            Resize18FittingbandsCommand = new RelayCommand<bool>(canCollapse =>
                {
                    CanCollapse = 
                        canCollapse && !fittingGridsResolutionSelectorFactory.Value.ShowReducedFittingBands && !fittingGridsResolutionSelectorFactory.Value.Show3CollapsedFittingBands;
                },
                _ =>
                {
                    // If the catalog has no condition under this name the command is disabled. The
                    // condition is called with null because the registered lambdas ignore their
                    // argument.
                    Func<object, bool> condition;
                    if (conditionCatalog.Value.TryGetCondition("Has18FittingBands", out condition))
                        return condition(null);
                    return false;
                });
            Resize20FittingbandsCommand = new RelayCommand<bool>(canCollapse =>
                {
                    CanCollapse =
                        canCollapse && !fittingGridsResolutionSelectorFactory.Value.ShowReducedFittingBands && !fittingGridsResolutionSelectorFactory.Value.Show3CollapsedFittingBands;
                },
                _ =>
                {
                    Func<object, bool> condition;
                    if (conditionCatalog.Value.TryGetCondition("Has20FittingBands", out condition))
                        return condition(null);
                    return false;
                });
            Resize24FittingbandsCommand = new RelayCommand<bool>(canCollapse =>
                {
                    CanCollapse =
                        canCollapse && !fittingGridsResolutionSelectorFactory.Value.ShowReducedFittingBands && !fittingGridsResolutionSelectorFactory.Value.Show3CollapsedFittingBands;
                },
                _ =>
                {
                    Func<object, bool> condition;
                    if (conditionCatalog.Value.TryGetCondition("Has24FittingBands", out condition))
                        return condition(null);
                    return false;
                });
        }

        public ICommand Resize18FittingbandsCommand { get; }
        public ICommand Resize20FittingbandsCommand { get; }
        public ICommand Resize24FittingbandsCommand { get; }

        /// <summary>
        /// The value is kept in NotifyPropertyChanged backing storage, so setting it from any
        /// command raises a change notification for bindings.
        /// </summary>
        public bool CanCollapse {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }
    }
}
