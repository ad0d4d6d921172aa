/*
 * Records detect-connect usage: detected instruments shown, a named button clicked, and displayed
 * notification statuses with an optional side that defaults to null.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IDetectConnectUsageLogger
    {
        void LogDetectedInstrumentsDisplayed();

        void LogButtonClicked(string button);

        void LogNotificationsDisplayed(IEnumerable<ConnectDetectStatus> statuses, StrictSide? side = null); // the sideless notifications are logged without a side
    }
}
