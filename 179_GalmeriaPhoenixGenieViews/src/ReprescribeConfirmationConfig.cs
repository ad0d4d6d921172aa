/*
 * Carries the settings for one represcription confirmation: the cases to show, optional custom
 * cause and note message keys, and whether the dialog may be cancelled.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews
{
	public class ReprescribeConfirmationConfig
	{
		public ReprescribeConfirmationConfig()
		{
		}

		/// <summary>
		/// Wraps each cause in its own ReprescriptionCase; the parameterless constructor leaves
		/// Cases null.
		/// </summary>
		public ReprescribeConfirmationConfig(params ReprescriptionCause[] causes)
		{
			Cases = new ReprescriptionCases
			{
				Represcriptions = causes.Select(cause => new ReprescriptionCase(cause)).ToArray()
			};
		}

		public ReprescriptionCases Cases { get; set; }

		public IEnumerable<string> CustomCauseMessageKeys { get; set; }

		public string AdditionalNoteKey { get; set; }

		public bool CanCancel { get; set; } = true;
	}
}
