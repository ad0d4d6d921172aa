/*
 * Shows the "No Instrument" label for one side, made visible only when that side's entry in the
 * label data's availability reports it as available.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    [Export]
    public class NoInstrumentViewModel : PhoenixViewModelBase
    {
        internal StrictSide Side { get => GetBackingValue<StrictSide>(); set => SetBackingValue(value); }
        public INoInstrumentLabelData NoInstrumentLabelData { get; }

        /// <summary>
        /// Is this control visible to the user, i.e. one or both products are "No Instrument"
        /// </summary>
        public bool NoInstrumentVisible => NoInstrumentLabelData.IsAvailable.Value(Side);

        [ImportingConstructor]
        public NoInstrumentViewModel(NoInstrumentLabelData.Factory noInstrumentLabelDataFactory, IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            // The label data is created once with a null first argument and the common
            // no-instrument string key. The same instance serves Initialize and the event
            // subscriptions.
            this.NoInstrumentLabelData = noInstrumentLabelDataFactory(null, "String.Common.Instrument.NoInstrument");
        }

        public override void Initialize(object state, string locale)
        {
            base.Initialize(state, locale);
            // Label data is initialized after base initialization.
            NoInstrumentLabelData.Initialize();
        }
        
        /// <summary>
        /// Subscribing and unsubscribing are delegated entirely to the label data; the base
        /// versions are not called here.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            NoInstrumentLabelData.SubscribeToEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            NoInstrumentLabelData.UnsubscribeFromEvents();
        }
    }
}
