namespace Galmeria.Phoenix.GenieViews.VerifitLinkVentingAutoselection
{
    using JetBrains.Annotations;

    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitLinkVentingAutoselection;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Not accurate View Model
    /// </summary>
    [Export(typeof(MeasurementMayNotBeAccurateViewModel), IsSingleton = false)]
    [ZENTATRAObsoleteAttribute(
        "After PR48409, this VM and associated view becomes obsolete as they were change to become standard dialog instead of custom dialog view in VerifitLinkVentingAutoselectionModuleBase.cs")]
    [UsedImplicitly]
    public class MeasurementMayNotBeAccurateViewModel : MeasurementMayNotBeAccurateViewModelBase
    {
        /// <summary>
        /// Creates a new instance of MeasurementMayNotBeAccurateViewModel class
        /// </summary>
        /// <param name="viewModelSupport">The ViewModelSupport</param>
        [ImportingConstructor]
        public MeasurementMayNotBeAccurateViewModel(IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
        }
    }
}
