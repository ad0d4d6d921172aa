/*
 * Grid-based control exposing bindable text, icon, paragraph and message-type properties declared
 * through Bindables.Maui attributes; changing the message type re-tints the icon with light and
 * dark theme colors read from application resources.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.WFU.UI.Views
{
	public partial class IconLabel : Grid
	{
		[BindableProperty(typeof(string))]
		public static readonly BindableProperty TextProperty;

		[BindableProperty(typeof(ImageSource))]
		public static readonly BindableProperty IconSourceProperty;

		[BindableProperty(typeof(NoticeState), OnPropertyChanged = nameof(OnNoticeStatePropertyChanged))]
		public static readonly BindableProperty MessageTypeProperty;

		[BindableProperty(typeof(string))]
		public static readonly BindableProperty ParagraphProperty;

		public IconLabel()
		{
			InitializeComponent();
		}

		private static void OnNoticeStatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// A null or non-NoticeState new value is ignored, so the icon keeps its previous tint.
			if (bindable is IconLabel label && newValue is NoticeState state)
			{
				if (Application.Current is not null)
				{
					// Resource keys are built from the enum value's name, so a state named X looks
					// up "X_03_Light_Color" and "X_03_Dark_Color", and the active app theme picks
					// between them.
					label.Icon.SetAppThemeColor(TintedImage.TintColorProperty, light: Application.Current.GetResource<Microsoft.Maui.Graphics.Color>(state + "_03_Light_Color")!, dark: Application.Current.GetResource<Microsoft.Maui.Graphics.Color>(state + "_03_Dark_Color")!);
				}
			}
		}
	}
}
