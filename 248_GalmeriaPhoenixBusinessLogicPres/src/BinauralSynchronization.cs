namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
	using Galmeria.Phoenix.Composition;
    using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Class that implements binaural synchronization.
	/// </summary>
	[Export(typeof(IBinauralSynchronization), IsSingleton = true)]
	public class BinauralSynchronization : IBinauralSynchronization
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BinauralSynchronization"/> class.
		/// </summary>
		[ImportingConstructor]
		public BinauralSynchronization()
		{
		}

		/// <summary>
		/// Synchronizes the prod regs binaurally.
		/// </summary>
		/// <param name="prodRegs">The production regs.</param>
		/// <param name="instrumentSelectionData">
		/// The instrument selection data that are used for the prescription.
		/// </param>
		public void PerformBinauralSynchronization(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData)
		{
			// Runs first so every later step can pair programs by index; the remaining steps each
			// re-check both sides and matching program counts themselves.
			OrderProgramUnits(prodRegs);
			// Local controls are aligned before any binaural flag is touched, because the binaural
			// step reads the local enable values to decide its outcome.
			SynchronizeLocalControls(prodRegs, instrumentSelectionData);
			SynchronizeVolumeControl(prodRegs);
			SynchronizeTransientNoiseReduction(prodRegs, instrumentSelectionData);
			SynchronizeCompressionSpeed(prodRegs);
			SynchronizeBinauralProcessing(prodRegs, instrumentSelectionData);
		}

		/// <summary>
		/// Synchronizes the local controls.
		/// </summary>
		/// <param name="prodRegs">The <see cref="SystemProdRegs"/> that are to be adjusted.</param>
		/// <param name="instrumentSelectionData">The instrument selection data.</param>
		/// <exception cref="System.ArgumentNullException">prodRegs.</exception>
		/// <exception cref="System.ArgumentException">Different number of programs.;prodRegs - prodRegs.</exception>
		internal static void SynchronizeLocalControls(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData)
		{
			if (prodRegs == null)
			{
				throw new ArgumentNullException("prodRegs");
			}

			if (instrumentSelectionData == null)
			{
				throw new ArgumentNullException("instrumentSelectionData");
			}

			if (!prodRegs.HIProdRegs.HasBoth())
			{
				return;
			}

			if (!HasSameNumberOfPrograms(prodRegs.HIProdRegs))
			{
				throw new ArgumentException("Different number of programs on left and right side", "prodRegs");
			}

			if (!HasSameProgramIds(prodRegs.HIProdRegs))
			{
				throw new ArgumentException("Different programs ids n left and right side", "prodRegs");
			}

			// Each pair is processed independently: the local enable is harmonised first, then the
			// matching binaural flag is set from the local values read before that harmonisation.
			UpdateLocalAndBinauralControl(prodRegs, instrumentSelectionData, "LocalVolumeControlEnable", "BinauralVolumeControl");
			UpdateLocalAndBinauralControl(prodRegs, instrumentSelectionData, "LocalMuteEnable", "BinauralMuteControl");
			UpdateLocalAndBinauralControl(prodRegs, instrumentSelectionData, "LocalProgramChangeEnable", "BinauralProgramSelection");

			// Runs after the binaural flags are set, so its Disable of binaural volume is not
			// raised to Enable again by the local volume control it is based on.
			PrescribeBinauralVolumeControl(prodRegs, instrumentSelectionData);

			PrescribeControlDirection(prodRegs, instrumentSelectionData);
		}

		/// <summary>
		/// Synchronizes the volume control.
		/// </summary>
		/// <param name="prodRegs">The <see cref="SystemProdRegs"/> that are to be adjusted.</param>
		/// <exception cref="System.ArgumentNullException">prodRegs.</exception>
		/// <exception cref="System.ArgumentException">Different number of programs.;prodRegs - prodRegs.</exception>
		internal static void SynchronizeVolumeControl(SystemProdRegs prodRegs)
		{
			if (prodRegs == null)
			{
				throw new ArgumentNullException("prodRegs");
			}

			if (!prodRegs.HIProdRegs.HasBoth())
			{
				return;
			}

			if (!HasSameNumberOfPrograms(prodRegs.HIProdRegs))
			{
				throw new ArgumentException("Different number of programs on left and right side", "prodRegs");
			}

			if (!HasSameProgramIds(prodRegs.HIProdRegs))
			{
				throw new ArgumentException("Different programs ids on left and right side", "prodRegs");
			}

			var programsCount = prodRegs.HIProdRegs.Value(StrictSide.Left).ProgramUnits.Length;
			for (var iPrograms = 0; iPrograms < programsCount; ++iPrograms)
			{
				// Starts the widest range search from 0 and double.MaxValue; if neither side has a
				// VolumeControl unit these stay unwritten, since the write loop also skips absent
				// units.
				var maxLimit = 0d;
				var minLimit = double.MaxValue;
				foreach (StrictSide side in prodRegs.HIProdRegs.StrictSides())
				{
					var volumeControlProgram = prodRegs.HIProdRegs.Value(side).ProgramUnits[iPrograms].ProgramUnits.FirstOrDefault(pu => pu.Name == "VolumeControl");
					if (volumeControlProgram != null)
					{
						// Single throws if a present VolumeControl unit lacks either local limit
						// or has it twice.
						var localMaxLimitValue = volumeControlProgram.DoubleValue.Single(dv => dv.Name == "VolumeControlMaxLimitLocal").Value;
						var localMinLimitValue = volumeControlProgram.DoubleValue.Single(dv => dv.Name == "VolumeControlMinLimitLocal").Value;
						// Global limits become the union of both local ranges, e.g. left 0..10 and
						// right -4..6 give global -4..10 on both sides.
						maxLimit = Math.Max(localMaxLimitValue, maxLimit);
						minLimit = Math.Min(localMinLimitValue, minLimit);
					}
				}

				foreach (StrictSide side in prodRegs.HIProdRegs.StrictSides())
				{
					var volumeControlProgram = prodRegs.HIProdRegs.Value(side).ProgramUnits[iPrograms].ProgramUnits.FirstOrDefault(pu => pu.Name == "VolumeControl");
					if (volumeControlProgram != null)
					{
						volumeControlProgram.DoubleValue.Single(dv => dv.Name == "VolumeControlMaxLimitGlobal").Value = maxLimit;
						volumeControlProgram.DoubleValue.Single(dv => dv.Name == "VolumeControlMinLimitGlobal").Value = minLimit;
					}
				}
			}
		}

		/// <summary>
		/// Synchronizes the transient noise reduction.
		/// </summary>
		/// <param name="prodRegs">The <see cref="SystemProdRegs"/> that are to be adjusted.</param>
		/// <param name="instrumentSelectionData">The instrument selection data.</param>
		/// <exception cref="System.ArgumentNullException">prodRegs.</exception>
		/// <exception cref="System.ArgumentException">Different number of programs.;prodRegs - prodRegs.</exception>
		internal static void SynchronizeTransientNoiseReduction(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData)
		{
			if (prodRegs == null)
			{
				throw new ArgumentNullException("prodRegs");
			}

			if (!prodRegs.HIProdRegs.HasBoth())
			{
				return;
			}

			if (!HasSameNumberOfPrograms(prodRegs.HIProdRegs))
			{
				throw new ArgumentException("Different number of programs on left and right side", "prodRegs");
			}

			if (!HasSameProgramIds(prodRegs.HIProdRegs))
			{
				throw new ArgumentException("Different programs ids on left and right side", "prodRegs");
			}

			List<string> TNRSettingsOrderedByNoiseReduction = new List<string>
			{
				"Off",
				"OnLow",
				"OnMedium",
				"OnHigh",
				"OnHighPlus",
				"OnVeryHigh"
			};

			var programsCount = prodRegs.HIProdRegs.Value(StrictSide.Left).ProgramUnits.Length;
			for (var iPrograms = 0; iPrograms < programsCount; ++iPrograms)
			{
				// Starting at "Off" (index 0) means a setting not in the list gets IndexOf -1 and
				// never wins, so unknown values are replaced by the strongest known one found or
				// by "Off".
				var leastTransientNoiseReduction = "Off";
				foreach (StrictSide side in prodRegs.HIProdRegs.StrictSides())
				{
					var noiseSuppressionProgram = prodRegs.HIProdRegs.Value(side).ProgramUnits[iPrograms].ProgramUnits.FirstOrDefault(pu => pu.Name == "NoiseSuppression");
					if (noiseSuppressionProgram != null)
					{
						// Programs whose template contains "ShadowCalculated" do not vote, but
						// still receive the result in the write loop below.
						if (instrumentSelectionData == null || !instrumentSelectionData.Value(side).Programs.ProgramSetups[iPrograms].ProgramTemplate.Contains("ShadowCalculated"))
						{
							var TNRSettingCurrentSide = noiseSuppressionProgram.StringValue.Single(x => x.Name == "TransientNoiseReductionControl").Value;
							var TNRSettingCurrentSideIndexInList = TNRSettingsOrderedByNoiseReduction.IndexOf(TNRSettingCurrentSide);
							var bestTNRSettingIndexInList = TNRSettingsOrderedByNoiseReduction.IndexOf(leastTransientNoiseReduction);
							// Keeps the higher index, so both sides end up with the strongest
							// reduction present, e.g. "OnLow" and "OnHigh" give "OnHigh"; the
							// variable name says least but the order makes it the most.
							if (TNRSettingCurrentSideIndexInList > bestTNRSettingIndexInList)
							{
								leastTransientNoiseReduction = TNRSettingCurrentSide;
							}
						}
					}
				}

				foreach (StrictSide side in prodRegs.HIProdRegs.StrictSides())
				{
					var noiseSuppressionProgram = prodRegs.HIProdRegs.Value(side).ProgramUnits[iPrograms].ProgramUnits.FirstOrDefault(pu => pu.Name == "NoiseSuppression");
					if (noiseSuppressionProgram != null)
					{
						noiseSuppressionProgram.StringValue.Single(x => x.Name == "TransientNoiseReductionControl").Value = leastTransientNoiseReduction;
					}
				}
			}
		}

		/// <summary>
		/// Synchronizes the binaural processing.
		/// </summary>
		/// <param name="prodRegs">The production regs.</param>
		/// <exception cref="System.ArgumentNullException">prodRegs.</exception>
		/// <exception cref="System.ArgumentException">Different number of programs.;prodRegs - prodRegs.</exception>
		internal static void SynchronizeBinauralProcessing(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData)
		{
			if (prodRegs == null)
			{
				throw new ArgumentNullException("prodRegs");
			}

			if (!prodRegs.HIProdRegs.HasBoth())
			{
				return;
			}

			// Unlike the other steps this does not require equal program ids, only equal counts.
			if (!HasSameNumberOfPrograms(prodRegs.HIProdRegs))
			{
				throw new ArgumentException("Different number of programs on left and right side", "prodRegs");
			}

			var programsCount = prodRegs.HIProdRegs.Value(StrictSide.Left).ProgramUnits.Length;
			for (var programIndex = 0; programIndex < programsCount; ++programIndex)
			{
				var binauralProcessingProgram = new Sideable<ProdRegsUnit>();
				foreach (StrictSide side in prodRegs.HIProdRegs.StrictSides())
				{
					var program = prodRegs.HIProdRegs.Value(side).ProgramUnits[programIndex].ProgramUnits.FirstOrDefault(pu => pu.Name == "BinauralProcessing");
					if (program != null)
					{
						binauralProcessingProgram.Assign(side, program);
					}
				}

				// Check if the program exists on both sides
				if (binauralProcessingProgram.HasBoth())
				{
					// The source is the first side whose program is not shadow-calculated; if both
					// are, FirstOrDefault returns the enum default side.
					var sourceSide = instrumentSelectionData.StrictSides().FirstOrDefault(side => !instrumentSelectionData.Value(side).Programs.ProgramSetups[programIndex].ProgramTemplate.Contains("ShadowCalculated"));
					var sourceValue = binauralProcessingProgram.Value(sourceSide);
					var sourceCoordination = sourceValue.StringValue.Single(x => x.Name == "BinauralCompressionCoordination").Value;
					var sourceNoiseManagement = sourceValue.StringValue.Single(x => x.Name == "BinauralNoiseManagement").Value;
					// Only the non-source side is overwritten, so compression coordination and
					// noise management follow the source side.
					var destinationProcessingProgram = prodRegs.HIProdRegs.Value(sourceSide.Flip()).ProgramUnits[programIndex].ProgramUnits.FirstOrDefault(pu => pu.Name == "BinauralProcessing");
					if (destinationProcessingProgram != null)
					{
						destinationProcessingProgram.StringValue.Single(x => x.Name == "BinauralCompressionCoordination").Value = sourceCoordination;
						destinationProcessingProgram.StringValue.Single(x => x.Name == "BinauralNoiseManagement").Value = sourceNoiseManagement;
					}
				}
			}
		}

		/// <summary>
		/// Synchronizes the compression speed.
		/// </summary>
		/// <param name="prodRegs">The production regs.</param>
		/// <exception cref="System.ArgumentNullException">prodRegs.</exception>
		/// <exception cref="System.ArgumentException">Different number of programs.;prodRegs - prodRegs.</exception>
		internal static void SynchronizeCompressionSpeed(SystemProdRegs prodRegs)
		{
			if (prodRegs == null)
			{
				throw new ArgumentNullException("prodRegs");
			}

			if (!prodRegs.HIProdRegs.HasBoth())
			{
				return;
			}

			if (!HasSameNumberOfPrograms(prodRegs.HIProdRegs))
			{
				throw new ArgumentException("Different number of programs on left and right side", "prodRegs");
			}

			if (!HasSameProgramIds(prodRegs.HIProdRegs))
			{
				throw new ArgumentException("Different programs ids on left and right side", "prodRegs");
			}

			var programsCount = prodRegs.HIProdRegs.Value(StrictSide.Left).ProgramUnits.Length;
			foreach (var i in Enumerable.Range(0, programsCount))
			{
				// Read left and right value and sync on the fastest
				StringProdRegs leftSpeedNode = GetSpeedFromProgramNodeAt(i, StrictSide.Left);
				if (leftSpeedNode == null)
				{
					// A program without a Gain unit or CompressionSpeed value on either side is
					// skipped rather than treated as an error.
					continue; // This is currently needed for test.
				}

				StringProdRegs rightSpeedNode = GetSpeedFromProgramNodeAt(i, StrictSide.Right);
				if (rightSpeedNode == null)
				{
					continue; // This is currently needed for test.
				}

				// Equal values are left alone, which also keeps two identical unknown strings from
				// reaching the index lookup below.
				if (String.Equals(rightSpeedNode.Value, leftSpeedNode.Value))
				{
					continue;
				}

				var synchronizedSpeeds = SynchronizeCompressionSpeed(rightSpeedNode.Value, leftSpeedNode.Value);

				rightSpeedNode.Value = synchronizedSpeeds.Right;
				leftSpeedNode.Value = synchronizedSpeeds.Left;
			}

			// Gets the StringProdRegs node for the compression speed of the given side.
			StringProdRegs GetSpeedFromProgramNodeAt(int index, StrictSide side)
			{
				var gainProgramNodeProdRegsUnit = prodRegs.HIProdRegs.Value(side).ProgramUnits[index].ProgramUnits?.FirstOrDefault(p => p.Name == "Gain");
				var gainProgramNodeProdRegsUnitStrValue = gainProgramNodeProdRegsUnit?.StringValue;
				var gainProgramNodeProdRegsUnitStrValueSpeed = gainProgramNodeProdRegsUnitStrValue?.SingleOrDefault(value => String.Equals(value.Name, "CompressionSpeed"));

				return gainProgramNodeProdRegsUnitStrValueSpeed;
			}
		}

		/// <summary>
		/// Orders program units.
		/// </summary>
		/// <param name="prodRegs">The production regs.</param>
		internal static void OrderProgramUnits(SystemProdRegs prodRegs)
		{
			if (prodRegs?.HIProdRegs != null)
			{
				foreach (StrictSide side in prodRegs.HIProdRegs?.StrictSides())
				{
					var hiProdRegs = prodRegs.HIProdRegs.Value(side);
					// Per-program loops below pair left and right entries by array index; sorting
					// by ProgramId here is what makes index i refer to the same program on both
					// sides.
					hiProdRegs.ProgramUnits = prodRegs.HIProdRegs.Value(side).ProgramUnits?.OrderBy(o => o.ProgramId).ToArray();
				}
			}
		}

		/// <summary>
		/// Synchronizes the compression speed.
		/// </summary>
		/// <param name="rightCompressionSpeedValue">The right compression speed value.</param>
		/// <param name="leftCompressionSpeedValue">The left compression speed value.</param>
		/// <returns>
		/// A <see cref="Sideable&lt;T&gt;"/> with updated compression speeds.
		/// </returns>
		internal static Sideable<string> SynchronizeCompressionSpeed(string rightCompressionSpeedValue, string leftCompressionSpeedValue)
		{
			// Definition of Speed order. 
			var speedOrder = new List<string> { "Slow", "Medium", "Fast" };
			// Picks the faster of the two, e.g. "Slow" and "Fast" give "Fast" on both sides; if
			// both values are outside the list the index is -1 and the list access throws.
			var speedIndex = Math.Max(speedOrder.IndexOf(rightCompressionSpeedValue), speedOrder.IndexOf(leftCompressionSpeedValue));
			return new Sideable<string>
			{
				Left = speedOrder[speedIndex],
				Right = speedOrder[speedIndex]
			};
		}

		/// <summary>
		/// Determines whether prescription has same number of programs on left and right or not.
		/// </summary>
		/// <param name="hiProdRegs">The hi prod regs.</param>
		/// <returns>
		///   <c>true</c> if prescription has the same number of programs on left and right; otherwise, <c>false</c>.
		/// </returns>
		private static bool HasSameNumberOfPrograms(Sideable<HIProdRegs> hiProdRegs)
		{
			// A missing side yields null, and null equals null, so two missing sides count as
			// equal; callers reach this only after HasBoth.
			var programCountRight = hiProdRegs.Value(StrictSide.Right)?.ProgramUnits.Length;
			var programCountLeft = hiProdRegs.Value(StrictSide.Left)?.ProgramUnits.Length;

			return programCountRight == programCountLeft;
		}

		/// <summary>
		/// Prescribes the binaural volume control.
		/// </summary>
		/// <param name="prodRegs">The system prod regs.</param>
		/// <param name="instrumentSelectionData">The instrument selection data.</param>
		/// <exception cref="PrescriptionException">Throws if BinauralCoordination is missing.</exception>
		private static void PrescribeBinauralVolumeControl(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData)
		{
			var binauralControl = new Sideable<ProdRegsUnit>();
			foreach (var side in instrumentSelectionData.StrictSides())
			{
				binauralControl.Assign(side, prodRegs.HIProdRegs.Value(side).GeneralUnits.SingleOrDefault(gu => gu.Name == "BinauralCoordination"));

				if (binauralControl.Value(side) == null)
				{
					throw new PrescriptionException($"Could not find GeneralUnits: BinauralCoordination on {side} side.");
				}

				if (binauralControl.Value(side).StringValue.SingleOrDefault(v => v.Name == "BinauralVolumeControl") == null)
				{
					throw new PrescriptionException($"Could not find string value in BinauralCoordination: BinauralVolumeControl on {side} side.");
				}
			}

			// Checks below only run after both sides were verified to carry BinauralCoordination
			// with a BinauralVolumeControl value, so later Single calls on it cannot miss.
			bool isMasterControlOn = instrumentSelectionData.IsBinauralMasterControlOn();

			if (isMasterControlOn)
			{
				var instrumentProperties = instrumentSelectionData.GetInstrumentProperties();
				bool hasControlWheelDigitalWithStopPointsOnly = instrumentProperties.Any(i => i.HasControlWheelDigitalWithStopPointsOnly());

				if (hasControlWheelDigitalWithStopPointsOnly)
				{
					string leftLocalVolumecontrolEnable = GetGeneralStringValue(prodRegs, StrictSide.Left, "LocalControl", "LocalVolumeControlEnable");
					string rightLocalVolumecontrolEnable = GetGeneralStringValue(prodRegs, StrictSide.Right, "LocalControl", "LocalVolumeControlEnable");

					// Binaural volume is turned off when a side with a stop-points-only digital
					// wheel still has its local volume control enabled.
					if ((instrumentProperties.Left.HasControlWheelDigitalWithStopPointsOnly() && leftLocalVolumecontrolEnable == "Enable") ||
						(instrumentProperties.Right.HasControlWheelDigitalWithStopPointsOnly() && rightLocalVolumecontrolEnable == "Enable"))
					{
						SetBinauralControlOnBothSides(binauralControl, "BinauralVolumeControl", "Disable");
					}
				}
			}
		}

		/// <summary>
		/// Updates the local and binaural control.
		/// </summary>
		/// <param name="prodRegs">The prod regs.</param>
		/// <param name="instrumentSelectionData">The instrument selection data.</param>
		/// <param name="localControl">The local control.</param>
		/// <param name="binauralControl">The binaural control.</param>
		private static void UpdateLocalAndBinauralControl(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData, string localControl, string binauralControl)
		{
			var localControlEnableSideable = new Sideable<string>();
			foreach (StrictSide side in prodRegs.HIProdRegs.StrictSides())
			{
				var localControlGeneralUnit = prodRegs.HIProdRegs.Value(side).GeneralUnits.FirstOrDefault(gu => gu.Name == "LocalControl");
				if (localControlGeneralUnit != null)
				{
					localControlEnableSideable.Assign(side, localControlGeneralUnit.StringValue.FirstOrDefault(v => v.Name == localControl)?.Value);
				}
			}

			SynchronizeLocalControl(prodRegs, instrumentSelectionData, localControl, localControlEnableSideable);

			SynchronizeBinauralControl(prodRegs, instrumentSelectionData, binauralControl, localControlEnableSideable);
		}

		/// <summary>
		/// Synchronizes the local control.
		/// </summary>
		/// <param name="prodRegs">The prod regs.</param>
		/// <param name="instrumentSelectionData">The instrument selection data.</param>
		private static void SynchronizeLocalControl(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData, string localControl, Sideable<string> localControlEnableSideable)
		{
			if (localControlEnableSideable.HasBoth())
			{
				// Local controls are only aligned when both instruments have the same style and
				// both sides report a value.
				if (instrumentSelectionData.Left.InstrumentKey.Style() == instrumentSelectionData.Right.InstrumentKey.Style())
				{
					if (localControlEnableSideable.Any(lc => lc == "Enable"))
					{
						if (localControlEnableSideable.Any(lc => lc == "Disable"))
						{
							var disableSide = localControlEnableSideable.StrictSides().First(s => localControlEnableSideable.Value(s) == "Disable");

							ConfigurationExtensions.InstrumentProperties disableProperties = instrumentSelectionData.Value(disableSide).InstrumentKey.GetInstrumentProperties();
							ConfigurationExtensions.InstrumentProperties enableProperties = instrumentSelectionData.Value(disableSide.Flip()).InstrumentKey.GetInstrumentProperties();

							// Each early return keeps the mismatch when the disabled side's
							// hardware cannot offer that control, so enabling it would be
							// meaningless.
							if (disableProperties.HasNoLocalControl())
							{
								return;
							}

							if (localControl == "LocalVolumeControlEnable" && disableProperties.HasSinglePushButtonOnly() && enableProperties.HasAnyControlWheel())
							{
								return;
							}

							if ((localControl == "LocalMuteEnable" || localControl == "LocalProgramChangeEnable") && disableProperties.Properties.HasFlag(ConfigurationExtensions.Properties.NoPushButton))
							{
								return;
							}
						}

						// With one side enabled and no hardware reason to keep the other disabled,
						// both sides are set to "Enable".
						prodRegs.HIProdRegs.Left.GeneralUnits.Single(gu => gu.Name == "LocalControl").StringValue.Single(v => v.Name == localControl).Value = "Enable";
						prodRegs.HIProdRegs.Right.GeneralUnits.Single(gu => gu.Name == "LocalControl").StringValue.Single(v => v.Name == localControl).Value = "Enable";
					}
				}
			}
		}

		/// <summary>
		/// Synchronizes the binaural control.
		/// </summary>
		/// <param name="prodRegs">The prod regs.</param>
		/// <param name="instrumentSelectionData">The instrument selection data.</param>
		/// <param name="binauralControl">The binaural control.</param>
		/// <param name="localControlEnableSideable">The local control enable sideable.</param>
		private static void SynchronizeBinauralControl(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData, string binauralControl, Sideable<string> localControlEnableSideable)
		{
			var prodRegsUnit = new Sideable<ProdRegsUnit>();
			foreach (var side in instrumentSelectionData.StrictSides())
			{
				prodRegsUnit.Assign(side, prodRegs.HIProdRegs.Value(side).GeneralUnits.FirstOrDefault(gu => gu.Name == "BinauralCoordination"));

				if (prodRegsUnit.Value(side) == null)
				{
					throw new PrescriptionException("Could not find GeneralUnits: BinauralCoordination, on side: " + side.ToString());
				}

				if (prodRegs.HIProdRegs.Value(side).GeneralUnits.FirstOrDefault(gu => gu.Name == "BinauralCoordination")?.StringValue.FirstOrDefault(v => v.Name == binauralControl) == null)
				{
					throw new PrescriptionException("Could not find string value in BinauralCoordination: " + binauralControl + ", on side: " + side.ToString());
				}
			}

			if (instrumentSelectionData.IsBinauralMasterControlOn())
			{
				// Reads the enable values captured before SynchronizeLocalControl ran, so a side
				// just switched to "Enable" does not count here.
				if (localControlEnableSideable.AsEnumerable().Any(lc => lc == "Enable"))
				{
					SetBinauralControlOnBothSides(prodRegsUnit, binauralControl, "Enable");
				}
				else
				{
					// Volume control is only ever raised to "Enable" here, never forced off, so the
					// prescribed setting survives; mute and program selection are disabled outright.
					if (binauralControl == "BinauralVolumeControl")
					{
						string leftValue = GetGeneralStringValue(prodRegs, StrictSide.Left, "BinauralCoordination", binauralControl);
						string rightValue = GetGeneralStringValue(prodRegs, StrictSide.Right, "BinauralCoordination", binauralControl);
						if (leftValue == "Enable" || rightValue == "Enable")
						{
							SetBinauralControlOnBothSides(prodRegsUnit, binauralControl, "Enable");
						}
					}
					else
					{
						SetBinauralControlOnBothSides(prodRegsUnit, binauralControl, "Disable");
					}
				}
			}
		}

		/// <summary>
		/// Prescribes the control direction.
		/// </summary>
		/// <param name="prodRegs">The prod regs.</param>
		/// <param name="instrumentSelectionData">The instrument selection data.</param>
		private static void PrescribeControlDirection(SystemProdRegs prodRegs, Sideable<InstrumentSelectionData> instrumentSelectionData)
		{
			bool isMasterControlOn = instrumentSelectionData.IsBinauralMasterControlOn();

			if (isMasterControlOn)
			{
				// Applies only when every instrument has a single push button only.
				bool onlyHasSinglePushButton = instrumentSelectionData.AsEnumerable().All(i => i.InstrumentKey.GetInstrumentProperties().HasSinglePushButtonOnly());
				if (onlyHasSinglePushButton)
				{
					string leftBinauralVolumeControl = GetGeneralStringValue(prodRegs, StrictSide.Left, "BinauralCoordination", "BinauralVolumeControl");
					string leftBinauralProgramSelection = GetGeneralStringValue(prodRegs, StrictSide.Left, "BinauralCoordination", "BinauralProgramSelection");

					if (leftBinauralVolumeControl == "Enable" ||
						leftBinauralProgramSelection == "Enable")
					{
						// Only the left side gets "Down"; the right side's direction is not
						// changed here.
						prodRegs.HIProdRegs.Value(StrictSide.Left).GeneralUnits.Single(gu => gu.Name == "LocalControl").StringValue.Single(v => v.Name == "ControlDirection").Value = "Down";
					}
				}
			}
		}

		/// <summary>
		/// Gets general string value.
		/// </summary>
		/// <param name="prodRegs">The production regs.</param>
		/// <param name="side">The side.</param>
		/// <param name="unitName">Name of the unit.</param>
		/// <param name="valueName">Name of the value.</param>
		/// <returns>Returns general string value.</returns>
		private static string GetGeneralStringValue(SystemProdRegs prodRegs, StrictSide side, string unitName, string valueName)
		{
			// SingleOrDefault throws if a side has two general units with the same name; a missing
			// unit or value yields null.
			var generalUnit = prodRegs.HIProdRegs.Value(side).GeneralUnits.SingleOrDefault(gu => gu.Name == unitName);
			return generalUnit?.StringValue.FirstOrDefault(v => v.Name == valueName)?.Value;
		}

		/// <summary>
		/// Sets the binaural control on both sides.
		/// </summary>
		/// <param name="prodRegs">The prod regs.</param>
		/// <param name="binauralControl">The binaural control.</param>
		/// <param name="value">The value.</param>
		private static void SetBinauralControlOnBothSides(Sideable<ProdRegsUnit> prodRegs, string binauralControl, string value)
		{
			foreach (var prodRegsUnit in prodRegs.AsEnumerable())
			{
				prodRegsUnit.StringValue.Single(v => v.Name == binauralControl).Value = value;
			}
		}

		/// <summary>
		/// Determines whether prescription has same programs on left and right.
		/// </summary>
		/// <param name="HIProdRegs">The hi prod regs.</param>
		/// <returns>
		///   <c>true</c> if prescription has the same programs on left and right; otherwise, <c>false</c>.
		/// </returns>
		private static bool HasSameProgramIds(Sideable<HIProdRegs> HIProdRegs)
		{
			// Compares the distinct ids in order, so it relies on the sorting done by
			// OrderProgramUnits; duplicate ids on one side are collapsed and do not count as a
			// difference.
			return HIProdRegs.Value(StrictSide.Left).ProgramUnits.Select(p => p.ProgramId).Distinct().SequenceEqual(HIProdRegs.Value(StrictSide.Right).ProgramUnits.Select(p => p.ProgramId).Distinct());
		}
	}
}
