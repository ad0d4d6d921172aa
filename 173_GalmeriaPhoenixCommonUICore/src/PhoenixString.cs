/*
 * Holds a string set from XAML element content into Value, plus string-typed metadata attributes;
 * ToString returns Value, which may be null.
 */
namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Windows.Markup;

    [ContentProperty("Value")]
    public class PhoenixString
    {
        public string Value { get; set; }
        public string Comment { get; set; }
        public string Hidden { get; set; }
        public string ReadOnly { get; set; }
        public string MaxLength { get; set; }

        public override string ToString()
        {
            return Value;
        }

        public bool IsNull
        {
            get
            {
                return Value == null;
            }

            // Setting true clears Value to null; setting false turns a null Value into an empty
            // string but keeps any existing text.
            set
            {
                if (value)
                {
                    Value = null;
                    return;
                }

                if (Value == null)
                {
                    Value = "";
                }
            }
        }

        public PhoenixString()
        {
            Value = "";
        }
    }
}
