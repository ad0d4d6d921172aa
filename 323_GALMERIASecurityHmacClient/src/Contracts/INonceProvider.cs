namespace GALMERIA.Security.Hmac.Client.Contracts
{
    using System;

    /// <summary>
    /// Defines the <see cref="INonceProvider"/>
    /// </summary>
    public interface INonceProvider
    {
        /// <summary>
        /// Gets a new instance of a nonce
        /// </summary>
        /// <returns></returns>
        Guid GetNonce();
    }
}
