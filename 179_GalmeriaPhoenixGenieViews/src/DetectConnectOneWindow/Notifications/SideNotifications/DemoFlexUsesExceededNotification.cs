using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;
using Galmeria.Phoenix.CommonUI.Support.DemoManager;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    /// <summary>
    /// Notification that displays when the maximum allowed amount of demo instrument fittings have been reached.
    /// </summary>
    [Export(typeof(IOneWindowNotification))]
    internal class DemoFlexUsesExceededNotification : OneWindowNotificationBase
    {
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;

        /// <inheritdoc />
        public override string Key => "String.ConnectDetect.DemoFlex.MaxFittingsExceeded";

        /// <inheritdoc />
        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

        /// <summary>
        /// Initializes a new instance of the <see cref="DemoFlexUsesExceededNotification"/> class.
        /// </summary>
        /// <param name="demoFlexSupport">Demo flex support.</param>
        [ImportingConstructor]
        public DemoFlexUsesExceededNotification(Lazy<IDemoFlexSupport> demoFlexSupport)
        {
            this.demoFlexSupport = demoFlexSupport;
        }

        /// <inheritdoc />
        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]?> connectionConflicts)
        {
            // The demo instrument check runs first, so the demo counter is looked up, and
            // demoFlexSupport resolved, only for demo instruments, and only for this instrument's
            // side.
            return instrumentData.IsDemoFlexInstrument && this.demoFlexSupport.Value.HasDemoCounterExceededMaxLimitSingleSide(instrumentData.DetectInfo, instrumentData.SelectedSide);
        }
    }
}
