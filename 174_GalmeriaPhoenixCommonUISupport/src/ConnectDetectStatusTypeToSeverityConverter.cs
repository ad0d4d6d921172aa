/*
 * Maps a connect-detect status type to a UI severity for one-way bindings.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
	public class ConnectDetectStatusTypeToSeverityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				// A null value yields Information rather than an error.
				return Severity.Information;
			}
			ConnectDetectStatusType connectDetectStatusType = (ConnectDetectStatusType)value;
			switch (connectDetectStatusType)
			{
			case ConnectDetectStatusType.None:
			case ConnectDetectStatusType.Warning:
			case ConnectDetectStatusType.Info:
				return Severity.Information;
			case ConnectDetectStatusType.BlockingWarning:
			case ConnectDetectStatusType.ImportantNotBlocking:
				return Severity.Warning;
			case ConnectDetectStatusType.MedicalRisk:
			case ConnectDetectStatusType.Error:
				return Severity.Error;
			default:
				// Any enum value not listed here throws, so adding a status type requires adding a
				// case.
				throw new InvalidOperationException($"Please provide correct severity implementation for {connectDetectStatusType}!");
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Conversion back from a severity is not supported, so bindings using this converter
			// must stay one-way.
			throw new NotImplementedException();
		}
	}
}
