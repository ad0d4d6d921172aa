/*
 * Starts live curve collection for the given sides and level, and stops that preview.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface IMeasurementPreviewCollector
    {
        void Start(Sideable<LiveCurvesSet> collectLiveData, Side measurementSides, LevelId measurementLevel);
        void StopPreview();
    }
}
