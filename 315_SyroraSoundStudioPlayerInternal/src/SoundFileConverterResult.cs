/*
 * Outcome of a conversion: the two-argument constructor carries an error flag and message, and the
 * other reports success with a mm:ss duration, leaving ErrorMessage null.
 */
namespace Syrora.SoundStudio.Player.Internal
{
    public class SoundFileConverterResult
    {
        public SoundFileConverterResult(bool hasErrors, string errorMessage)
        {
            this.HasErrors = hasErrors;
            this.ErrorMessage = errorMessage;
        }

        public SoundFileConverterResult(string duration)
        {
            this.HasErrors = false;
            this.Duration = duration;
        }

        public bool HasErrors { get; private set; }

        public string ErrorMessage { get; private set; }

        public string Duration { get; private set; }
    }
}
