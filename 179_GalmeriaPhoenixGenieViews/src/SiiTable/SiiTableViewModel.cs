/*
 * Supplies the SII table view model with its main region name and, when the PredictedReal feature
 * is off, an extra Ok command. All other behaviour comes from SiiTableViewModelBase.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.SiiTable
{
    [Export(new[] { typeof(SiiTableViewModel) }, false)]
    public class SiiTableViewModel : CommonUI.Support.SiiTableViewModelBase
    {
        [ImportingConstructor]
        public SiiTableViewModel(Lazy<ISortingService> sortingService,
            IViewModelSupport viewModelSupport,
            Lazy<CommonUI.Support.IFittingSupport> fittingSupport,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<CommonUI.Support.ISelectionSupport> selectionSupport)
            : base(sortingService,
                   viewModelSupport,
                   fittingSupport,
                   stringResolver,
                   selectionSupport)
        {
        }

        protected override string MainRegionName
        {
            get
            {
                return "MainRegion";
            }
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // The Ok command appears only when PredictedReal is off, which is when SiiTableModule
            // uses SiiTableOldView. It sets DialogResult to true and is marked as the preferred
            // command.
            if (!IsFeatureEnabled(FeatureName.PredictedReal))
            {
                Commands.Add(new UICommand(() => DialogResult = true)
                {
                    Id = "Ok",
                    IsPreferred = true,
                    LabelKey = "String.Common.Command.Ok.Label"
                });
            }
        }
    }
}
