/*
 * Warns when the side an instrument is fitted to differs from the physical side reported by its
 * smart speaker module, and the detection's proposed side agrees with the module's side.
 * GetParameters turns the fitted side and then the module side into localized side names for the
 * two format placeholders, in that order.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class FittedSideDifferentThanSmartSpeakerSideNotification : WrongSideNotificationBase, IOneWindowNotificationParameterProvider
    {
        private readonly IPhoenixStringResolver stringResolver;

        public override string Key => "String.ConnectDetect.SmartSpeakerModule.FittedSideDifferentThanSSMSide.Format(FittedSide.SSMSide)";

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

        [ImportingConstructor]
        public FittedSideDifferentThanSmartSpeakerSideNotification(Lazy<ICommunicationDevicesProvider> communicationDevicesProvider, IPhoenixStringResolver stringResolver)
            : base(communicationDevicesProvider)
        {
            this.stringResolver = stringResolver;
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            var detectInformation = instrumentData.DetectInfo;
            // When DetectInfo is null, both operands of the equality are null and therefore equal,
            // so the base-class side check alone decides.
            return IsSmartSpeakerSideDifferentThanFittedSide(instrumentData) && detectInformation?.ProposedSide == detectInformation?.SmartSpeakerModuleData.PhysicalSide;
        }

        public object[] GetParameters(IInstrumentData instrumentData)
        {
            // Here "left" holds the fitted side and "right" holds the module's physical side, not
            // literal ears; each value is interpolated into a side header resource key and
            // resolved to display text.
            var left = instrumentData?.FittedSide;
            var right = instrumentData?.DetectInfo?.SmartSpeakerModuleData?.PhysicalSide;

            var leftSideName = stringResolver.GetString($"String.Common.SideHeader.{left}");
            var rightSideName = stringResolver.GetString($"String.Common.SideHeader.{right}");
            return [leftSideName, rightSideName];
        }
    }
}
