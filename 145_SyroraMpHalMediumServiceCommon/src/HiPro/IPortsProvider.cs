/*
 * Lists port names and maps each name to its value string.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro;

public interface IPortsProvider
{
    string[] Ports { get; }
    string GetPortValue(string portName);
}
