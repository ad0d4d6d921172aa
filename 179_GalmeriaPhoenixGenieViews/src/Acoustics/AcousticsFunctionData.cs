using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Acoustics
{
	/// <summary>
	/// Bindable description of one acoustic category, holding its selectable options and the
	/// current selection.
	/// </summary>
	public class AcousticsFunctionData : PhoenixLanguageAwareBase
	{
		/// <summary>
		/// Id for the acoustics function.
		/// </summary>
		public string Id
		{
			get
			{
				return GetBackingValue<string>(nameof(Id));
			}

			set
			{
				SetBackingValue(value, nameof(Id));
			}
		}

		/// <summary>
		/// Label key value.
		/// </summary>
		[LanguageChangeAware]
		public string LabelKey
		{
			get
			{ return GetBackingValue<string>(nameof(LabelKey)); }

			set
			{ SetBackingValue(value, nameof(LabelKey)); }
		}

		/// <summary>
		/// Selected item.
		/// </summary>
		public UICommand SelectedItem
		{
			get
			{ return GetBackingValue<UICommand>(nameof(SelectedItem)); }

			set
			{ SetBackingValue(value, nameof(SelectedItem)); }
		}

		/// <summary>
		/// Visibility of the function.
		/// </summary>
		public bool IsVisible
		{
			get
			{ return GetBackingValue<bool>(nameof(IsVisible)); }

			set
			{ SetBackingValue(value, nameof(IsVisible)); }
		}

		/// <summary>
		/// Available options.
		/// </summary>
		public UICollection<UICommand> Options
		{
			get
			{
				return options;
			}
		}

		/// <summary>
		/// Read-only so bindings always see the same collection instance; callers refill it with
		/// Reset instead of replacing it.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Because of binding properties.")]
		private readonly UICollection<UICommand> options = [];
	}
}
