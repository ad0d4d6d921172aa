/*
 * Opens the sheet explaining that the two instruments ran different programs.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Desync;

public interface IDesynchronizedFlow
{
    Task StartProgramDesynchronizedInfoAsync();
}
