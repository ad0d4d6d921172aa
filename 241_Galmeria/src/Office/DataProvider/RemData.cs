namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// The real-ear measurements of both sides; a side without a measurement is null.
    /// </summary>
    public class RemData : IRemData
    {
        public RemData()
        {
            MeasurementData = new Sideable<IRealEarMeasurement>();
        }

        public ISideable<IRealEarMeasurement> MeasurementData { get; set; }

        public IRemData Clone()
        {
            var clone = new RemData();
            foreach (StrictSide side in StrictSide.Sides)
            {
                if (MeasurementData[side] != null)
                {
                    clone.MeasurementData[side] = MeasurementData[side].Clone();
                }
            }

            return clone;
        }
    }
}
