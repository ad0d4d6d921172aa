/*
 * Holds what reading a trimmer yields: an optional plain trimmer, matrix trimmer and properties.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    internal class TrimmerState
    {
        public Trimmer? TrimmerValue { get; set; }

        public MatrixTrimmer? MatrixTrimmerValue { get; set; }

        public TrimmerPropertiesBase? TrimmerProperty { get; set; }
    }
}
