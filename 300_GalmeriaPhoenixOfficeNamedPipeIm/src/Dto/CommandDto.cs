/*
 * Represents one message sent over the pipe. Each new instance takes a process-wide unique Id, and
 * a reply points back to its request through RespondingTo. CreateExceptionResponse builds the
 * reply that reports a failed command.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public class CommandDto
{
	/// <summary>
	/// Shared by every instance; Interlocked.Increment makes the first Id 1 and keeps Ids distinct
	/// across threads until the int wraps.
	/// </summary>
	private static int counter = 0;

	public CommandDto()
	{
		// Make sure it generates unique IDs across threads
		Id = Interlocked.Increment(ref counter);
		Arguments = new Dictionary<string, object>();
	}

	public object? Data { get; set; }
	public int Id { get; set; }
	public int RespondingTo { get; set; }
	public Dictionary<string, object> Arguments { get; set; }
	public CommandType Command { get; set; }

	/// <summary>
	/// The reply gets its own fresh Id and stores the exception's message, stack trace, type name
	/// and the failed command's name as strings in Arguments.
	/// </summary>
	public static CommandDto CreateExceptionResponse(CommandDto command, Exception originalException)
	{
		var errorResponse = new CommandDto
		{
			Command = CommandType.Exception,
			RespondingTo = command.Id,
			Arguments =
			{
				["ExceptionMessage"] = originalException.Message,
				["ExceptionStackTrace"] = originalException.StackTrace!,
				["ExceptionType"] = originalException.GetType().FullName!,
				["OriginalCommand"] = command.Command.ToString(),
			},
		};

		return errorResponse;
	}

	public override string ToString() => $"Name: {Command}, Data: {Data} Value: {Arguments}, Id: {Id}, Responding to: {RespondingTo}";
}
