using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.CrosIndicator
{
    /// <summary>
    /// The CROS indicator of one ear: the module registers a left and a right view, each setting <see cref="Side"/>, so
    /// no state is shared between the ears.
    /// </summary>
    [Export(typeof(CrosIndicatorViewModel), IsSingleton = false)]
    public class CrosIndicatorViewModel : PhoenixViewModelBase
    {
        [ImportingConstructor]
        public CrosIndicatorViewModel(IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
        }

        public StrictSide Side
        {
            get => GetBackingValue<StrictSide>();
            set => SetBackingValue(value);
        }
    }
}
