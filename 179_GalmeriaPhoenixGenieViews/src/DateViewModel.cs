/*
 * Holds a user-typed date as both raw text (DateString) and parsed value (DateValue), with a
 * culture short-date pattern and a tooltip listing validation errors. Parsing and formatting go
 * through a display converter built in the constructor. Validity comes from the errors stored
 * under this instance's error group in ValidationErrors, and a change to that group recomputes
 * IsDateValid and the tooltip. DateChanged fires when typed text parses to a date, and when
 * validity flips. On a language change the pattern is reloaded and the group's errors are
 * re-added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Shell;

namespace Galmeria.Phoenix.GenieViews
{
	public class DateViewModel : PhoenixLanguageAwareBase
	{
		private readonly Lazy<IOSCultureInfoProvider> osCultureInfoProvider;
		private readonly string errorGroupName;
		private readonly DateTime defaultDate;

		protected IValueConverter DateTimeConverter { get; }

		/// <summary>
		/// Starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event EventHandler DateChanged = (a, b) => {};

		/// <summary>
		/// Delegates all setup to the protected constructor, then copies the constraints.
		/// </summary>
		public DateViewModel(IEnumerable<Constraint> dateConstraints, Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, DateTime defaultDate, Lazy<IOSCultureInfoProvider> osCultureInfoProvider, Lazy<IEventAggregator> eventAggregator) : this(defaultDate, displayDateTimeProvider, osCultureInfoProvider, eventAggregator)
		{
			InitializeConstraints(dateConstraints);
		}

		/// <summary>
		/// The group name keys this instance's entries in ValidationErrors and filters which error
		/// changes it reacts to.
		/// </summary>
		protected DateViewModel(DateTime defaultDate, Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, Lazy<IOSCultureInfoProvider> osCultureInfoProvider, Lazy<IEventAggregator> eventAggregator, string groupName = "Date" ) : base(eventAggregator)
		{
			errorGroupName = groupName;

			ValidationErrors = new ConstraintErrorsContainer();
			ValidationErrors.AddErrorGroup(errorGroupName);
			ValidationErrors.ErrorsChanged += ValidationErrorsChanged;

			DateTimeConverter = new DateTimeToDisplayConverter(displayDateTimeProvider);
			this.osCultureInfoProvider = osCultureInfoProvider;
			this.defaultDate  = defaultDate;
			// Set directly, so DateString stays unset and DateChanged is not raised during
			// construction.
			DateValue = defaultDate;
			SetDatePattern();
			IsDateValid = true;
		}

		public virtual string DateString
		{
			get => GetBackingValue<string>();
			set
			{
				// DateValue changes only when the text parses; the raw text is stored either way,
				// so invalid input stays visible.
				DateTime? date = ConvertStringToDateTime(value);
				if (date != null)
				{
					DateValue = date.Value;
					DateChanged(this, EventArgs.Empty);
				}
				SetBackingValue(value);
				// True when the stored text differs from the formatted DateValue, for example
				// after unparseable input or a differently formatted but equivalent date.
				DateStringChanged = DateString != ConvertDateTimeToString(DateValue);
			}
		}

		public DateTime DateValue { get; private set; }

		public string DatePattern
		{
			get => GetBackingValue<string>();
			private set => SetBackingValue(value);
		}
		public string DateToolTip
		{
			get => GetBackingValue<string>();
			private set => SetBackingValue(value);
		}

		public bool IsDateValid
		{
			get => GetBackingValue<bool>();
			private set => SetBackingValue(value);
		}

		public bool DateStringChanged { get; private set; }

		public void SetDatePattern()
		{
			DatePattern = osCultureInfoProvider.Value.ShortDatePattern;
			UpdateDateToolTip();
		}

		public List<Constraint> DateConstraints
		{
			get => GetBackingValue<List<Constraint>>();
			private set => SetBackingValue(value);
		}

		public ConstraintErrorsContainer ValidationErrors
		{
			get => GetBackingValue<ConstraintErrorsContainer>();
			private set => SetBackingValue(value);
		}

		/// <summary>
		/// With a date, DateValue is set before DateString, and the setter then parses the
		/// formatted text back. With null, the text is cleared and DateValue reset to the default
		/// afterwards. In both cases the setter may raise DateChanged.
		/// </summary>
		public void Initialize(DateTime? baseDate)
		{
			if (baseDate != null)
			{
				DateValue = baseDate.Value;
				DateString = ConvertDateTimeToString(baseDate.Value);
			}
			else
			{
				DateString = string.Empty;
				DateValue = defaultDate;
			}

			// Cleared here because the text was set by code, not typed by the user.
			DateStringChanged = false;
			IsDateValid = ValidateDate();

			SetDatePattern();
		}

		protected virtual bool ValidateDate()
		{
			return ValidationErrors[errorGroupName].Count == 0;
		}

		private void ValidationErrorsChanged(object sender, ConstraintErrorsChangedEventArgs e)
		{
			// Changes to other groups in the shared container are ignored.
			if (e.PropertyName == errorGroupName)
			{
				bool oldState = IsDateValid;
				IsDateValid = ValidateDate();
				UpdateDateToolTip();
				if (oldState != IsDateValid)
				{
					// Raised only when validity flips, so a new error while already invalid does
					// not notify.
					DateChanged(this, e);
				}
			}
		}

		protected void UpdateDateToolTip()
		{
			// Example: the pattern followed by one error gives the pattern, then "<br/><i>", the
			// error text and "</i>".
			string toolTip = DatePattern;
			foreach (string error in ValidationErrors[errorGroupName])
			{
				toolTip = toolTip + "<br/><i>" + error.GetString() + "</i>";
			}
			DateToolTip = toolTip;
		}

		protected virtual string ConvertDateTimeToString(DateTime dateTime)
		{
			// With no converter, the current culture's short date format is used.
			return DateTimeConverter == null ? dateTime.ToShortDateString() : (string)DateTimeConverter.Convert(dateTime, typeof(string), null, CultureInfo.CurrentCulture);
		}

		protected virtual DateTime? ConvertStringToDateTime(string value)
		{
			if (DateTimeConverter == null)
			{
				if (DateTime.TryParse(value, out DateTime dt))
				{
					return dt;
				}

				return null;
			}
			else
			{
				// The `as` cast gives null when the converter returns something other than a
				// DateTime.
				return DateTimeConverter.ConvertBack(value, typeof(DateTime), default(DateTime), CultureInfo.CurrentCulture) as DateTime?;
			}
		}

		protected void InitializeConstraints(IEnumerable<Constraint> dateConstraints)
		{
			// With null, DateConstraints keeps whatever it held; otherwise it gets its own copy of
			// the sequence.
			if (dateConstraints != null)
			{
				DateConstraints = new List<Constraint>(dateConstraints);
			}
		}

		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged();

			// Runs before SetDatePattern, so the rebuilt tooltip sees the re-added errors.
			UpdateValidationErrors();
			
			SetDatePattern();
		}

		private void UpdateValidationErrors()
		{
			// Clears the group and re-adds the same entries in the same order, so the collection
			// reports changes while its content ends up unchanged.
			UICollection<string> currentValidationErrors = ValidationErrors[errorGroupName];
			List<string> currentErrors = currentValidationErrors.ToList();
			currentValidationErrors.Clear();
			currentErrors.ForEach(error => currentValidationErrors.Add(error));
		}
	}
}
