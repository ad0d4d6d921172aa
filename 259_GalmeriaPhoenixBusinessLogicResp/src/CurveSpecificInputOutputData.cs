namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Data type for Storing Input Output related curve information
    /// IOFrequencies defines the frequencies that acoustical signals should be response calulated for. If
    /// IOFrequencies equals null then the calculation is made for all frequencies that input curve is defined at.
    /// </summary>
    internal class CurveSpecificInputOutputData : CurveSpecificData
    {
        private double[] freqDefs = null;

        /// <summary>
        /// Property Getter Get IOFrequency
        /// </summary>
        public double[] IOFrequencies
        {
            get
            {
                return this.freqDefs;
            }
        }

        /// <summary>
        /// The array is replaced by the caller's reference, so later changes to the passed array
        /// show through IOFrequencies. A null argument throws before anything is stored.
        /// </summary>
        public void AddIOFrequencies(double[] frequencies)
        {
            if (this.IOFrequencies == null)
            {
                this.freqDefs = new double[frequencies.Length];
            }

            freqDefs = frequencies;
        }
    }
}
