/*
 * Tells the shared on-demand loader to find "Syrora.MpHal.MediumService.JLink.dll" in this
 * library's directory, because the only search folder is empty, and to run its
 * ContainerConfiguration.
 */
namespace Syrora.MpHal.Composition.Common.Core.Extensions {
    public class JLinkComposition : AssemblyDependentComposition {
        private readonly string[] searchFolders = [""];

        public override string AssemblyName => "Syrora.MpHal.MediumService.JLink.dll";

        public override string[] SearchFolders => searchFolders;

        public override string AssemblyType => "Syrora.MpHal.MediumService.JLink.Composition.ContainerConfiguration";
    }
}
