using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Galmeria.Phoenix.HardwareAbstraction.Composition")]
