namespace Gallavia.Exceptions
{
	using System;

	/// <summary>
	/// Excpetion for issues encountered while a request is in process
	/// i.e., that have made it to communicating with the API server application.
	/// </summary>
	public class ApplicationException : Exception
	{
		public ErrorEnum Error;
		public String Method;
		public String Command;

		public ApplicationException() { }

		/// <summary>
		/// The JSON id is stored as Command, not as a separate identifier.
		/// </summary>
		internal ApplicationException(String method, GallaviaException ascanex) : base(ascanex.Message)
		{
			this.Method = method;
			this.Error = ascanex.Code;
			this.Command = ascanex.ID;
		}

		/// <summary>
		/// Unlike the other constructor, this one sets Error, Method and Command directly, with no
		/// JSON step.
		/// </summary>
		internal ApplicationException(ErrorEnum error, String method, String command, String message) : base(message)
		{
			this.Error = error;
			this.Method = method;
			this.Command = command;
		}

		internal ApplicationException(ErrorEnum error, String method, String command, String message, Exception inner) : base(message, inner)
		{
			this.Error = error;
			this.Method = method;
			this.Command = command;
		}
		/// <summary>
		/// Internal object to aid in deserialization e.g., the c# synthezied  getErrorResponse method.
		/// </summary>
		public static String DELIMTER = "error";
	}
}
