/*
 * Turns a per-side calibration result into per-side measurement data. Each side that is present
 * gets a new RemData whose OutputSpectrum is that side's CalibrationSpectrum, and every other
 * RemData field keeps its default.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Extensions;

public static class RemCalibrationExtensions
{
    public static Sideable<RemData> ToSideableRemData(this Sideable<RemCalibration> remCalibrations)
    {
        return new Sideable<RemData>
        {
            Left = remCalibrations?.Left == null ? null : new RemData
            {
                OutputSpectrum = remCalibrations.Left.CalibrationSpectrum
            },
            Right = remCalibrations?.Right == null ? null : new RemData
            {
                OutputSpectrum = remCalibrations.Right.CalibrationSpectrum
            }
        };
    }
}
