namespace Gallavia.Exceptions
{
	using System;
	/// <summary>
	/// Exception for API server issues that occurred before or while a request was in process.
	/// Therefore the request was not processed by the API server application software.
	/// </summary>
	public class ServerException : Exception
	{
		public ErrorEnum Error;
		public String Method;
		public String Command;

		public ServerException() { }

		/// <summary>
		/// The JSON id is stored as Command, as in ApplicationException.
		/// </summary>
		internal ServerException(String method, GallaviaException ascanex) : base(ascanex.Message)
		{
			this.Method = method;
			this.Error = ascanex.Code;
			this.Command = ascanex.ID;
		}

		/// <summary>
		/// sendError uses this constructor for the five server error codes.
		/// </summary>
		internal ServerException(ErrorEnum error, String method, String command, String message) : base(message)
		{
			this.Error = error;
			this.Method = method;
			this.Command = command;
		}

		internal ServerException(ErrorEnum error, String method, String command, String message, Exception inner) : base(message, inner)
		{
			this.Error = error;
			this.Method = method;
			this.Command = command;
		}
	}
}
