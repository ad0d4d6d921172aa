namespace Gallavia.Exceptions
{
	using System;

	/// <summary>
	/// Unknown Exceptions. These will rarely occur -- any that do occur should be reported to Gallavia
	/// to determine what corrective action must be taken in either the API or transport server software.
	/// Typically, transport software errors will be in the form of java.lang.exceptions that must be handled,
	/// or unmapped error codes (ui has not been notified of an upstreams servers' A.S.E. error)
	/// </summary>
	public class UnknownException : Exception
	{
		public ErrorEnum Error;
		public String Method;
		public String Command;

		public UnknownException() { }

		/// <summary>
		/// There is no constructor from a parsed GallaviaException, unlike the other two exception
		/// types.
		/// </summary>
		internal UnknownException(ErrorEnum error, String method, String command, String message) : base(message)
		{
			this.Error = error;
			this.Method = method;
			this.Command = command;
		}
	}
}
