/*
 * Tells the shared on-demand loader to find the MediumAgentController assembly only in this
 * library's own directory and to run that assembly's ContainerConfiguration against the service
 * collection.
 */
namespace Syrora.MpHal.Composition.Common.Core.Extensions {
    public sealed class MediumAgentControllerComposition : AssemblyDependentComposition {
        private readonly string[] searchFolders = [""];

        public override string AssemblyName => "Syrora.MpHal.MediumService.MediumAgentController.dll";
        public override string[] SearchFolders => searchFolders;
        public override string AssemblyType => "Syrora.MpHal.MediumService.MediumAgentController.Composition.ContainerConfiguration";
    }
}
