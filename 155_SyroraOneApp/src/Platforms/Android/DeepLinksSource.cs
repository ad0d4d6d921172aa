using System.CodeDom.Compiler;

namespace Syrora.OneApp.Platforms.Android;

[GeneratedCode("Syrora.OneApp.Branding.Scripts.brand_android_deep_links.ps1", "1.0.0")]
public static class DeepLinksSource
{
    public const string HOST = "test-link.account.example";

    public const string PATH_PREFIX = "/SampleApp/android";
}
