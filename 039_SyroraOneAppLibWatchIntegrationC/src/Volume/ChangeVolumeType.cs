/*
 * Direction of a volume step: up or down, with implicit values zero and one.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;

public enum ChangeVolumeType
{
	Up,
	Down
}
