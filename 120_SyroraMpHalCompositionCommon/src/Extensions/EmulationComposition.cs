/*
 * Points the shared loader at the emulation composition assembly and its ContainerConfiguration
 * type. It searches this library's folder and two Emulation\Medium folders, and includes their
 * subfolders.
 */
namespace Syrora.MpHal.Composition.Common.Extensions
{
    public sealed class EmulationComposition : AssemblyDependantComposition
    {
        /// <summary>
        /// Each read returns a new instance, so AttemptedLoad and the plugin folder are not shared
        /// between reads.
        /// </summary>
        public static AssemblyDependantComposition Composition => new EmulationComposition();

        public override string AssemblyName => @"Syrora.MpHal.Composition.Emulation.dll";

        private readonly string[] searchFolders = new[] { "", @"Emulation\Medium\", @"..\Emulation\Medium\" };

        public override string[] SearchFolders => searchFolders;

        public override string AssemblyType => @"Syrora.MpHal.Composition.Emulation.ContainerConfiguration";

        protected override bool UseRecursiveSearch => true;
    }
}
