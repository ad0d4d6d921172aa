namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// The side an instrument reports it is fitted on, as the detected instrument's FittedOnSide
    /// number carries it (0 none, 1 left, 2 right; the numbers the detection converters write).
    /// </summary>
    internal enum FittedOnSide
    {
        None = 0,
        Left = 1,
        Right = 2,
    }
}
