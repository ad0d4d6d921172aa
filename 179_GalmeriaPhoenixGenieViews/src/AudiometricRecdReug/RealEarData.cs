namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.Platform;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    /// <summary>
    /// The RealEarData
    /// </summary>
    public abstract class RealEarData : PhoenixViewModelBase
    {
        /// <summary>
        /// Derived classes implement updating the contents of the associated UI with the contents of the DataSet.
        /// If one of the origin values are supplied then only the contents for sides, with the designated origins,
        /// are updated.
        /// </summary>
        /// <param name="side">The side<see cref="StrictSide"/></param>
        /// <param name="origins">The origins<see cref="RealEarDataOrigin"/></param>
        public abstract void UpdateData(StrictSide side, params RealEarDataOrigin[] origins);

        /// <summary>
        /// Initializes a new instance of the <see cref="RealEarData"/> class.
        /// </summary>
        /// <param name="dataSet">The dataSet<see cref="RealEarDataSet"/></param>
        /// <param name="viewModelSupport">The viewModelSupport<see cref="IViewModelSupport"/></param>
        protected RealEarData(RealEarDataSet dataSet, IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            // The data set is shared with the owning view model; derived views read it when
            // UpdateData refreshes their display.
            DataSet = dataSet;
        }

        /// <summary>
        /// Gets the DataSet
        /// </summary>
        protected RealEarDataSet DataSet { get; private set; }

        /// <summary>
        /// Gets or sets the DataType
        /// </summary>
        public RealEarDataType DataType { get; set; }

        /// <summary>
        /// Gets or sets the AvailableDataOrigins
        /// </summary>
        public IEnumerable<RealEarDataOrigin> AvailableDataOrigins { get; set; }

        /// <summary>
        /// Gets or sets the DataOrigin
        /// </summary>
        public RealEarDataOrigin DataOrigin { get; set; }
    }

    /// <summary>
    /// The RealEarDataOriginItem
    /// </summary>
    public class RealEarDataOriginItem : PhoenixLanguageAwareBase
    {
        /// <summary>
        /// Gets or sets the Origin
        /// </summary>
        [LanguageChangeAwareAttribute]
        public RealEarDataOrigin Origin { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsEnabled
        /// </summary>
        public bool IsEnabled
        {
            // The value lives in the base class backing store; setting it through SetBackingValue
            // is what lets bound views see the change.
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }
    }
}
