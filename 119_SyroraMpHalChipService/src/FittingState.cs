namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Known values of the fitting state of an instrument.
    /// </summary>
    public static class FittingState
    {
        /// <summary>
        /// Plain strings, compared against the value read under HiidKeys.FittingState.
        /// </summary>
        public const string New = "New";
        public const string Incomplete = "Incomplete";
        public const string Completed = "Completed";
    }
}
