/*
 * Subclass of BasicFittingModule that supplies the names of the panels and views it uses. Every
 * member is a read-only override that returns fixed names, so this class changes only which views
 * are named, not any behaviour.
 */
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.BasicFitting
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class BasicFittingGenieModule : BasicFittingModule
    {
        /// <summary>
        /// Each read builds a new array, so a caller that changes the returned array does not
        /// affect later reads.
        /// </summary>
        protected override string[] DesiredPanels
        {
            get { return new string[] { "BasicFittingControlsView", "SoundPerceptionView", "TransientNoiseAttenuationView" }; }
        }

        protected override string RemGraphSelectorViewName
        {
            get { return "GraphSelectorView"; }
        }

        protected override Sideable<string> BasicGraphViewNames
        {
            get { return new Sideable<string>
                {
                    Left = "FittingGraphLeftView",
                    Right = "FittingGraphRightView"
                }; }
        }

        /// <summary>
        /// Returns the same left and right names as BasicGraphViewNames, so both graph modes name
        /// the same views.
        /// </summary>
        protected override Sideable<string> RemGraphViewNames
        {
            get { return new Sideable<string>
                {
                    Left = "FittingGraphLeftView",
                    Right = "FittingGraphRightView"
                }; }
        }

        /// <summary>
        /// Both dependencies pass straight to the base constructor, and this class keeps no state
        /// of its own.
        /// </summary>
        [ImportingConstructor]
        public BasicFittingGenieModule(ITinnitusSupport tinnitusSupport, IModuleSupport moduleSupport)
            : base(tinnitusSupport, moduleSupport)
        {
        }
    }
}
