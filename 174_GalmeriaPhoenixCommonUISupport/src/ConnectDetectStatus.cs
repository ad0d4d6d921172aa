/*
 * Holds a localizable connect-detect status message together with its type. The message is built
 * from a resource key plus arguments. Each key or argument setter also raises a change
 * notification for StatusText, so bound text refreshes.
 */
using System;
using System.Linq;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI.Support
{
	public class ConnectDetectStatus : PhoenixLanguageAwareBase
	{
		public string[] StatusParamKeys
		{
			get
			{
				return GetBackingValue<string[]>("StatusParamKeys");
			}
			set
			{
				// Notifications are raised only when SetBackingValue reports an actual change.
				if (SetBackingValue(value, "StatusParamKeys"))
				{
					RaisePropertyChanged("StatusText", "StatusParamKeys");
				}
			}
		}

		public object[] StatusParams
		{
			get
			{
				return GetBackingValue<object[]>("StatusParams");
			}
			set
			{
				if (SetBackingValue(value, "StatusParams"))
				{
					RaisePropertyChanged("StatusText", "StatusParams");
				}
			}
		}

		public string StatusKey
		{
			get
			{
				return GetBackingValue<string>("StatusKey");
			}
			set
			{
				if (SetBackingValue(value, "StatusKey"))
				{
					RaisePropertyChanged("StatusText", "StatusKey");
				}
			}
		}

		[LanguageChangeAware]
		public string StatusText
		{
			get
			{
				CultureInfo currentUICulture = CultureInfo.CurrentUICulture;
				string format = StatusKey.GetString();
				// Literal StatusParams win; otherwise each key in StatusParamKeys is resolved
				// through GetString; with neither, the format gets no arguments.
				object[] args = StatusParams ?? StatusParamKeys?.Select((string x) => x.GetString()).ToArray() ?? Array.Empty<object>();
				return string.Format(currentUICulture, format, args);
			}
		}

		public ConnectDetectStatusType StatusType
		{
			get
			{
				return GetBackingValue<ConnectDetectStatusType>("StatusType");
			}
			set
			{
				// Raises nothing for StatusText, because the text does not depend on the type.
				SetBackingValue(value, "StatusType");
			}
		}

		public override bool Equals(object obj)
		{
			if (!(obj is ConnectDetectStatus connectDetectStatus))
			{
				return false;
			}
			// Equality uses only StatusKey and StatusType, ignoring parameters; if the other
			// object's StatusKey is null, the result is false even when both keys are null.
			if (connectDetectStatus.StatusKey?.Equals(StatusKey) ?? false)
			{
				return connectDetectStatus.StatusType.Equals(StatusType);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Combines the same two fields as Equals, so equal statuses hash alike.
			return (StatusKey?.GetHashCode() ?? 0) ^ StatusType.GetHashCode();
		}
	}
}
