using System.CodeDom.Compiler;

namespace Syrora.OneApp.Platforms.Android;

[GeneratedCode("Syrora.OneApp.Branding.Scripts.brand_android_deep_links.ps1", "1.0.0")]
public static class DeepLinksSourceTemplate
{
    public const string HOST = "HOST_PLACEHOLDER";

    public const string PATH_PREFIX = "PATH_PREFIX_PLACEHOLDER";
}
