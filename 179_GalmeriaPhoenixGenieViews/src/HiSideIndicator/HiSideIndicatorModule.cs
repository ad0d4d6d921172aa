/*
 * Registers eighteen named view factories that each pair HiSideIndicatorView with
 * HiSideIndicatorViewModel in the "ReusablePartRegion" region, and differ only in how the view
 * model is configured. Initialize passes each registration a callback that hands the view model to
 * Configure, which copies a side, a configuration id, a size and a show-indicator flag onto it.
 * The registrations fall into three groups of six: stateful with the indicator shown, stateless
 * with it shown, and stateless with it hidden. Each group spans sizes S, M and L on both the left
 * and right sides, and no stateful variant hides the indicator.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.Common;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.HiSideIndicator
{
    /// <summary>
    /// Views module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class HiSideIndicatorModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HiSideIndicatorModule"/> class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public HiSideIndicatorModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes the module.
        /// </summary>
        public override void Initialize()
        {
            // Each name is HiSideIndicatorView, then the size letter, the side and the
            // configuration, with NoIndicator added when the flag is false. For example,
            // HiSideIndicatorViewMRightStateful maps to StrictSide.Right, Stateful, size M, with
            // the indicator shown. A name and its Configure arguments must be changed together,
            // since nothing here checks that they agree.
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewSLeftStateful", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left, HiSideIndicatorConfigurationId.Stateful, HiSideIndicatorSize.S, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewSRightStateful", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right, HiSideIndicatorConfigurationId.Stateful, HiSideIndicatorSize.S, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewMLeftStateful", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left, HiSideIndicatorConfigurationId.Stateful, HiSideIndicatorSize.M, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewMRightStateful", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right, HiSideIndicatorConfigurationId.Stateful, HiSideIndicatorSize.M, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewLLeftStateful", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left, HiSideIndicatorConfigurationId.Stateful, HiSideIndicatorSize.L, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewLRightStateful", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right, HiSideIndicatorConfigurationId.Stateful, HiSideIndicatorSize.L, true));

            // These are the same six size and side combinations as the stateful group, but with
            // the Stateless configuration id. The indicator flag stays true, so these names carry
            // no suffix.
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewSLeftStateless", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.S, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewSRightStateless", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.S, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewMLeftStateless", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.M, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewMRightStateless", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.M, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewLLeftStateless", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.L, true));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewLRightStateless", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.L, true));

            // The NoIndicator suffix marks the only registrations that pass false for
            // showSideIndicator, and all of them use Stateless. For instance,
            // HiSideIndicatorViewSLeftStatelessNoIndicator gives Left, Stateless, size S, with the
            // indicator hidden.
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewSLeftStatelessNoIndicator", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.S, false));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewSRightStatelessNoIndicator", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.S, false));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewMLeftStatelessNoIndicator", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.M, false));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewMRightStatelessNoIndicator", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.M, false));
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewLLeftStatelessNoIndicator", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.L, false));
            // This line closes the stateless, hidden group. Adding a new size or side means adding
            // one line to each group it should appear in, with a distinct name per line.
            RegisterViewFactory<HiSideIndicatorView, HiSideIndicatorViewModel>("HiSideIndicatorViewLRightStatelessNoIndicator", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right, HiSideIndicatorConfigurationId.Stateless, HiSideIndicatorSize.L, false));
        }

        /// <summary>
        /// Configures the specified vm.
        /// </summary>
        /// <param name="vm">The vm.</param>
        /// <param name="side">The side.</param>
        /// <param name="configurationId">The configuration identifier.</param>
        /// <param name="hiSideIndicatorSize">Size of the hi side indicator.</param>
        /// <param name="showSideIndicator">If True show side indicator</param>
        private static void Configure(HiSideIndicatorViewModel vm, StrictSide side, HiSideIndicatorConfigurationId configurationId, HiSideIndicatorSize hiSideIndicatorSize, bool showSideIndicator)
        {
            // Assigns the four values straight onto the view model with no checks, so whatever
            // side, configuration id, size and flag combination a registration passes is taken as
            // given.
            vm.Side = side;
            vm.ConfigurationId = configurationId;
            vm.HiSideIndicatorSize = hiSideIndicatorSize;
            vm.ShowSideIndicator = showSideIndicator;
        }
    }
}
