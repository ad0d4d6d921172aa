global using Syrora.MpHal.ChipService.Queue;
global using Syrora.MpHal.ChipService.TransitionStrategy;
global using Syrora.MpHal.HardwareAbstractionInterfaces;
global using Syrora.MpHal.HearingInstrumentContracts;
global using Syrora.MpHal.LoggingInterface;
global using Syrora.MpHal.Ninjago;
global using Syrora.MpHal.Ninjago.Logical;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Syrora.MpHal.ChipService.Test")]
