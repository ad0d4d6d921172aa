/*
 * A ComboBox that keeps its open drop-down popup lined up with the bottom of the box. Each
 * template application looks up the PART_Popup template part. On every layout pass while the popup
 * is open, it compares in screen coordinates where the popup should sit with where it actually is.
 * If the gap exceeds 2 pixels, it nudges HorizontalOffset and puts it back, which makes the popup
 * reposition.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    public class BackgroundComboBox : ComboBox
    {
        private Popup dropDownPopup;

        public static readonly DependencyProperty AnimateDropDownArrowProperty = DependencyProperty.Register(
            "AnimateDropDownArrow", typeof(bool), typeof(BackgroundComboBox), new PropertyMetadata(true));

        public bool AnimateDropDownArrow
        {
            get { return (bool)GetValue(AnimateDropDownArrowProperty); }
            set { SetValue(AnimateDropDownArrowProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The handler is attached only while no popup has been found yet, so a later template
            // application after a popup was found adds no second handler.
            if (dropDownPopup == null)
            {
                LayoutUpdated += OnLayoutUpdated;
            }

            dropDownPopup = GetTemplateChild("PART_Popup") as Popup;
        }

        private void OnLayoutUpdated(object sender, System.EventArgs eventArgs)
        {
            // Workaround to the missing DropOffset property

            if (dropDownPopup?.IsOpen ?? false)
            {
                var panelLocation = this.PointToScreen(
                    new Point(dropDownPopup.HorizontalOffset, ActualHeight + dropDownPopup.VerticalOffset));

                var popupLocation = dropDownPopup.PointToScreen(new Point());
                var deltaPosition = panelLocation - popupLocation;

                // Example: offsets 0 and box height 30, with the popup top 3 pixels lower than the
                // box bottom, gives a delta of 3, which is over 2, so the popup gets nudged.
                if (deltaPosition.Length > 2)
                {
                    var temp = dropDownPopup.HorizontalOffset;
                    dropDownPopup.HorizontalOffset = temp + 0.1;
                    dropDownPopup.HorizontalOffset = temp;
                }
            }
        }
    }
}
