/*
 * Checks that ActivationCodeEncryption turns a feature string and action into a code and back, and
 * that it refuses bad input with distinct result values.
 */
using Galmeria.Phoenix.Configuration.PortfolioConfiguration;

namespace Phoenix.Foundation.Tests;

public class ActivationCodeTests
{
    [Fact]
    public void ActivationCodeEncodesAndDecodesBackToItsFeatureString()
    {
        var encrypted = ActivationCodeEncryption.EncryptFeatureStringToActivationCode("12;34,5", ActivationAction.Activate);

        var decrypted = ActivationCodeEncryption.DecryptActivationCodeToFeatureString(encrypted.ActivationCode);

        Assert.Equal(EncryptionResult.Success, encrypted.Result);
        Assert.Equal(DecryptionResult.Success, decrypted.Result);
        Assert.Equal(ActivationAction.Activate, decrypted.Action);
        Assert.Equal("12;34,5", decrypted.FeatureString);
    }

    [Fact]
    public void AlteredOrForeignActivationCodesAreRefused()
    {
        var code = ActivationCodeEncryption.EncryptFeatureStringToActivationCode("12;34,5", ActivationAction.Activate).ActivationCode;
        // Replaces the fourth character with X, or with F if it already was X. The code keeps its
        // length and differs in exactly one place.
        var altered = code.Substring(0, 3) + (code[3] == 'X' ? 'F' : 'X') + code.Substring(4);

        Assert.Equal(DecryptionResult.FailureChecksumError, ActivationCodeEncryption.DecryptActivationCodeToFeatureString(altered).Result);
        // A three-character code fails the length check.
        Assert.Equal(DecryptionResult.FailureContentLength, ActivationCodeEncryption.DecryptActivationCodeToFeatureString("XFM").Result);
        // A feature string containing a letter is refused already at encryption.
        Assert.Equal(EncryptionResult.FailureFeatureStringInvalid, ActivationCodeEncryption.EncryptFeatureStringToActivationCode("12a", ActivationAction.Activate).Result);
    }
}
