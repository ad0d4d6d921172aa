/*
 * Records whether a client gave consent for conversation activity and when that consent last
 * changed. The primary constructor fixes the base type to ClientConsentType.ConversationActivity,
 * and Copy, Equals and GetHashCode all work from the same two values.
 */
#nullable enable
using System;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract, SessionDataContract]
[DataDictionary(DataSensitivity = Sensitivity.Regular, Type = "Data", Service = "Godzilla")]
public sealed class ConversationActivityConsent() : ClientConsentBase(ClientConsentType.ConversationActivity, null)
{
    /// <summary>
    /// Chaining to this() gives the base its consent type before the two values are set.
    /// </summary>
    public ConversationActivityConsent(bool consentGiven, DateTime consentChanged) :
        this()
    {
        ConsentGiven = consentGiven;
        ConsentChanged = consentChanged;
    }
    
    [DataMember(Order = 10), DataDictionary(ValidFrom = "23.2")]
    public override bool ConsentGiven { get; set; }
    
    [DataMember(Order = 20), DataDictionary(ValidFrom = "23.2")]
    public override DateTime ConsentChanged { get; set; }

    public override object Copy() => new ConversationActivityConsent(ConsentGiven, ConsentChanged);

    /// <summary>
    /// The type check comes first, so null or any other consent type compares unequal. Two distinct
    /// instances are equal when both ConsentGiven and ConsentChanged match.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if(obj is not ConversationActivityConsent typedObj)
            return false;

        if (ReferenceEquals(this, obj))
            return true;

        return typedObj.ConsentGiven.Equals(ConsentGiven) &&
               typedObj.ConsentChanged.Equals(ConsentChanged);
    }

    /// <summary>
    /// The hash uses the same two fields that Equals compares, so equal consents hash equally.
    /// Multiplication binds tighter than ^.
    /// </summary>
    public override int GetHashCode() => -1138046490 * ConsentGiven.GetHashCode() ^ ConsentChanged.GetHashCode();
}
