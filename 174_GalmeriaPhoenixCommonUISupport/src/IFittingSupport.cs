/*
 * Extends the fitting-session provider with a settable office client id, the active user name, the
 * office connection key and a fine-tuning flag.
 */
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IFittingSupport : IProvideFittingSession
{
    OfficeClientId ClientId { get; set; }

    string ActiveUserName { get; }

    OfficeConnectionKey Connection { get; }

    bool IsInFineTuning { get; }
}
