/*
 * Builds a picker row's automation id by searching the parameter's item source for the row that
 * holds the program. It is usable from XAML as a markup extension that returns itself.
 */
using System.Collections;
using System.Globalization;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;

/// <summary>
/// The automation id of a program row in the picker popup: its position in the list given as the parameter
/// (counted from 1), e.g. RemoteControl_ProgramPickerPopup_Program2_Label.
/// </summary>
public sealed class ProgramPickerItemToAutomationIdConverter : IValueConverter, IMarkupExtension
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not HearingAidProgram program)
        {
            return null;
        }

        var position = 0;
        // Rows are counted from 1. If the parameter is not an items view or no row holds the
        // program, position stays 0.
        if (parameter is ItemsView { ItemsSource: IEnumerable items })
        {
            var index = 0;
            foreach (var item in items)
            {
                index++;
                if (item is ProgramPickerPopupItemUiModel row && Equals(row.PickerItem, program))
                {
                    position = index;
                    break;
                }
            }
        }

        // With no position found, the program's Id is used instead; e.g. Id 4 gives
        // RemoteControl_ProgramPickerPopup_Program4_Label.
        return $"RemoteControl_ProgramPickerPopup_Program{(position > 0 ? position : program.Id)}_Label";
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
