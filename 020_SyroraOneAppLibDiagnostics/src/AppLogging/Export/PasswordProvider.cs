/*
 * Generates random alphanumeric passwords from a cryptographic random number generator. Each
 * output character is drawn from four fresh random bytes.
 */
using System.Security.Cryptography;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public sealed class PasswordProvider : IPasswordProvider
{
    // Define the character set for password
    private static readonly char[] AlphanumericCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".ToCharArray();

    public string GeneratePassword(int length)
    {
        // Zero or negative lengths throw ArgumentOutOfRangeException before any bytes are drawn.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(length);
        
        var randomBytes = new byte[4 * length]; // 4 bytes for each character
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(randomBytes);
        }

        var chars = new char[length];
        
        for (var i = 0; i < length; i++)
        {
            var rnd = BitConverter.ToUInt32(randomBytes, i * 4);
            // The 32-bit value is reduced modulo the 62 allowed characters; for example 100 % 62 =
            // 38, which selects 'm'.
            var index = (long)(rnd % (uint)AlphanumericCharacters.Length);
            chars[i] = AlphanumericCharacters[index];
        }
        
        return new string(chars);
    }
}
