/*
 * Maps a BeamType value to one of five objects held on the converter, one slot per handled enum
 * member, so a binding can choose content, brushes or similar per beam type without code. The
 * converter derives from DependencyObject, so the slots are dependency properties that can be set
 * in markup, and each defaults to null. Convert reads the slot's current value each time it runs,
 * so a changed slot only appears when the binding converts again.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.CustomerView
{
    public sealed class BeamTypeToObjectConverter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty WhenUnspecifiedProperty = DependencyProperty.Register("WhenUnspecified", typeof(object), typeof(BeamTypeToObjectConverter), new PropertyMetadata(null));

        public static readonly DependencyProperty WhenNothingProperty = DependencyProperty.Register("WhenNothing", typeof(object), typeof(BeamTypeToObjectConverter), new PropertyMetadata(null));

        public static readonly DependencyProperty WhenPictureProperty = DependencyProperty.Register("WhenPicture", typeof(object), typeof(BeamTypeToObjectConverter), new PropertyMetadata(null));

        public static readonly DependencyProperty WhenSceneProperty = DependencyProperty.Register("WhenScene", typeof(object), typeof(BeamTypeToObjectConverter), new PropertyMetadata(null));

        public static readonly DependencyProperty WhenSceneReversedProperty = DependencyProperty.Register("WhenSceneReversed", typeof(object), typeof(BeamTypeToObjectConverter), new PropertyMetadata(null));

        public object WhenUnspecified
        {
            get { return (object)GetValue(WhenUnspecifiedProperty); }
            set { SetValue(WhenUnspecifiedProperty, value); }
        }

        public object WhenNothing
        {
            get { return (object)GetValue(WhenNothingProperty); }
            set { SetValue(WhenNothingProperty, value); }
        }

        public object WhenPicture
        {
            get { return (object)GetValue(WhenPictureProperty); }
            set { SetValue(WhenPictureProperty, value); }
        }

        public object WhenScene
        {
            get { return (object)GetValue(WhenSceneProperty); }
            set { SetValue(WhenSceneProperty, value); }
        }

        public object WhenSceneReversed
        {
            get { return (object)GetValue(WhenSceneReversedProperty); }
            set { SetValue(WhenSceneReversedProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-BeamType input returns null instead of any slot.
            if (!(value is BeamType))
                return null;

            switch ((BeamType)value)
            {
                case BeamType.Unspecified:
                    return WhenUnspecified;
                case BeamType.Nothing:
                    return WhenNothing;
                case BeamType.Picture:
                    return WhenPicture;
                case BeamType.Scene:
                    return WhenScene;

                case BeamType.SceneReversed:
                    return WhenSceneReversed;

                // Any BeamType value without its own case, such as a number cast to the enum,
                // throws instead of returning null.
                default:
                    throw new ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// One-way only: a two-way binding through this converter throws when the target pushes a
        /// value back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
