/*
 * Scales a single-channel complex band matrix by a computed per-row gain. A copy of the input,
 * with row 0 multiplied by 1/√2, is band-summed through Ctrlpath.Map to drive the compressor. The
 * compressor's dB gain is then stacked with fog, output-correction and mic-path gains, limited,
 * converted to linear and mapped back onto the input rows. Simulate checks the signal type and
 * picks up optional directionality gains. GainPathResponse does the work and writes the gains into
 * the input matrix, which it returns. Tone signals get one gain computation per column; broadband
 * signals get one computation, from column 0, applied to every column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspGainPath;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
	internal class DspGainPathSimulationBlock : ISimulationBlock
	{
		private DspGainPathSettings settings;
		/// <summary>
		/// Created once in the constructor from settings.Compressor and reused by each Simulate
		/// call.
		/// </summary>
		private CompressorGain compressorGainBlock;

		internal DspGainPathSimulationBlock(DspGainPathSettings settings)
		{
			this.settings = settings;
			this.compressorGainBlock = new CompressorGain(settings.Compressor);
		}
		
		public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
		{
			if (!(inputGeneric is SingleChannelComplexMatrixSignal input))
			{
				throw new ArgumentException(
					"Input type mismatch! The type should be " + typeof(SingleChannelComplexMatrixSignal).FullName);
			}

			// Null when the input is a plain SingleChannelComplexMatrixSignal; that null is passed
			// on to GainHelper.FogHandling as it is.
			var directionalityVector = (input as SingleChannelComplexMatrixSignalWithDirectionalityGains)?
				.DirectionalityMaxGain;
			
			// GainPathResponse scales input.Values in place and returns that same array, so the
			// returned signal shares its value matrix with the input signal.
			Complex[][] gainPathOut = this.GainPathResponse(input.Values, directionalityVector, input.SignalType, probePoints);

			var retVal = new SingleChannelComplexMatrixSignal();
			retVal.Values = gainPathOut;
			retVal.Frequencies = inputGeneric.Frequencies;
			retVal.SignalType = inputGeneric.SignalType;
			return retVal;
		}

		private Complex[][] GainPathResponse(Complex[][] directionalityLevel, double[] directionalityVector,
			SignalType inputSignalType, IList<Probe> probePoints)
		{
			// Copies every row, so scaling row 0 here leaves the input intact, and the compressor
			// inputs built from this copy do not see the gain writes made to directionalityLevel
			// later in the loop.
			var transDirLevel = directionalityLevel.Select(row => row.ToArray()).ToArray();
			// The factor 1/√2 ≈ 0.7071 is applied to row 0 only, which lowers that row by about 3
			// dB before band summing.
			var k = 1 / Math.Sqrt(2);
			transDirLevel[0] = transDirLevel[0].Select(x => x * k).ToArray();

			Complex[][] bandLevel = MathLibrary.BandSum(transDirLevel, this.settings.Ctrlpath.Map);
			double[][] compressorBands = this.compressorGainBlock.GetCompressorBands(bandLevel, transDirLevel);
			// Magnitudes of the control-path band sums; both this and compressorBands are read one
			// column at a time inside the loop.
			double[][] ctrlPathBandsOfOne = bandLevel.Select(row => row.Select(Complex.Abs).ToArray()).ToArray();
			probePoints.AddProbe(settings.ProbeNames, "compressorBands", compressorBands);

			var compressorBandsSummed = MathLibrary.RootSumSquare(compressorBands);
			var ctrlPathBandslSummed = MathLibrary.RootSumSquare(ctrlPathBandsOfOne);

			// Used for the signal with multiple columns 
			int externalColumnIndex;
			int processingCount = 0;
			switch (inputSignalType)
			{
				case SignalType.Tone:
					// Tone: one gain computation per input column, and each result is applied only
					// to its own column.
					processingCount = directionalityLevel[0].Length;
					break;

				case SignalType.Broadband:
					// Broadband: a single pass reads column 0 of the compressor inputs and scales
					// every column with the resulting gain.
					processingCount = 1;
					break;

				default:
					// Unsupported signal types fail here, before the input matrix is changed.
					throw new NotImplementedException();
			}

			for (externalColumnIndex = 0; externalColumnIndex < processingCount; externalColumnIndex++)
			{
				var compressorGain = this.compressorGainBlock.GetCompressorGain(inputSignalType,
					compressorBands.Select(row => row[externalColumnIndex]).ToArray(),
					compressorBandsSummed,
					ctrlPathBandsOfOne.Select(row => row[externalColumnIndex]).ToArray(),
					ctrlPathBandslSummed);

				// ToArray copies FullOnGain, so the in-place additions below leave the settings
				// unchanged; all terms are summed in dB before FromDbToLinearInPlace.
				var fogBressure = settings.Fog.FullOnGain.ToArray();

				// ReferenceTestGain2 is used whenever it is set; ReferenceTestGain is used only
				// when it is null.
				if (settings.Fog.ReferenceTestGain2 != null)
					MathLibrary.AddInPlace(fogBressure, settings.Fog.ReferenceTestGain2);
				else
					MathLibrary.AddInPlace(fogBressure, settings.Fog.ReferenceTestGain);
				
				MathLibrary.AddInPlace(fogBressure, settings.Fog.BuildToHearingLossGain);

				if (!settings.FlEnableHF)
				{
					// Attenuate the bands from the original cut-off bin upwards.
					for (var i = settings.FlFcBinOrg - 1; i < fogBressure.Length; i++)
					{
						// FlFcBinOrg counts from 1: with FlFcBinOrg = 10 and 16 entries, indices 9
						// through 15 each drop by 20.
						fogBressure[i] += -20;
					}
				}

				MathLibrary.AddInPlace(compressorGain, fogBressure);

				var intOutputCorrection = settings.InternalMic["OutputCorrection"];

				MathLibrary.AddInPlace(compressorGain, intOutputCorrection);

				// Add AIC gain
				MathLibrary.AddInPlace(compressorGain, settings.MicPathInputGain);

				var leFogGain = GainHelper.FogHandling(compressorGain, directionalityVector, settings.Fog);

				double[] targetGain;
				// settings.Generation below 3.0 forms an intermediate gain with GainpathAlpha and
				// maps it through GainpathMap; from 3.0 onward the limited gain maps directly
				// through Ctrlpath.Map.
				if (settings.Generation < new Version(3, 0))
				{
					// Find intermediate gain when combining Fog and Compressor
					var fogAndDmrGain = GainHelper.ComputeIntermediateGain(settings.GainpathAlpha, leFogGain);

					// Restrict fog and compressor gain
					var fogAndDmrGainLimit = GainHelper.IgMax(fogAndDmrGain, settings.Igmax);
					
					MathLibrary.FromDbToLinearInPlace(fogAndDmrGainLimit);
					
					targetGain = MathLibrary.SelectUsingMap(fogAndDmrGainLimit, settings.GainpathMap);
					// Solution to avoid overshoot for frequencies below first gain calculation frequency.
					targetGain[0] = Math.Min(targetGain[0], 1.0);
				}
				else
				{
					// Restrict fog and compressor gain
					var fogAndDmrGainLimit = GainHelper.IgMax(leFogGain, settings.Igmax);
					MathLibrary.FromDbToLinearInPlace(fogAndDmrGainLimit);
				
					targetGain = MathLibrary.SelectUsingMap(fogAndDmrGainLimit, this.settings.Ctrlpath.Map);
				}

				switch (inputSignalType)
				{
					case SignalType.Tone:
						for (int bandIdx = 0; bandIdx < directionalityLevel.Length; bandIdx++)
						{
							// Only the current column is scaled; targetGain needs at least one
							// entry per input row.
							directionalityLevel[bandIdx][externalColumnIndex] *= targetGain[bandIdx];
						}

						break;

					case SignalType.Broadband:
						for (int bandIdx = 0; bandIdx < directionalityLevel.Length; bandIdx++)
						{
							for (int channelIdx = 0; channelIdx < directionalityLevel[0].Length; channelIdx++)
							{
								directionalityLevel[bandIdx][channelIdx] *= targetGain[bandIdx];
							}
						}

						break;

					default:
						throw new NotImplementedException();
				}
			}

			// This is the same array that came in as input.Values, now holding the gain-scaled
			// levels.
			return directionalityLevel;
		}
	}
}
