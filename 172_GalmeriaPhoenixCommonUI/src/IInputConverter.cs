/*
 * CanConvert tells whether Convert handles a character; Convert turns a single character into a
 * string.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IInputConverter
    {
        bool CanConvert(char character);

        string Convert(char character);
    }
}
