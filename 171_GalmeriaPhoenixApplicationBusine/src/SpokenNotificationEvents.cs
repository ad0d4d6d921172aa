/*
 * Defines an abstract generic base that adds a fitting session id and a StrictSide to
 * PhoenixEvent, then three concrete events built on it. Only the settings-changed event adds
 * fields, an id and a selected value; the other two use C# empty-body class syntax and inherit
 * only the base fields.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

/// <summary>
/// T is passed straight through to PhoenixEvent, so each subclass names itself as T.
/// </summary>
public abstract class SpokenNotificationBaseEvent<T> : PhoenixEvent<T>
{
    public string FittingSessionId { get; set; }

    public StrictSide Side { get; set; }
}

public class SpokenNotificationSettingsChangedEvent : SpokenNotificationBaseEvent<SpokenNotificationSettingsChangedEvent>
{
    public string Id { get; set; }

    public string SelectedValue { get; set; }
}

public class SpokenNotificationOperationFailedEvent : SpokenNotificationBaseEvent<SpokenNotificationOperationFailedEvent>;

public class SpokenNotificationDataUpdatedEvent : SpokenNotificationBaseEvent<SpokenNotificationDataUpdatedEvent>;
