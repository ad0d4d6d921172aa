using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Maps dash-like characters that Japanese input can produce to ASCII '-'.
    /// </summary>
    [Export(typeof(IInputConverter), IsSingleton = true)]
    public class MinusConverter : IInputConverter
    {
        public bool CanConvert(char character)
        {
            switch (character)
            {
                case '-': /* HYPHEN-MINUS, use by default on keyboard */
                case '－': /* full-width hyphen-minus */
                case '﹣': /* small hyphen-minus */
                // The prolonged sound mark is treated as a minus because it appears in place of
                // '-' in full-width typing.
                case 'ー': /* Katakana-Hiragana Prolonged Sound Mark, full-width */
                case '−': /* Minus sign, i.e. the mathematical operation symbol */
                    return true;

                default:
                    return false;
            }
        }

        public string Convert(char character)
        {
            // hyphen-minus is the default on qwerty keyboard.
            return "-";
        }
    }
}
