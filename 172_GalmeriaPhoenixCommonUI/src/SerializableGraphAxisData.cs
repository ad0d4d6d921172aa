namespace Galmeria.Phoenix.CommonUI
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Xml.Serialization;
	using OxyPlot;
	using OxyPlot.Annotations;
	// No part holds this namespace: using Galmeria.Phoenix.Core;

	/// <summary>
	/// XML root holding one configuration per axis. IsNullable = false omits a null axis instead of
	/// writing it as nil.
	/// </summary>
	[Serializable]
	public class GraphAxisConfiguration
	{
		[XmlElement("XAxis", IsNullable = false)]
		public SerializableGraphAxisData XAxis { get; set; }

		[XmlElement("YAxis", IsNullable = false)]
		public SerializableGraphAxisData YAxis { get; set; }
	}

	public class GraphAxisData : SerializableGraphAxisData
	{
		public GraphAxisData()
		{
			// Axes are visible unless explicitly hidden.
			ShowAxis = true;
		}

		/// <summary>
		///     Gets or sets a value whether the axis should be shown in the graph or not.
		/// </summary>
		public bool ShowAxis
		{
			get { return GetBackingValue<bool>(); }
			set { SetBackingValue(value); }
		}

		/// <summary>
		///     Gets or sets the label key. Relevant for Resources keys.
		/// </summary>
		public string LabelKey
		{
			get { return GetBackingValue<string>(); }
			set
			{
				SetBackingValue(value);
				// Label is computed from LabelKey, so a new key must announce a Label change too.
				RaisePropertyChanged(nameof(Label));
			}
		}

		/// <summary>
		///     Gets or sets the label key format string. Required for formatting strings similar to "{0}:" etc.
		/// </summary>
		public string LabelKeyFormatString
		{
			get { return GetBackingValue<string>(); }
			set { SetBackingValue(value); }
		}

		/// <summary>
		///     Gets the axis label in the configured locale.
		/// </summary>
		[LanguageChangeAware]
		public string Label
		{
			get
			{
				// With no key the label is an empty string, never null. The lookup uses Locale as
				// it is at read time.
				return !string.IsNullOrEmpty(LabelKey)
					? LabelKey.GetString(Locale)
					: string.Empty;
			}
		}

		/// <summary>
		///     Gets or sets the language key used to look up the localized axis label.
		/// </summary>
		public string Locale
		{
			get { return GetBackingValue<string>(); }
			set { SetBackingValue(value); }
		}

		/// <summary>
		///     Localized string for label key. Can be either a Dictionary Source Key value or a Member path of an object.
		///     Label property of Axis object is used, if the LabelsSource is null.
		///     It can be an Enum, Resources or List objects.
		///     If it is a list of objects with a Label property, LabelMemberPath should be not null.
		/// </summary>
		public System.Collections.IEnumerable LabelsSource
		{
			get { return GetBackingValue<System.Collections.IEnumerable>(); }
			set { SetBackingValue(value); }
		}

		/// <summary>
		///     This is the member path of the object bound to LabelsSource for retrieving LabelKey value for localization.
		/// </summary>
		public string LabelKeyMemberPath
		{
			get { return GetBackingValue<string>(); }
			set { SetBackingValue(value); }
		}

		/// <summary>
		/// Gets or sets where the axis title stands along the axis (0 start, 1 end; null: the axis' own default).
		/// </summary>
		public double? TitleHorizontalPosition
		{
			get { return GetBackingValue<double?>(); }
			set { SetBackingValue(value); }
		}
	}
}
