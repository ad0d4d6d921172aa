/*
 * Makes TargetInstrumentsPanel recalculate its height when the view is first initialized and every
 * time it changes size.
 */
using System.Windows;
using System.Windows.Threading;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep2
{
    public partial class TransferSettingsStep2View
    {
        public TransferSettingsStep2View()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            RefreshTargetInstrumentsPanel();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshTargetInstrumentsPanel();
        }

        [RQM(37503, "https://workitems.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=37503")]
        private void RefreshTargetInstrumentsPanel()
        {
            // Send runs at once and fixes Height to the current rendered ActualHeight. Post then
            // queues a reset to NaN (automatic sizing), which runs later, so the panel keeps a
            // fixed height only until the queued reset runs.
            uiSynchronizationContext.Value.Send(
                () => TargetInstrumentsPanel.Height = TargetInstrumentsPanel.ActualHeight,
                DispatcherPriority.Normal);

            uiSynchronizationContext.Value.Post(
                () => TargetInstrumentsPanel.Height = double.NaN,
                DispatcherPriority.Normal);
        }

        /// <summary>
        /// The synchronization context is looked up on first use, during the first refresh, not
        /// when the view is constructed.
        /// </summary>
        private readonly System.Lazy<IUiSynchronizationContext> uiSynchronizationContext = new System.Lazy<IUiSynchronizationContext>(
            () => LazyServiceLocator.GetInstance<IProvideUiSynchronizationContext>().Value.SynchronizationContext);
    }
}
