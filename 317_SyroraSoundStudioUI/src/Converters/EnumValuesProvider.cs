/*
 * Markup extension that, when XAML asks for its value, returns the array of all values of the enum
 * type given to its constructor.
 */
namespace Syrora.SoundStudio.UI.Converters
{
    using System;
    using System.Windows.Markup;

    public sealed class EnumValuesProvider : MarkupExtension
    {
        private readonly Type enumType;

        public EnumValuesProvider(Type enumType)
        {
            this.enumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(this.enumType);
        }
    }
}
