global using Syrora.MpHal.ChipControllerInterface;
global using Syrora.MpHal.ChipService.DataTypes;
global using Syrora.MpHal.ChipService.Queue;
global using Syrora.MpHal.ChipService.Session;
global using Syrora.MpHal.ChipService.TransitionStrategy;
global using Syrora.MpHal.HardwareAbstractionInterfaces;
global using Syrora.MpHal.HardwareAbstractionInterfaces.Ninjago;
global using Syrora.MpHal.HearingInstrumentContracts;
global using Syrora.MpHal.LoggingInterface;
global using Syrora.MpHal.MediumServiceInterface;
global using Syrora.MpHal.Ninjago;
global using Syrora.MpHal.Ninjago.InstrumentChannels;
global using Syrora.MpHal.Ninjago.Logical;
global using Syrora.MpHal.Ninjago.Streaming;
global using Syrora.MpHal.Ninjago.Streaming.DataTypes;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Syrora.MpHal.ChipService.Test")]
