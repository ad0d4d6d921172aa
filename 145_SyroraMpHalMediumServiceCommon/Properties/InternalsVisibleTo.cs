// Friend assemblies (GenerateAssemblyInfo is off in this tree, so the attribute is written here).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Syrora.MpHal.MediumService.Windows")]
