/*
 * Holds a session's id, creation date and its actions as ActionDto objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto
{
	public sealed class SessionDto
	{
		/// <summary>
		/// Copies only CreateDate and Id from the session; the actions come from the caller and are
		/// stored as given.
		/// </summary>
		public SessionDto(ISession session, ReadOnlyCollection<ActionDto> actions)
		{
			Actions = actions;
			CreateDate = session.CreateDate;
			Id = session.Id;
		}

		/// <summary>
		/// Leaves Actions null until it is set through the property.
		/// </summary>
		public SessionDto()
		{
		}

		public IReadOnlyList<ActionDto> Actions { get; set; }

		public DateTime CreateDate { get; set; }

		public int Id { get; set; }
	}
}
