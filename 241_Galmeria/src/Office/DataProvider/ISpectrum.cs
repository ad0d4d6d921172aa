namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Values by frequency, kept in ascending frequency order.
    /// </summary>
    public interface ISpectrum
    {
        int Count { get; }
        double[] Frequencies { get; }
        double[] Values { get; }

        void Insert(double frequency, double value);
        bool RemoveAt(double frequency);
        void Clear();
        bool IsEmpty();
        ISpectrum Clone();
    }
}
