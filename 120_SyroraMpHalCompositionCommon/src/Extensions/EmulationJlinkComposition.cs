/*
 * Loads the JLink emulation medium service from the same three folders as the emulation
 * composition. With recursive search off, each folder is checked only for the file directly inside
 * it, never in its subfolders.
 */
namespace Syrora.MpHal.Composition.Common.Extensions
{
    public class EmulationJLinkComposition : AssemblyDependantComposition
    {
        public override string AssemblyName => @"Syrora.MpHal.MediumService.Emulation.JLink.dll";

        private readonly string[] searchFolders = new[] { "", @"Emulation\Medium\", @"..\Emulation\Medium\" };

        public override string[] SearchFolders => searchFolders;

        public override string AssemblyType => @"Syrora.MpHal.MediumService.Emulation.JLink.Composition.ContainerConfiguration";

        protected override bool UseRecursiveSearch => false;
    }
}
