/*
 * Tells the shared on-demand loader to find the TelririaProgrammer assembly only in this library's
 * own directory and to run that assembly's ContainerConfiguration against the service collection.
 */
namespace Syrora.MpHal.Composition.Common.Core.Extensions {
    public sealed class TelririaProgrammerComposition : AssemblyDependentComposition {
        private readonly string[] searchFolders = [""];

        public override string AssemblyName => "Syrora.MpHal.MediumService.TelririaProgrammer.dll";
        public override string[] SearchFolders => searchFolders;
        public override string AssemblyType => "Syrora.MpHal.MediumService.TelririaProgrammer.Composition.ContainerConfiguration";
    }
}
