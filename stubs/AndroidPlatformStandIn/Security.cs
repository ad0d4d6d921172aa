// Stand-in for the Android platform APIs: the phone's key store (java.security.KeyStore "AndroidKeyStore" with the keys
// generated into it, android.security.keystore) and the ciphers of javax.crypto the app's Android classes call.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;

namespace Android.Runtime
{
    /// <summary>Casts of Java objects.</summary>
    public static class JavaObjectExtensions
    {
        /// <summary>The Java object as the Java type asked for (a ClassCastException where it is not one).</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject =>
            instance == null ? null : instance as TResult ?? throw new Java.Lang.ClassCastException($"{instance.GetType().Name} cannot be cast to {typeof(TResult).Name}");
    }
}

namespace Java.Lang
{
    public class ClassCastException : Exception
    {
        public ClassCastException(string message) : base(message)
        {
        }
    }
}

namespace Java.Security
{
    /// <summary>java.security.Key.</summary>
    public interface IKey : Android.Runtime.IJavaObject
    {
        string Algorithm { get; }
    }

    public class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException(string message) : base(message)
        {
        }
    }

    public class KeyStoreException : GeneralSecurityException
    {
        public KeyStoreException(string message) : base(message)
        {
        }
    }

    public class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException(string message) : base(message)
        {
        }
    }

    public class InvalidKeyException : GeneralSecurityException
    {
        public InvalidKeyException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// java.security.KeyStore. The phone's "AndroidKeyStore" provider: the keys generated into it (KeyGenerator with a
    /// KeyGenParameterSpec), kept by alias for the phone's lifetime; no other key store type on this phone.
    /// </summary>
    public sealed class KeyStore : Java.Lang.Object
    {
        internal const string AndroidKeyStoreType = "AndroidKeyStore";

        /// <summary>
        /// Keys live only in this static dictionary for the life of the process, so they are gone
        /// when the app restarts, unlike the Android key store, which keeps generated keys on the
        /// device across restarts until they are deleted.
        /// </summary>
        internal static ConcurrentDictionary<string, IKey> AndroidKeys { get; } = new();

        private bool _loaded;

        private KeyStore()
        {
        }

        /// <summary>
        /// Any type other than AndroidKeyStore throws KeyStoreException here, whereas Android also
        /// offers other key store types such as PKCS12 and BKS.
        /// </summary>
        public static KeyStore GetInstance(string type) =>
            type == AndroidKeyStoreType ? new KeyStore() : throw new KeyStoreException($"{type} not found");

        public void Load(ILoadStoreParameter param) => _loaded = true;

        /// <summary>The key kept under the alias, or null.</summary>
        public IKey GetKey(string alias, char[] password)
        {
            if (!_loaded)
                throw new KeyStoreException("Uninitialized keystore");
            return AndroidKeys.TryGetValue(alias, out var key) ? key : null;
        }

        public interface ILoadStoreParameter
        {
        }
    }
}

namespace Java.Security.Spec
{
    /// <summary>java.security.spec.AlgorithmParameterSpec.</summary>
    public interface IAlgorithmParameterSpec : Android.Runtime.IJavaObject
    {
    }
}

namespace Javax.Crypto
{
    /// <summary>javax.crypto.SecretKey.</summary>
    public interface ISecretKey : Java.Security.IKey
    {
    }

    public class BadPaddingException : Java.Security.GeneralSecurityException
    {
        public BadPaddingException(string message) : base(message)
        {
        }
    }

    public class AEADBadTagException : BadPaddingException
    {
        public AEADBadTagException(string message) : base(message)
        {
        }
    }

    public enum CipherMode
    {
        DecryptMode = 2,
    }

    /// <summary>A secret key generated on the phone (its bytes stay inside the stand-in, as in the phone's key store).</summary>
    internal sealed class SecretKey(string algorithm, byte[] material) : Java.Lang.Object, ISecretKey
    {
        public string Algorithm { get; } = algorithm;

        internal byte[] Material { get; } = material;
    }

    /// <summary>javax.crypto.KeyGenerator: AES keys, generated into the phone's key store ("AndroidKeyStore") under the spec's alias.</summary>
    public sealed class KeyGenerator : Java.Lang.Object
    {
        private readonly string _algorithm;
        private Android.Security.Keystore.KeyGenParameterSpec _spec;

        private KeyGenerator(string algorithm) => _algorithm = algorithm;

        public static KeyGenerator GetInstance(string algorithm, string provider)
        {
            if (provider != Java.Security.KeyStore.AndroidKeyStoreType)
                throw new Java.Security.NoSuchAlgorithmException($"no such provider: {provider}");
            if (algorithm != Android.Security.Keystore.KeyProperties.KeyAlgorithmAes)
                throw new Java.Security.NoSuchAlgorithmException($"{algorithm} KeyGenerator not available");
            return new KeyGenerator(algorithm);
        }

        /// <summary>
        /// A spec of another type gives InvalidKeyException here, whereas javax.crypto's
        /// KeyGenerator reports unsuitable parameters with InvalidAlgorithmParameterException.
        /// </summary>
        public void Init(Java.Security.Spec.IAlgorithmParameterSpec @params) =>
            _spec = @params as Android.Security.Keystore.KeyGenParameterSpec ?? throw new Java.Security.InvalidKeyException("a KeyGenParameterSpec is required");

        public ISecretKey GenerateKey()
        {
            // the key store's default AES key size: 128 bits
            var key = new SecretKey(_algorithm, RandomNumberGenerator.GetBytes(16));
            if (_spec != null)
                Java.Security.KeyStore.AndroidKeys[_spec.KeystoreAlias] = key;
            return key;
        }
    }

    /// <summary>javax.crypto.Cipher: "AES/GCM/NoPadding" decryption (the IV and tag length from a GCMParameterSpec, the tag after the cipher text).</summary>
    public sealed class Cipher : Java.Lang.Object
    {
        private const string AesGcm = "AES/GCM/NoPadding";

        private SecretKey _key;
        private Spec.GCMParameterSpec _gcm;

        private Cipher()
        {
        }

        public static Cipher GetInstance(string transformation) =>
            transformation == AesGcm ? new Cipher() : throw new Java.Security.NoSuchAlgorithmException($"Cannot find any provider supporting {transformation}");

        /// <summary>
        /// The opmode is ignored and DoFinal always decrypts, so a cipher set up with Java's
        /// ENCRYPT_MODE (1) still decrypts here, unlike javax.crypto, which encrypts in that mode.
        /// </summary>
        public void Init(CipherMode opmode, Java.Security.IKey key, Java.Security.Spec.IAlgorithmParameterSpec @params)
        {
            _key = key as SecretKey ?? throw new Java.Security.InvalidKeyException(key == null ? "key == null" : "unsupported key");
            // A spec of another type gives InvalidKeyException here, whereas javax.crypto's Cipher
            // reports unsuitable parameters with InvalidAlgorithmParameterException.
            _gcm = @params as Spec.GCMParameterSpec ?? throw new Java.Security.InvalidKeyException("a GCMParameterSpec is required");
        }

        public byte[] DoFinal(byte[] input, int inputOffset, int inputLen)
        {
            using var gcm = new System.Security.Cryptography.AesGcm(_key.Material, _gcm.TLen / 8);
            var data = input.Skip(inputOffset).Take(inputLen).ToArray();
            var tagLength = _gcm.TLen / 8;
            if (data.Length < tagLength)
                throw new AEADBadTagException("Input data too short to contain an expected tag length");
            var plain = new byte[data.Length - tagLength];
            try
            {
                gcm.Decrypt(_gcm.GetIV(), data.AsSpan(0, plain.Length), data.AsSpan(plain.Length), plain);
            }
            catch (AuthenticationTagMismatchException)
            {
                throw new AEADBadTagException("mac check in GCM failed");
            }
            return plain;
        }
    }
}

namespace Javax.Crypto.Spec
{
    /// <summary>javax.crypto.spec.GCMParameterSpec: tag length in bits, IV.</summary>
    public sealed class GCMParameterSpec(int tLen, byte[] src) : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        private readonly byte[] _iv = (byte[])src.Clone();

        public int TLen { get; } = tLen;

        public byte[] GetIV() => (byte[])_iv.Clone();
    }
}

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2,
    }

    public static class KeyProperties
    {
        public const string KeyAlgorithmAes = "AES";
        public const string BlockModeGcm = "GCM";
        public const string EncryptionPaddingNone = "NoPadding";
    }

    /// <summary>android.security.keystore.KeyGenParameterSpec: the alias of a key generated into the key store.</summary>
    public sealed class KeyGenParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        private KeyGenParameterSpec(string keystoreAlias) => KeystoreAlias = keystoreAlias;

        public string KeystoreAlias { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly string _alias;

            /// <summary>
            /// The purposes, and the block modes, paddings and randomized-encryption flag passed to
            /// the setters below, are dropped, so a generated key can be used in any way; the
            /// Android key store records them and rejects operations the key was not authorized
            /// for.
            /// </summary>
            public Builder(string keystoreAlias, KeyStorePurpose purposes) => _alias = keystoreAlias;

            public Builder SetBlockModes(params string[] blockModes) => this;

            public Builder SetEncryptionPaddings(params string[] paddings) => this;

            public Builder SetRandomizedEncryptionRequired(bool required) => this;

            public KeyGenParameterSpec Build() => new(_alias);
        }
    }
}
