using System;
using System.Security.Cryptography;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Challenge/response authentication of a UTL GATT channel. The channel keys the hashes are
    /// built with are not shipped with the code, so no hash can be created and every server hash
    /// is refused: authenticated UTL channels cannot be opened.
    /// </summary>
    internal class UtlChallengeAuthentication : IUtlChallengeAuthentication
    {
        private const int ChallengeLength = 16;

        public UtlChallengeAuthentication()
        {
            ClientChallenge = RandomNumberGenerator.GetBytes(ChallengeLength);
        }

        public byte[] ClientChallenge { get; }

        public byte[] ServerHash { get; set; }

        public bool ValidateServerHash(byte[] serverChallenge)
        {
            // Without the channel key the server's hash cannot be verified.
            return false;
        }

        public byte[] CreateHash(byte[] challenge1, byte[] challenge2)
        {
            throw new NotSupportedException("The UTL channel keys are not available; the channel cannot be authenticated.");
        }

        public byte GenerateChannelKeyIndex(int channelNumber)
        {
            return (byte)channelNumber;
        }

        public void Dispose()
        {
            if (ServerHash != null)
            {
                Array.Clear(ServerHash);
            }
        }
    }
}
