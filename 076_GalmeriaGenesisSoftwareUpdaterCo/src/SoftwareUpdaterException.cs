using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Globalization;
using System.Text;
using System.Threading;

#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	/// <summary>
	/// Records where and as whom the exception was raised, and carries those details through
	/// serialization.
	/// </summary>
	[Serializable]
	public class SoftwareUpdaterException : Exception, ISerializable
	{
		private string appDomainName;
		private string assemblyName;
		private string currentProcessId;
		private string currentThreadUser;
		private string machineName;
		private DateTime dateTime;
		private string windowsIdentity;
		private string description;

		/// <summary>
		/// Gets a message that describes the current exception.
		/// </summary>
		/// <returns>The error message that explains the reason for the exception, or an empty string("").</returns>
		public override string Message => base.Message + description;

		/// <summary>
		/// Gets the name of the application domain where the exception occurred.
		/// </summary>
		public string AppDomainName => appDomainName;

		/// <summary>
		/// Gets the name of the assembly where the exception occurred.
		/// </summary>
		public string AssemblyName => assemblyName;

		/// <summary>
		/// Gets the current process id.
		/// </summary>
		public string CurrentProcessId => currentProcessId;

		/// <summary>
		/// Gets the current thread user.
		/// </summary>
		public string CurrentThreadUser => currentThreadUser;

		/// <summary>
		/// Gets the date and time where the exception occurred.
		/// </summary>
		public DateTime DateTime => dateTime.ToLocalTime();

		/// <summary>
		/// Gets the name of the computer where the exception occurred.
		/// </summary>
		public string MachineName => machineName;

		/// <summary>
		/// Gets the name of the windows identity.
		/// </summary>
		public string WindowsIdentityName => windowsIdentity;

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SoftwareUpdaterException"/> class.
		/// </summary>
		public SoftwareUpdaterException()
			:base()
		{
			// Must run before assemblyName is set, so the description built inside it shows the
			// assembly name as empty.
			GetSystemInformation();
			// GetCallingAssembly gives the assembly that called this constructor, not this
			// library.
			assemblyName = Assembly.GetCallingAssembly().FullName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SoftwareUpdaterException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public SoftwareUpdaterException(String message)
			: base(message)
		{
			GetSystemInformation();
			assemblyName = Assembly.GetCallingAssembly().FullName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SoftwareUpdaterException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
		public SoftwareUpdaterException(String message, Exception inner)
			: base(message, inner)
		{
			GetSystemInformation();
			assemblyName = Assembly.GetCallingAssembly().FullName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SoftwareUpdaterException"/> class with serialized data.
		/// </summary>
		/// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
		/// <exception cref="ArgumentNullException">The info parameter is null.</exception>
		/// <exception cref="SerializationException">The class name is null or HResult is zero (0). </exception>
		protected SoftwareUpdaterException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null) throw new ArgumentNullException("info");

			// Fills the description from the receiving process; the fields read below then replace
			// the captured values, but the description keeps the local ones.
			GetSystemInformation();

			// GetObjectData writes local time, so it is converted back to UTC to match the value
			// kept by the other constructors.
			dateTime = info.GetDateTime("DateTime").ToUniversalTime();
			appDomainName = info.GetString("AppDomainName");
			assemblyName = info.GetString("AssemblyName");
			currentProcessId = info.GetString("CurrentProcessID");
			currentThreadUser = info.GetString("CurrentThreadUser");
			machineName = info.GetString("MachineName");
			windowsIdentity = info.GetString("WindowsIdentity");
		}

		#endregion constructors

		/// <summary>
		/// Creates and returns a string representation of the current exception.
		/// </summary>
		/// <returns>A string representation of the current exception.</returns>
		public override string ToString()
		{
			// Returns the text built at construction, which already starts with the base ToString
			// output, followed by the stack trace once the exception has been thrown.
			return description + StackTrace;
		}

		#region methods

		/// <summary>
		/// Gets the system information in which the exception is raised in.
		/// </summary>
		private void GetSystemInformation()
		{
			// Stored in UTC; the DateTime property and the description convert it to local time.
			dateTime = DateTime.UtcNow;
			appDomainName = AppDomain.CurrentDomain.FriendlyName;
			currentProcessId = Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
			// Current principal's name, which may differ from the process account recorded just
			// below.
			currentThreadUser = Thread.CurrentPrincipal.Identity.Name;
			machineName = Environment.MachineName;
			windowsIdentity = Environment.UserDomainName + "\\" + Environment.UserName;

			// Built last, after every field it prints has been captured.
			description = GetDescription();
		}

		/// <summary>
		/// Gets the custom description to be added to the exception message. 
		/// </summary>
		private string GetDescription()
		{
			StringBuilder builder = new StringBuilder(128);
			// At this point the base text includes the message and any inner exception, but no
			// stack trace since nothing has been thrown yet.
			builder.Append(base.ToString());

			if (builder.Length > 0)
			{
				// Fixed format with offset, e.g. "2024-01-31 14:05:09 +01:00", independent of the
				// current culture.
				string timeStr = dateTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture);
				builder.AppendLine("");
				builder.AppendLine("");
				builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Local Date Time    : {0}", timeStr));
				builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Windows Identity   : {0}", windowsIdentity));
				builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Machine Name       : {0}", machineName));
				builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "App Domain Name    : {0}", appDomainName));
				builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Assembly Name      : {0}", assemblyName));
				builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Current Process ID : {0}", currentProcessId));
				builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Current Thread User: {0}", currentThreadUser));
			}
			return builder.ToString();
		}

		#endregion methods

		/// <summary>
		/// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
		/// <exception cref="T:System.ArgumentNullException">
		///   The <paramref name="info"/> parameter is a null reference (Nothing in Visual Basic).
		/// </exception>
		[System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Keys must match those read by the serialization constructor exactly.
			info.AddValue("DateTime", dateTime.ToLocalTime());
			info.AddValue("AppDomainName", appDomainName);
			info.AddValue("AssemblyName", assemblyName);
			info.AddValue("CurrentProcessID", currentProcessId);
			info.AddValue("CurrentThreadUser", currentThreadUser);
			info.AddValue("MachineName", machineName);
			info.AddValue("WindowsIdentity", windowsIdentity);

			base.GetObjectData(info, context);
		}
	}

}
