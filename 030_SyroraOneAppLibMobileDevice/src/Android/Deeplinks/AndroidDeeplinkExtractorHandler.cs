/*
 * Chain-of-responsibility handlers, each of which tries to read one kind of deep link from an
 * intent and otherwise passes the intent to its successor. A handler that recognises its data
 * returns whatever TryCreate gives, even null, without asking the rest of the chain. A handler
 * with no successor returns null.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Deeplinks;
using global::Android.Content;
using global::Android.OS;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplinks;

public abstract class AndroidDeeplinkExtractorHandler
{
    /// <summary>
    /// Assigned through SetNext; null ends the chain.
    /// </summary>
    protected AndroidDeeplinkExtractorHandler? NextHandler;

    public abstract DeepLinkParameter? Handle(Intent intent, DeepLinkExecutionType executionType);

    public void SetNext(AndroidDeeplinkExtractorHandler handler) => NextHandler = handler;
}

public sealed class NotificationActionDeepLinkHandler : AndroidDeeplinkExtractorHandler
{
    private readonly IDeeplinkKeys _deeplinkKeys;

    public NotificationActionDeepLinkHandler(IDeeplinkKeys deeplinkKeys)
    {
        _deeplinkKeys = deeplinkKeys;
    }

    public override DeepLinkParameter? Handle(Intent intent, DeepLinkExecutionType executionType)
    {
        if (intent.HasExtra(_deeplinkKeys.ActionKey))
        {
            string? action = intent.GetStringExtra(_deeplinkKeys.ActionKey);
            // An extra that is present but holds a null string falls through to the next handler.
            if (action != null)
            {
                return NotificationActionDeepLinkParameter.TryCreate(executionType, action);
            }
        }

        return NextHandler?.Handle(intent, executionType);
    }
}

public sealed class NotificationIdDeepLinkHandler : AndroidDeeplinkExtractorHandler
{
    private readonly IDeeplinkKeys _deeplinkKeys;

    public NotificationIdDeepLinkHandler(IDeeplinkKeys deeplinkKeys)
    {
        _deeplinkKeys = deeplinkKeys;
    }

    public override DeepLinkParameter? Handle(Intent intent, DeepLinkExecutionType executionType)
    {
        if (intent.HasExtra(_deeplinkKeys.IdKey))
        {
            // An id that does not parse leaves id at its default value, which is still passed on
            // together with the logging type.
            _ = Guid.TryParse(intent.GetStringExtra(_deeplinkKeys.IdKey), out Guid id);
            string? loggingType = intent.GetStringExtra(_deeplinkKeys.LoggingTypeKey);
            // Without a logging type, the id is ignored and the next handler is tried.
            if (loggingType != null)
            {
                return NotificationIdDeepLinkParameter.TryCreate(executionType, id, loggingType);
            }
        }

        return NextHandler?.Handle(intent, executionType);
    }
}

public sealed class UrlDeepLinkHandler : AndroidDeeplinkExtractorHandler
{
    public override DeepLinkParameter? Handle(Intent intent, DeepLinkExecutionType executionType)
    {
        // Any non-empty data string claims the intent, even when TryCreate then rejects it.
        if (!string.IsNullOrEmpty(intent.DataString))
        {
            return UrlDeepLinkParameters.TryCreate(executionType, intent.DataString);
        }
        else
        {
            return NextHandler?.Handle(intent, executionType);
        }
    }
}
