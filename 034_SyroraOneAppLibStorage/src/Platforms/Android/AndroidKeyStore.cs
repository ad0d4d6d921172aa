using System.Text;
using Android.Runtime;
using Android.Security.Keystore;
using Java.Security;
using Javax.Crypto;
using Javax.Crypto.Spec;

namespace Syrora.OneApp.Lib.Storage.Platforms.Android;

/// <summary>
/// The key of the legacy secure storage in the Android key store, as the legacy version of Xamarin.Essentials's
/// SecureStorage kept it: an AES key under the storage's alias; each entry is its 12-byte IV followed by the
/// AES/GCM cipher text.
/// </summary>
internal sealed class AndroidKeyStore
{
    private const string AndroidKeyStoreName = "AndroidKeyStore";
    private const string CipherTransformationSymmetric = "AES/GCM/NoPadding";
    private const int InitializationVectorLength = 12;

    private readonly string _alias;
    private readonly KeyStore _keyStore;

    internal AndroidKeyStore(string keystoreAlias)
    {
        _alias = keystoreAlias;
        _keyStore = KeyStore.GetInstance(AndroidKeyStoreName);
        _keyStore.Load(null);
    }

    internal string Decrypt(byte[] data)
    {
        if (data.Length < InitializationVectorLength)
            return null;

        var key = GetSymmetricKey();

        var iv = new byte[InitializationVectorLength];
        Buffer.BlockCopy(data, 0, iv, 0, InitializationVectorLength);

        var cipher = Cipher.GetInstance(CipherTransformationSymmetric);
        cipher.Init(CipherMode.DecryptMode, key, new GCMParameterSpec(128, iv));
        var decryptedData = cipher.DoFinal(data, InitializationVectorLength, data.Length - InitializationVectorLength);

        return Encoding.UTF8.GetString(decryptedData);
    }

    private ISecretKey GetSymmetricKey()
    {
        var existingKey = _keyStore.GetKey(_alias, null);
        if (existingKey != null)
            return existingKey.JavaCast<ISecretKey>();

        var keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, AndroidKeyStoreName);
        var builder = new KeyGenParameterSpec.Builder(_alias, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
            .SetBlockModes(KeyProperties.BlockModeGcm)
            .SetEncryptionPaddings(KeyProperties.EncryptionPaddingNone)
            .SetRandomizedEncryptionRequired(false);
        keyGenerator.Init(builder.Build());

        return keyGenerator.GenerateKey();
    }
}
