/*
 * One-way binding converter that returns true when an ActInputState is anything but Valid and
 * false for a null value. Converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI.Support.Personalization
{
  public class IsActInputStateNotValidConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
      {
        return false;
      }

      return (ActInputState) value != ActInputState.Valid;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
