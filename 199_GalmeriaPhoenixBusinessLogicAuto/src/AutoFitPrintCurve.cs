namespace Galmeria.Phoenix.BusinessLogic.AutoFit
{
    /// <summary>
    /// One curve of the AutoFit print-out: a target or measured response of one side at one input level.
    /// </summary>
    public class AutoFitPrintCurve
    {
        public int InputLevel { get; set; }

        public CurveType CurveType { get; set; }

        public Spectrum Spectrum { get; set; }

        public StrictSide Side { get; set; }
    }
}
