/*
 * A pill-shaped segmented progress bar: a Grid that splits 1–100 percent into NumberOfFields equal
 * columns, each holding a ProgressBarElement keyed by its StepProgress range. Setting
 * NumberOfFields rebuilds the columns and the range dictionary, then recolors them. Setting
 * ProgressPercent or StatusProgress only recolors the existing segments from that dictionary,
 * pairing the new value with the other property's current value. Segments wholly below the percent
 * show Success, the one that contains it shows Active or Failed, and later ones show None. A
 * change in width or height resets the rounded clip.
 */
using System.Collections.Generic;
using Bindables.Maui;
using CommunityToolkit.Maui.Core.Extensions;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using ProgressState = Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar.ProgressState;
using StepProgress = Syrora.OneApp.Lib.UI.Core.Utils.Progress.StepProgress;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class StepProgressBarControl : Grid
{
    /// <summary>
    /// Static readonly with no initializer, so the defaults are 0 and default(ProgressState).
    /// </summary>
    private static readonly int NumberValueDefault;
    private static readonly ProgressState ProgressStateDefault;
    /// <summary>
    /// Null until NumberOfFields first changes, so until then percent and status changes update
    /// nothing.
    /// </summary>
    private Dictionary<StepProgress, ProgressBarElement>? _dictionaryFields;

    [BindableProperty(typeof(int), DefaultValueField = nameof(NumberValueDefault), OnPropertyChanged = nameof(OnNumberOfFieldsPropertyChanged))]
    public static readonly BindableProperty NumberOfFieldsProperty;

    [BindableProperty(typeof(int), DefaultValueField = nameof(NumberValueDefault), OnPropertyChanged = nameof(OnProgressPercentPropertyChanged))]
    public static readonly BindableProperty ProgressPercentProperty;

    [BindableProperty(typeof(ProgressState), DefaultValueField = nameof(ProgressStateDefault), OnPropertyChanged = nameof(OnStatusProgressPropertyChanged))]
    public static readonly BindableProperty StatusProgressProperty;

    /// <summary>
    /// Initializes a new instance of the <see cref="StepProgressBarControl"/> class.
    /// </summary>
    public StepProgressBarControl()
    {
        ColumnSpacing = 2;
        HeightRequest = 32;
        HorizontalOptions = LayoutOptions.Fill;
    }

    private static void OnNumberOfFieldsPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        if (bindable is StepProgressBarControl control && newvalue is int newNumberOfFields)
        {
            control.UpdateLayoutFields(newNumberOfFields);
        }
    }

    private static void OnProgressPercentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        if (bindable is StepProgressBarControl control && newvalue is int newProgressPercent)
        {
            control.UpdateStatesBarFields(newProgressPercent, control.StatusProgress);
        }
    }

    private static void OnStatusProgressPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        if (bindable is StepProgressBarControl control && newvalue is ProgressState newProgressState)
        {
            control.UpdateStatesBarFields(control.ProgressPercent, newProgressState);
        }
    }

    private void UpdateLayoutFields(int numberFields)
    {
        // Replaces the old map; its elements leave the grid when ClearCurrentProgressGrid clears
        // the children.
        _dictionaryFields = new Dictionary<StepProgress, ProgressBarElement>();

        // Integer division: 3 fields give a step of 33, so the ranges are 1–33, 34–66 and 67–99,
        // and 100 falls past every limit. Zero fields gives a step of 0 and no fields.
        var stepSize = numberFields > 0 ? 100 / numberFields : 0;
        ClearCurrentProgressGrid();

        for (var i = 0; i < numberFields; i++)
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var barField = new ProgressBarElement() { Status = ProgressState.None };

            // With 4 fields the step is 25, so i = 1 gets the range 26–50.
            var initialStepPoint = i * stepSize + 1;
            _dictionaryFields.Add(new StepProgress(initialStepPoint, (i + 1) * stepSize), barField);

            UpdateProgressGridWithNewBarField(barField, i);
        }

        // Applies the current percent and status right away so new segments don't all stay None.
        UpdateStatesBarFields(ProgressPercent, StatusProgress);
    }

    private void ClearCurrentProgressGrid()
    {
        Children.Clear();
        ColumnDefinitions.Clear();
    }

    private void UpdateProgressGridWithNewBarField(ProgressBarElement barField, int i)
    {
        // The cast picks the BindableObject overload of SetColumn.
        SetColumn((BindableObject)barField, i);
        Add(barField);
    }

    private void UpdateStatesBarFields(int percent, ProgressState status)
    {
        if (_dictionaryFields is not null)
        {
            foreach (var pair in _dictionaryFields)
            {
                var (key, value) = pair;
                // Range checks come before the status check, so Failed marks only the segment
                // holding the percent: with 3 fields, 50 and Failed give Success, Failed, None; 0
                // leaves all None; 100 is past every limit and gives all Success whatever the
                // status.
                value.Status = percent switch
                {
                    _ when percent < key.Initial => ProgressState.None,
                    _ when percent > key.Limit => ProgressState.Success,
                    _ when status is ProgressState.Failed => ProgressState.Failed,
                    _ => ProgressState.Active
                };
            }
        }
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // Width and Height are only known after layout, so the clip is rebuilt whenever either one
        // changes.
        if (propertyName is "Width" or "Height")
        {
            UpdateClip();
        }
    }

    private void UpdateClip()
    {
        // Waits until layout has produced a positive size before building a clip.
        if (Width <= 0 || Height <= 0)
        {
            return;
        }

        // Half the height rounds the ends fully: at the requested height of 32 the radius is 16.
        var radius = Height / 2;

        Clip = new RoundRectangleGeometry(new CornerRadius(radius), new Microsoft.Maui.Graphics.Rect(0, 0, Width, Height));
    }
}
