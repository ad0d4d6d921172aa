/*
 * REM data: one real-ear measurement per side, cloneable.
 */
namespace Galmeria.Office.DataProvider
{
    public interface IRemData
    {
        ISideable<IRealEarMeasurement> MeasurementData { get; set; }

        IRemData Clone();
    }
}
