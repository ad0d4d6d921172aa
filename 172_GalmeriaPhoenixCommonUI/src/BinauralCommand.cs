/*
 * Binaural wrapper around an IUICommand. It adds a bindable per-side availability value and a
 * CanBeChanged value that the constructor creates once with the arguments true, true.
 */
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    public class BinauralCommand : BinauralItem<IUICommand>
    {
        public ObservableSideable<bool> IsCommandAvailable
        {
            get => GetBackingValue<ObservableSideable<bool>>();
            set => SetBackingValue(value);
        }

        public ObservableSideable<bool> CanBeChanged { get; private set; }

        public BinauralCommand()
        {
            CanBeChanged = new ObservableSideable<bool>(true, true);
        }
    }
}
