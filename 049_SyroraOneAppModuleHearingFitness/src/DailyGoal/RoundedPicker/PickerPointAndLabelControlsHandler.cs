/*
 * Pairs a tappable point with its text label on a parent AbsoluteLayout for one rounded picker
 * item. The constructor adds both controls and wires the point's touch command. Set stores the
 * item and filling, places the point, and pushes the label outward from a center point. RemoveFrom
 * detaches both controls, and visual state is applied to both together.
 */
using Syrora.OneApp.Module.HearingFitness.Core.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Numerics;
using System.Windows.Input;

namespace Syrora.OneApp.Module.HearingFitness.UI.DailyGoal.RoundedPicker
{
    /// <summary>
    /// Component wannabe for picker point with label.
    /// </summary>
    internal class PickerPointAndLabelControlsHandler
    {
        private readonly PickerPointLabel _pickerLabel = new PickerPointLabel();

        private readonly PickerPoint _pickerPoint = new PickerPoint();

        public PickerPointAndLabelControlsHandler(AbsoluteLayout parent, ICommand clickCommand)
        {
            parent.Children.Add(_pickerPoint);
            parent.Children.Add(_pickerLabel);
            this._pickerPoint.TouchDownGesture.Command = clickCommand;
        }

        /// <summary>
        /// Set filling in percentage.
        /// </summary>
        public double Filling { get; private set; }

        public RoundedPickerItem Item { get; private set; }

        public void Set(
            RoundedPickerItem item,
            double filling,
            Point pointPosition,
            Point center,
            double thickness)
        {
            this.Filling = filling;
            this.Item = item;
            // A touch on the point passes this filling to the click command.
            this._pickerPoint.TouchDownGesture.CommandParameter = filling;
            this._pickerPoint.SetPosition(pointPosition);
            this._pickerPoint.SetSize(thickness);

            // The point must differ from the center, since normalizing a zero vector gives NaN
            // components.
            var direction = new Vector2((float)(pointPosition.X - center.X), (float)(pointPosition.Y - center.Y));
            direction = Vector2.Normalize(direction);

            // The label sits two thicknesses beyond the point along the outward direction, e.g.
            // point (100,0), center (0,0), thickness 10 gives a label at (120,0).
            var labelPositionX = pointPosition.X + (thickness * 2) * direction.X;
            var labelPositionY = pointPosition.Y + (thickness * 2) * direction.Y;
            this._pickerLabel.SetPosition(labelPositionX, labelPositionY);
            // F0 shows a whole number, so a value of 7.6 reads "8h".
            this._pickerLabel.Text = $"{item.Value:F0}h";

            // This is assigned only while the id is null, so later Set calls keep the id built
            // from the first label.
            this._pickerPoint.AutomationId ??= "HearingFitness_DailyGoalView_RoundedPicker_Item" + this._pickerLabel.Text;
        }

        public void RemoveFrom(AbsoluteLayout parent)
        {
            parent.Children.Remove(_pickerPoint);
            parent.Children.Remove(_pickerLabel);
        }

        public void SetVisualState(string visualState)
        {
            this._pickerPoint.SetVisualState(visualState);
            this._pickerLabel.SetVisualState(visualState);
        }

        public Point GetPointPosition()
        {
            // This adds the translation offset to the layout position.
            return new Point(this._pickerPoint.X + this._pickerPoint.TranslationX,
                this._pickerPoint.Y + this._pickerPoint.TranslationY);
        }

        public void SetPointIsSelected(bool value)
        {
            this._pickerPoint.IsSelected = value;
        }
    }
}
