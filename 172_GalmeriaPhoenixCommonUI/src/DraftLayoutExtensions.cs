using System;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Dependency properties required for the use case of the draft layout
	/// </summary>
	public static class DraftLayoutExtensions
	{
		/// <summary>
		/// Every accessor in this class throws ArgumentNullException for a null element.
		/// </summary>
		private const string ElementCannotBeNullMessage = "Element cannot be null";

		/// <summary>
		/// Register the attached dependency property of type boolean.
		/// </summary>
		public static readonly DependencyProperty IsDraftProperty =
			DependencyProperty.RegisterAttached("IsDraft", typeof(bool), typeof(DraftLayoutExtensions),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Register the attached dependency property of type string.
		/// </summary>
		public static readonly DependencyProperty DraftTextProperty =
			DependencyProperty.RegisterAttached("DraftText", typeof(string), typeof(DraftLayoutExtensions),
								new PropertyMetadata("DRAFT"));

		/// <summary>
		/// Setter dependency property attached to IsDraft.
		/// </summary>
		/// <param name="element">Element to set IsDraft to</param>
		/// <param name="value">boolean input</param>
		public static void SetIsDraft(DependencyObject element, bool value)
		{
			if(null == element)
			{
				throw new ArgumentNullException("element", ElementCannotBeNullMessage);
			}

			element.SetValue(IsDraftProperty, value);
		}

		/// <summary>
		/// Getter dependency property attached to IsDraft.
		/// </summary>
		/// <param name="element">Element</param>
		/// <returns>boolean value</returns>
		public static bool GetIsDraft(DependencyObject element)
		{
			if (null == element)
			{
				throw new ArgumentNullException("element", ElementCannotBeNullMessage);
			}

			return (bool)element.GetValue(IsDraftProperty);
		}

		/// <summary>
		/// Setter dependency property attached to DraftText.
		/// </summary>
		/// <param name="element">element to set draft text to</param>
		/// <param name="value">string value</param>
		public static void SetDraftText(DependencyObject element, string value)
		{
			if (null == element)
			{
				throw new ArgumentNullException("element", ElementCannotBeNullMessage);
			}

			element.SetValue(DraftTextProperty, value);
		}

		/// <summary>
		/// Getter dependency property attached to DraftText.
		/// </summary>
		/// <param name="element">element</param>
		/// <returns>string</returns>
		public static string GetDraftText(DependencyObject element)
		{
			if (null == element)
			{
				throw new ArgumentNullException("element", ElementCannotBeNullMessage);
			}

			return (string)element.GetValue(DraftTextProperty);
		}
	}
}
