/*
 * Compares a current set of acoustic options with the initial set and describes the difference as
 * combined flags. AreAcousticsDifferent decides whether anything changed at all.
 * DetermineChangeType then starts from AcousticsChanged and adds flags for device and earpiece
 * swaps, using AreOptionsDifferent on the Device and Earpiece options found in each array.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;

namespace Galmeria.Phoenix.GenieViews.Acoustics
{
	public static class AcousticsChangeHelper
	{
		/// <summary>
		/// Matches each current option to the first initial option of the same AcousticType and
		/// returns true on a missing match or a different Value; options found only in initial are
		/// never checked, so an empty current sequence returns false.
		/// </summary>
		public static bool AreAcousticsDifferent(IEnumerable<AcousticOption> current, IEnumerable<AcousticOption> initial)
		{
			var initialList = new List<AcousticOption>(initial);

			foreach (var newOption in current)
			{
				AcousticOption found = initialList.FirstOrDefault(c => c.AcousticType == newOption.AcousticType);
				if (found == null || found.Value != newOption.Value)
				{
					return true;
				}
			}

			return false;
		}

		public static AcousticChangeTypes DetermineChangeType(AcousticOption[] options, AcousticOption[] initialOptions)
		{
			// First, figure out if something changed. Then, we define what type.
			AcousticChangeTypes returnValue = AcousticChangeTypes.AcousticsChanged;

			// First check, if the acoustics had been changed or whether they have been changed back to the initial value.
			if (!AreAcousticsDifferent(options, initialOptions))
			{
				// This assignment replaces AcousticsChanged rather than adding to it.
				returnValue = AcousticChangeTypes.ReturnedToInitialValues;
			}
			else
			{
				// Now specify other types that could have changed

				AcousticOption initialSelectedDevice = initialOptions.FirstOrDefault(c => c.AcousticType == AcousticType.Device);
				AcousticOption selectedDevice = options.FirstOrDefault(c => c.AcousticType == AcousticType.Device);

				AcousticOption initialSelectedEarpiece = initialOptions.FirstOrDefault(c => c.AcousticType == AcousticType.Earpiece);
				AcousticOption selectedEarpiece = options.FirstOrDefault(c => c.AcousticType == AcousticType.Earpiece);

				// A device change adds a flag only for a move into or out of a Corda hook with
				// both options present; any other device change leaves only AcousticsChanged.
				if (AreOptionsDifferent(initialSelectedDevice, selectedDevice))
				{
					if (initialSelectedDevice != null && selectedDevice != null)
					{
						if (!InstrumentFeatures.IsCordaHook(initialSelectedDevice.Value) && InstrumentFeatures.IsCordaHook(selectedDevice.Value))
						{
							returnValue |= AcousticChangeTypes.HookSwitchedToCorda;
						}
						else if (InstrumentFeatures.IsCordaHook(initialSelectedDevice.Value) && !InstrumentFeatures.IsCordaHook(selectedDevice.Value))
						{
							returnValue |= AcousticChangeTypes.CordaSwitchedToHook;
						}
					}
				}

				// Example: an initial dome earpiece replaced by a non-dome one gives
				// AcousticsChanged | EarpieceChanged | DomeSwitchedToMould.
				if (AreOptionsDifferent(initialSelectedEarpiece, selectedEarpiece))
				{
					returnValue |= AcousticChangeTypes.EarpieceChanged;

					if (initialSelectedEarpiece != null && selectedEarpiece != null)
					{
						if (!InstrumentFeatures.IsDome(initialSelectedEarpiece.Value) && InstrumentFeatures.IsDome(selectedEarpiece.Value))
						{
							returnValue |= AcousticChangeTypes.MouldSwitchedToDome;
						}
						else if (InstrumentFeatures.IsDome(initialSelectedEarpiece.Value) && !InstrumentFeatures.IsDome(selectedEarpiece.Value))
						{
							returnValue |= AcousticChangeTypes.DomeSwitchedToMould;
						}
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Two missing options count as equal, exactly one missing counts as different, and
		/// otherwise the Values are compared.
		/// </summary>
		private static bool AreOptionsDifferent(AcousticOption ao1, AcousticOption ao2)
		{

			if (ao1 == null && ao2 == null)
			{
				return false;
			}
			else if (ao1 == null)
			{
				return true;
			}
			else if (ao2 == null)
			{
				return true;
			}
			else
			{
				return ao1.Value != ao2.Value;
			}
		}
	}
}
