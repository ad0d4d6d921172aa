#nullable enable
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// User consent state transfer object, used by for example the server.
/// </summary>
[SessionDataContract]
[DataContract]
[KnownType(typeof(ConversationActivityConsent))]
[XmlInclude(typeof(ConversationActivityConsent))]
public abstract class ClientConsentBase : IDeepCopy
{
    // Changes to the value of Equals may affect the Equals and GetHashCode of derived classes

    /// <summary>
    /// Each consent names its type; the text the client agreed to may be left out.
    /// </summary>
    protected ClientConsentBase(ClientConsentType consentType, string? consentText)
    {
        ConsentType = consentType;
        ConsentText = consentText;
    }

    public ClientConsentType ConsentType { get; }

    public string? ConsentText { get; }

    /// <summary>
    /// Gets or sets whether the consent is given or not.
    /// </summary>
    [DataMember]
    public abstract bool ConsentGiven { get; set; }

    /// <summary>
    /// Gets or sets when the state of the consent changed.
    /// </summary>
    [DataMember]
    public abstract DateTime ConsentChanged { get; set; }

    /// <inheritdoc/>
    public abstract object Copy();

    /// <inheritdoc/>
    public abstract override bool Equals(object? obj);

    /// <inheritdoc/>
    public abstract override int GetHashCode();
}
