using Syrora.OneApp.Module.HearingFitness.Core.Models;
using System.Diagnostics.CodeAnalysis;
using Bindables.Maui;
using Microsoft.Maui.Controls.Shapes;
using Path = Microsoft.Maui.Controls.Shapes.Path;

namespace Syrora.OneApp.Module.HearingFitness.UI.DailyGoal.RoundedPicker;

[XamlFilePath("DailyGoal/RoundedPicker/RoundedPicker.xaml")]
public partial class RoundedPicker : AbsoluteLayout
{
    [BindableProperty(typeof(IList<RoundedPickerItem>), OnPropertyChanged = nameof(OnRepaintRequiredPropertyChanged))]
    public static readonly BindableProperty ItemsProperty;

    [BindableProperty(typeof(RoundedPickerItem), BindingMode = BindingMode.TwoWay, OnPropertyChanged = nameof(OnSelectedItemPropertyChanged))]
    public static readonly BindableProperty SelectedItemProperty;

    [BindableProperty(typeof(double), OnPropertyChanged = nameof(OnRepaintRequiredPropertyChanged))]
    public static readonly BindableProperty ThicknessProperty;

    [BindableProperty(typeof(bool), BindingMode = BindingMode.OneWayToSource)]
    public static readonly BindableProperty IsInteractingProperty;

    private const double StartAngle = 45;
    private const double EndAngle = 315;
    private readonly List<PickerPointAndLabelControlsHandler> _points = new();

    private double _arcRadius;
    /// <summary>
    /// This is the fill used to pick the first selection before any value is bound.
    /// </summary>
    private double _fillPercentage = 0.2;
    private Point _centerPoint;
    private Point _fingerStartPosition;
    private RoundedPickerItem _selfSelectedItem;

    private static void OnRepaintRequiredPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is RoundedPicker picker)
            picker.RepaintAll();
    }

    private static void OnSelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Select writes SelectedItem itself and records it in _selfSelectedItem first. This check
        // stops that write from coming back here and selecting again.
        if (bindable is RoundedPicker picker && picker.SelectedItem != null && picker._selfSelectedItem != picker.SelectedItem)
        {
            picker._selfSelectedItem = picker.SelectedItem;
            if (picker.Items is { Count: > 0 } && picker._points.Find(x => x.Item?.Value == picker.SelectedItem.Value)?.Filling is { } filling)
                picker.Select(filling, true);
        }
    }

    public RoundedPicker()
    {
        InitializeComponent();
        SizeChanged += (_, _) => OnSizeChanged();
    }

    public void PanOnPoint(GestureStatus status, double totalX, double totalY)
    {
        switch (status)
        {
            case GestureStatus.Started:
                IsInteracting = true;
                break;
            case GestureStatus.Running:
                // Pan totals are relative to where the gesture began. _fingerStartPosition is the
                // last snapped point, which Select sets when adjust is true.
                Point fingerPosition = new Point(_fingerStartPosition.X + totalX, _fingerStartPosition.Y + totalY);
                CalculateFillPercentage(fingerPosition);
                // While dragging, the face follows the raw finger fill without snapping. It snaps
                // on release.
                Select(_fillPercentage, false);
                break;
            case GestureStatus.Canceled:
            case GestureStatus.Completed:
                IsInteracting = false;
                Select(_fillPercentage, true);
                break;
        }
    }

    private void CalculateFillPercentage(Point fingerPosition)
    {
        double degree = GetDegreeOfTwoPoints(_centerPoint, fingerPosition);
        // Adjust degree based on start angle
        double adjustedDegree = (degree + 90) % 360;// Make start at 12:00 o'clock
        // The 270° span between StartAngle and EndAngle is the arc, so the fill runs from 0 to 1
        // along it. For example, a finger straight above the centre gives degree 90, adjusted 180,
        // and fill (180 - 45) / 270 = 0.5.
        _fillPercentage = (adjustedDegree - StartAngle) / (360 - (360 - EndAngle + StartAngle));

        // Clamp the fill percentage between 0 and 1
        _fillPercentage = Math.Clamp(_fillPercentage, 0, 1);
    }

    private void OnSizeChanged()
    {
        if (Height <= 1 || Width <= 1)
            return;

        // A control that is too short for its width only gets a new HeightRequest. The resulting
        // SizeChanged then does the layout.
        if (Height < Width * 0.75)
        {
            HeightRequest = Width * 0.8;
            return;
        }

        _centerPoint = new Point(Width / 2, Height / 2);
        // For example, a width of 400 and height of 320 give min(400, 384) / 4 = 96.
        _arcRadius = Math.Min(Width, Height * 1.2) / 4;
        InsideLabel.FontSize = _arcRadius;
        RepaintAll();
    }

    private void RepaintPath(Path path, double fill)
    {
        // A zero fill would make the arc's start and end the same point and draw nothing, so a
        // tiny sweep is kept instead.
        if (fill == 0) fill = 0.01;
        Point start = GetPointMovedBy(_centerPoint, _arcRadius, StartAngle);
        double endDegree = StartAngle + (360 - (360 - EndAngle + StartAngle)) * fill; // Adjust for custom start and end angles
        Point end = GetPointMovedBy(_centerPoint, _arcRadius, endDegree);

        path.StrokeThickness = Thickness;
        path.Data = new PathGeometry
        {
            Figures = new PathFigureCollection
            {
                new PathFigure
                {
                    StartPoint = start,
                    Segments = new PathSegmentCollection
                    {
                        new ArcSegment(end, new Size(_arcRadius, _arcRadius), 0, SweepDirection.Clockwise, endDegree - StartAngle >= 180)
                    }
                }
            }
        };
    }

    private void RepaintPoints()
    {
        // Items are spaced evenly over the 270° arc, with the first at StartAngle and the last at
        // EndAngle.
        double step = (360 - (360 - EndAngle + StartAngle)) / (Items.Count - 1); // Adjust step calculation
        BatchBegin();
        for (int i = 0; i < Items.Count; i++)
        {
            PickerPointAndLabelControlsHandler newPickerControl;
            // Existing point handlers are reused by index, so repainting does not add duplicate
            // controls.
            if (_points.Count > i)
            {
                newPickerControl = _points[i];
            }
            else
            {
                newPickerControl = new PickerPointAndLabelControlsHandler(this, new Command(OnPointTap));
                _points.Add(newPickerControl);
            }

            Point point = GetPointMovedBy(_centerPoint, _arcRadius, StartAngle + i * step); // Adjust for custom start angle
            double percent = i / (double)(Items.Count - 1);
            newPickerControl.Set(Items[i], percent, point, _centerPoint, Thickness);
        }

        BatchCommit();
    }

    private void RepaintAll()
    {
        if (Items == null || Items.Count == 0) return;
        RepaintPath(PathRim, 1);
        RepaintPoints();
        Select(_fillPercentage, true);
    }

    private void Select(double fill, bool adjust)
    {
        if (_points.Count == 0) return;

        // The point whose Filling is closest to the fill wins. On a tie, the earlier point wins.
        PickerPointAndLabelControlsHandler nearest = _points.OrderBy(x => Math.Abs(fill - x.Filling)).First();

        InsideLabel.Text = $"{nearest.Item.Value:F0}";
        _selfSelectedItem = nearest.Item;
        SelectedItem = _selfSelectedItem;
        // When adjusting, the stored fill snaps to the chosen point. Otherwise it keeps the raw
        // value.
        _fillPercentage = adjust ? nearest.Filling : fill;

        RepaintPath(PathFace, _fillPercentage);

        foreach (PickerPointAndLabelControlsHandler point in _points)
        {
            string state = "Unmarked";

            if (point == nearest)
            {
                state = "Selected";
            }
            else if (point.Filling < nearest.Filling)
            {
                state = "Marked";
            }

            point.SetPointIsSelected(state == "Selected");
            point.SetVisualState(state);
        }

        if (adjust)
        {
            _fingerStartPosition = nearest.GetPointPosition();
        }
    }

    private void OnPointTap(object parameter)
    {
        if (parameter is double value)
        {
            IsInteracting = false;
            Select(value, true);
        }
    }

    private static Point GetPointMovedBy(Point startPoint, double distance, double degree)
    {
        Point newPoint = new Point(startPoint.X - distance * Math.Sin(DegreeToRadians(degree)),
            startPoint.Y + distance * Math.Cos(DegreeToRadians(degree)));
        return newPoint;
    }

    private static double GetDegreeOfTwoPoints(Point referencePoint, Point point)
    {
        double deltaX = point.X - referencePoint.X;
        double deltaY = point.Y - referencePoint.Y;
        return RadiansToDegree(Math.Atan2(deltaY, deltaX) + Math.PI);
    }

    private static double DegreeToRadians(double degrees) => degrees * (Math.PI / 180.0);

    public static double RadiansToDegree(double radians) => radians * (180.0 / Math.PI);
}
