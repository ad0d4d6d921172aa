/*
 * Pins the anonymizer's output: a Base64 string decoding to 256 bytes, different for a different
 * key, and identical for keys that differ only in letter case.
 */
using GALMERIA.RemoteAssistance.SessionKeyAnonymization;

namespace RemoteAssistance.Tests;

public class SessionKeyAnonymizerTests
{
    [Fact]
    public void Anonymize_EncryptsTheLowerCasedKeyIntoOneRsaBlock()
    {
        ISessionKeyAnonymizer anonymizer = new SessionKeyAnonymizer();

        string anonymized = anonymizer.Anonymize("AbCd-1234");

        Assert.Equal(256, Convert.FromBase64String(anonymized).Length);
        Assert.NotEqual(anonymized, anonymizer.Anonymize("AbCd-1235"));
        Assert.Equal(anonymized, new SessionKeyAnonymizer().Anonymize("abcd-1234"));
    }
}
