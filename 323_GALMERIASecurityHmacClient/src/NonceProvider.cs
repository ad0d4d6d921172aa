namespace GALMERIA.Security.Hmac.Client
{
    using System;
    using Contracts;

    /// <summary>
    /// Implements the <see cref="INonceProvider"/>
    /// </summary>
    public class NonceProvider : INonceProvider
    {
        /// <inheritdoc />
        public Guid GetNonce()
        {
            // A new random Guid is returned on every call, so each signing attempt gets its own
            // nonce.
            return Guid.NewGuid();
        }
    }
}
