using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

/// <summary>
/// Represents the context of a fitting session, including the connection key, client ID, and fitting session ID.
/// </summary>
/// <remarks>
/// Using the <see cref="FittingContext"/> object helps to prevent errors in rpc calls where the user could accidently switch the order 
/// of the arguments which is easy when they are all strings.
/// </remarks>
public sealed class FittingContext
{
    /// <summary>
    /// Stores the values as given without any validation. The getter-only properties make the
    /// instance immutable once built.
    /// </summary>
    public FittingContext(OfficeConnectionKey officeConnection, OfficeClientId clientId, string fittingSessionId)
    {
        OfficeConnection = officeConnection;
        ClientId = clientId;
        FittingSessionId = fittingSessionId;
    }

    public OfficeConnectionKey OfficeConnection { get; }
    public OfficeClientId ClientId { get; }
    public string FittingSessionId { get; }

    /// <summary>
    /// Returns a new context and leaves this one unchanged, so existing holders never see the
    /// switch.
    /// </summary>
    public FittingContext WithOfficeConnection(OfficeConnectionKey officeConnection)
    {
        return new FittingContext(officeConnection, ClientId, FittingSessionId);
    }

    /// <summary>
    /// Copies the connection and the session id and replaces only the client id.
    /// </summary>
    public FittingContext WithClientId(OfficeClientId clientId)
    {
        return new FittingContext(OfficeConnection, clientId, FittingSessionId);
    }

    /// <summary>
    /// Copies the connection and the client and replaces only the session id. A null or empty id is
    /// not rejected here.
    /// </summary>
    public FittingContext WithFittingSessionId(string fittingSessionId)
    {
        return new FittingContext(OfficeConnection, ClientId, fittingSessionId);
    }
}
