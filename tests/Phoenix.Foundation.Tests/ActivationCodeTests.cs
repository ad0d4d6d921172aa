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
}
