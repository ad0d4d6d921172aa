using System.Threading.Tasks;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Handles the processing of outgoing GATT control messages
/// </summary>
internal class OutgoingGattControlMessageHandler
{
    private readonly ICharacteristicWriter characteristicWriter;
    private readonly IUtlChallengeAuthentication challengeAuthentication;

    /// <summary>
    /// Initializes a new instance of the <see cref="OutgoingGattControlMessageHandler"/> class.
    /// </summary>
    public OutgoingGattControlMessageHandler(ICharacteristicWriter characteristicWriter, IUtlChallengeAuthentication challengeAuthentication)
    {
        this.characteristicWriter = characteristicWriter;
        this.challengeAuthentication = challengeAuthentication;
    }

    private Task<AttResponse> SendControlMessageAsync(byte[] data)
    {
        return characteristicWriter.WriteGattCharacteristicAsync(@"BA50125D-0806-42AB-8BF1-22E0B954A8FA", @"43C8465E-BA80-451D-8098-57716B4FDBE5", data);
    }

    /// <summary>
    /// Sends the end authentication.
    /// </summary>
    /// <returns>The end authentication.</returns>
    /// <param name="activeChannel">Active channel.</param>
    /// <param name="clientHash">Client hash.</param>
    public Task<AttResponse> SendEndAuthenticationAsync(int activeChannel, byte[] clientHash)
    {
        // The key index is derived from the channel so begin and end of authentication use the
        // same key for that channel.
        var keyIndex = challengeAuthentication.GenerateChannelKeyIndex(activeChannel);
        var endAuthRequest =
            UtlGattAdaptationPart.CreateEndAuthenticateRequest((uint)activeChannel, clientHash, keyIndex);
        return SendControlMessageAsync(endAuthRequest);
    }

    /// <summary>
    /// Sends the begin authentication.
    /// </summary>
    /// <returns>The begin authentication.</returns>
    /// <param name="activeChannel">Active channel.</param>
    public Task<AttResponse> SendBeginAuthenticationAsync(int activeChannel)
    {
        var keyIndex = challengeAuthentication.GenerateChannelKeyIndex(activeChannel);

        var beginAuthRequest = UtlGattAdaptationPart.CreateBeginAuthenticateRequest((uint)activeChannel,
            challengeAuthentication.ClientChallenge,
            keyIndex);
        return SendControlMessageAsync(beginAuthRequest);
    }


    /// <summary>
    /// Sends a control message to close a specific channel
    /// </summary>
    /// <param name="clientReasonToClose">Reason code for closing the channel</param>
    /// <param name="activeChannel">Channel to close</param>
    /// <returns>Task with the AttResponse</returns>
    public Task<AttResponse> SendCloseChannelRequestAsync(UtlClientReasonToClose clientReasonToClose,
        int activeChannel)
    {
        var closeRequest =
            UtlGattAdaptationPart.CreateCloseRequest((uint)activeChannel, clientReasonToClose);
        // The write is awaited by the caller through the returned task; no retry happens here.
        return SendControlMessageAsync(closeRequest);
    }
}
