/*
 * Non-generic, object-valued form of the enum-match converter, since XAML cannot declare generic
 * types.
 */
#region

using System;
using System.Windows.Data;

#endregion

namespace Galmeria.Phoenix.CommonUI;

[ValueConversion(typeof(Enum), typeof(object))]
public class EnumMatchToObjectConverter : EnumMatchToObjectConverter<object>
{
}
