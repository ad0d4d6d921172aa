/*
 * Turns a session key into an opaque Base64 token by encrypting it with an RSA public key fixed in
 * code. The constructor prepares one unpadded BouncyCastle RSA engine, which every Anonymize call
 * reuses, so keys that match after lowercasing always give the same token.
 */
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using System;
using System.Text;

namespace GALMERIA.RemoteAssistance.SessionKeyAnonymization
{
    public class SessionKeyAnonymizer : ISessionKeyAnonymizer
    {
        private readonly BigInteger publicMod = new BigInteger(
            "00e422a4adc169654f52adbdd17e52ec18e84905338694c2b2d8c22e1d16541f" +
            "2c1c1038e151915b9d9bfdc9e43c275145af6258ddaf671c1bc3ff704976049c" +
            "4075640aa322fb98349a9940a8790173adf97073e51332cee3c04b8d1398c7f8" +
            "09372ee1a6b648b437a7f9fbfdf1c08956ac068ea0a6a3bb1037c25cce9def1e" +
            "956a6e8fd41669234fa07dcf14605f376c9664b075b0632b1622499509b3a2e0" +
            "e9c860bfad51b1a2953fb05209fb102d297a087de3d71df7b6e8fb1e88d9cfee" +
            "1e7733e60b17fc2cb159201f3adc5452ed000b412380e68e5e18e20a7dc1d0f9" +
            "6dbae0d78c7e4d57a19517f94d786192cc2f2a325fd96cb81d559f2b766a40d6cb", 16);

        private readonly BigInteger pubExponent = new BigInteger("65537", 16);

        private readonly RsaEngine rsaEngine = new RsaEngine();

        public SessionKeyAnonymizer()
        {
            var pubKey = new RsaKeyParameters(false, this.publicMod, this.pubExponent);
            // Sets the shared engine to encrypt with the public key; Anonymize relies on this
            // having run first.
            this.rsaEngine.Init(true, pubKey);
        }

        public string Anonymize(string sessionKey)
        {
            // Lowercasing first makes keys that differ only in case give one token; a null key
            // throws here.
            byte[] bytes = Encoding.UTF8.GetBytes(sessionKey.ToLowerInvariant());
            // The bytes are read as one big-endian number, so input too long for the modulus
            // throws.
            byte[] encode = this.rsaEngine.ProcessBlock(bytes, 0, bytes.Length);
            return Convert.ToBase64String(encode, 0, encode.Length);
        }
    }
}
