using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    [Export(typeof(PricePointItem), IsSingleton = false)]
    public class PricePointItem : PhoenixLanguageAwareBase
    {
        [Composition.ImportingFactory]
        public delegate PricePointItem Factory(PricePointDetails pricePointDetails);
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PricePointItem"/> class.
        /// </summary>
        [Composition.ImportingConstructor]
        public PricePointItem(PricePointDetails pricePointDetails)
        {
            Details = pricePointDetails;
            // Keeps only the text after the last dot. A value with no dot is kept whole.
            InternalInstrumentModel = Details.InternalInstrumentModel.Split('.').Last();
        }

        public PricePointDetails Details
        {
            get { return GetBackingValue<PricePointDetails>(); }
            set { SetBackingValue(value); }
        }

        public void InitializeApplyCommand(Action applyCommand, Func<bool> canExecute, Func<string> labelResolver = null, Func<string> descriptionResolver = null)
        {
            // The command is enabled only when this tier is Available and the owner's condition
            // also holds, so both must be refreshed when either changes.
            ApplyCommand = new UICommand(() => applyCommand(), () => Status == PricePointStatus.Available && canExecute());
            ApplyCommand.SetResourceDelegates(labelResolver, descriptionResolver);
        }

        /// <summary>
        /// Gets the internal instrument model 
        /// </summary>
        [LanguageChangeAware]
        public string InternalInstrumentModel { get; private set; }

        /// <summary>
        /// Gets or sets Status of Available Price Point
        /// </summary>
        public PricePointStatus Status
        {
            get { return GetBackingValue<PricePointStatus>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets the value indicating if the availability is selected
        /// </summary>
        public bool IsSelected
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets the apply command
        /// </summary>
        public UICommand ApplyCommand { get; private set; }

        /// <summary>
        /// Gets or sets feature labels
        /// </summary>
        public UIDataItem[] Labels { get; set; }
    }
}
