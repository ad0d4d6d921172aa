namespace Galmeria.Phoenix.CommonUI
{
    using System.Collections.Generic;

    /// <summary>
    /// A range of various useful values for motor distributions.
    /// </summary>
    public class PhoenixRange
    {
        /// <summary>
        /// Gets or sets the x value where the range starts.
        /// </summary>
        public double From { get; set; }

        /// <summary>
        /// Gets or sets the x value where the range ends.
        /// </summary>
        public double To { get; set; }

        /// <summary>
        /// Gets or sets a set of ZLevels.
        /// </summary>
        public IEnumerable<double> ZLevels { get; set; }
    }
}
