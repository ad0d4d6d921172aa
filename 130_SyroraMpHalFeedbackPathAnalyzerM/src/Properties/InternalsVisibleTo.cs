using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade")]
