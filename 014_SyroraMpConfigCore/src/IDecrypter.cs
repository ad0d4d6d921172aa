using System.IO;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Interface for decryption functionality.
/// </summary>
public interface IDecrypter
{
    /// <summary>
    /// Decrypts a given <see cref="Stream"/>.
    /// </summary>
    /// <param name="encrypted">the input stream to decrypt.</param>
    /// <returns>a stream containing the decrypted data.</returns>
    Stream Decrypt(Stream encrypted);

    /// <summary>
    /// Decrypts a given <see cref="byte"/> array.
    /// </summary>
    /// <param name="encrypted">the input buffer to decrypt.</param>
    /// <returns>a buffer containing the decrypted data.</returns>
    byte[] Decrypt(byte[] encrypted);
    
    /// <summary>
    /// Encrypts a given <see cref="byte"/> array.
    /// </summary>
    /// <param name="plain">the inital data that is to be encrypted</param>
    /// <returns>a buffer containing the encrypted data.</returns>
    byte[] Encrypt(byte[] plain);
}
