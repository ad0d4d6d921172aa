/*
 * Keeps WPF menus at the standard drop alignment by writing false into the private static field
 * behind SystemParameters.MenuDropAlignment through reflection. It also re-applies this whenever
 * that system parameter reports a change.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// Implements the menu drop alignment fix.
    /// </summary>
    public static class MenuDropAlignment
    {
        private static readonly FieldInfo menuDropAlignmentField;

        /// <summary>
        /// Runs once, on the first use of this class, so calling EnsureStandardAlignment also
        /// subscribes to later changes.
        /// </summary>
        static MenuDropAlignment()
        {
            // If the field cannot be found, it stays null and EnsureStandardAlignment does
            // nothing.
            menuDropAlignmentField = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
        }

        private static void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("MenuDropAlignment"))
            {
                EnsureStandardAlignment();
            }
        }

        /// <summary>
        /// Ensures the standard alignment.
        /// </summary>
        public static void EnsureStandardAlignment()
        {
            if (SystemParameters.MenuDropAlignment && menuDropAlignmentField != null)
            {
                // A null target is passed because the field is static.
                menuDropAlignmentField.SetValue(null, false);
            }
        }
    }
}
