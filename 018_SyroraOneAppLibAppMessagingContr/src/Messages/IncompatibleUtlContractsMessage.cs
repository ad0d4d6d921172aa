namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

/// <summary>
/// Indicates that one or more hearing instruments are running a UTL version
/// which uses a contract incompatible with the App. This means that the app
/// is unable to communicate with the hearing instrument until an App update is available.
/// </summary>
public sealed class IncompatibleUtlContractsMessage: HisStatusMessage
{
    /// <summary>
    /// The flags mark which side is affected. The Id is IncompatibleUtl rather than a name that
    /// follows the class, so look it up by that value.
    /// </summary>
    public IncompatibleUtlContractsMessage(bool? left, bool? right) : base(left, right)
    {}

    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.IncompatibleUtl;
}
