/*
 * Birthdate input model on top of the shared date view model, with DateConstants.Unspecified
 * passed to the base. The constructor installs three date constraints with localized error keys;
 * the overrides map that sentinel to null and fail validation on an empty date string.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
	[Export(typeof(Birthdate))]
	public class Birthdate : DateViewModel
	{
		[ImportingFactory]
		public delegate Birthdate Factory();

		[ImportingConstructor]
		public Birthdate(Lazy<IOSCultureInfoProvider> osCultureInfoProvider, Lazy<IInputConverter>[] converters,
			Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, Lazy<IEventAggregator> eventAggregator)
			: base(DateConstants.Unspecified, displayDateTimeProvider, osCultureInfoProvider, eventAggregator)
		{
			// All three share DateTimeConverter and the imported converters, run at
			// ApplyStep.OnLoose and process null values.
			var constraints = new List<Constraint>
			{
				new DateTimeOnlyConstraint(DateTimeConverter, converters)
				{
					ApplyStep = ApplyStep.OnLoose,
					ProcessNullValues = true,
					ErrorMessageKey = "String.ClientList.Validation.Birthdate.MustBeADate"
				},
				new DateIsNotTooOldConstraint(DateTimeConverter, DateConstants.Unspecified, converters)
				{
					ApplyStep = ApplyStep.OnLoose,
					ProcessNullValues = true,
					ErrorMessageKey = "String.ClientList.Validation.Birthdate.MustBeAfter1900"
				},
				new DateNotInFutureConstraint(DateTimeConverter, converters)
				{
					ApplyStep = ApplyStep.OnLoose,
					ProcessNullValues = true,
					ErrorMessageKey = "String.ClientList.Validation.Birthdate.MustBeInThePast"
				}
			};
			InitializeConstraints(constraints);
		}

		protected override DateTime? ConvertStringToDateTime(string value)
		{
			var dateTimeFromInput = base.ConvertStringToDateTime(value);
			// A result equal to the Unspecified sentinel comes back as null; any other result,
			// including null, passes through unchanged.
			return dateTimeFromInput == DateConstants.Unspecified ? null : dateTimeFromInput;
		}

		protected override bool ValidateDate()
		{
			// Base validation must pass first; an empty or null DateString then still fails.
			return base.ValidateDate() && !string.IsNullOrEmpty(DateString);
		}
	}
}
