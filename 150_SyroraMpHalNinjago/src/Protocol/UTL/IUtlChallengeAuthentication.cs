using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Challenge and response handshake with the server hash.
    /// </summary>
    internal interface IUtlChallengeAuthentication : IDisposable
    {
        /// <summary>
        /// Validates the challenge and returns the challenge response. 
        /// </summary>
        /// <param name="serverChallenge">Server challenge. <param>
        /// <returns>True if challenge was OK and valid.</returns>
        bool ValidateServerHash(byte[] serverChallenge);

        /// <summary>
        /// Creates a response from a challenge.
        /// </summary>
        /// <param name="challenge">Challenge to create response from.</param>
        /// <returns>Created response from the challenge.</returns>
        byte[] CreateHash(byte[] challenge1, byte[] challenge2);

        /// <summary>
        /// Gets a client challenge.
        /// </summary>
        byte[] ClientChallenge { get; }

        /// <summary>
        /// Gets the challenge response.
        /// </summary>
        byte[] ServerHash { get; set; }

        /// <summary>
        /// Generates the channel key index from the channel number.
        /// </summary>
        /// <param name="channelNumber">Channel number to generate the key index from</param>
        /// <returns>The key index</returns>
        byte GenerateChannelKeyIndex(int channelNumber);
    }
}
