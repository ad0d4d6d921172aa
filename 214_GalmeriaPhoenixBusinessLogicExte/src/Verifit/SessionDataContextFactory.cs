/*
 * Exported as the single instance of ISessionDataContextFactory. Each of its two create methods
 * passes the fitting session id straight to an injected factory delegate and returns whatever
 * context that delegate builds. One method yields an audiometric data context, the other a general
 * session data context.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;

[Export(typeof(ISessionDataContextFactory), IsSingleton = true)]
public class SessionDataContextFactory : ISessionDataContextFactory
{
    private readonly AudiometricDataContext.Factory audiometricDataContextFactory;
    private readonly SessionDataContext.Factory sessionDataContextFactory;

    /// <summary>
    /// The composition container supplies both delegates. The constructor is internal, so it is
    /// reached through the container or from this assembly.
    /// </summary>
    [ImportingConstructor]
    internal SessionDataContextFactory(
        AudiometricDataContext.Factory audiometricDataContextFactory,
        SessionDataContext.Factory sessionDataContextFactory)
    {
        this.audiometricDataContextFactory = audiometricDataContextFactory;
        this.sessionDataContextFactory = sessionDataContextFactory;
    }

    IAudiometricSessionDataContext ISessionDataContextFactory.CreateAudiometricDataContext(string fittingSessionId)
    {
        return this.audiometricDataContextFactory.Invoke(fittingSessionId);
    }

    ISessionDataContext ISessionDataContextFactory.CreateDataContext(string fittingSessionId)
    {
        return this.sessionDataContextFactory.Invoke(fittingSessionId);
    }
}
