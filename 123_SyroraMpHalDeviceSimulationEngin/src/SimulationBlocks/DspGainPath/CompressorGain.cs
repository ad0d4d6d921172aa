/*
 * Turns per-band levels into per-channel compressor gains. GetCompressorBands produces linear band
 * magnitudes, either by mixing the mic input correction levels through a weighting matrix or by
 * taking the root sum of squares over the directionality bands. GetCompressorGain converts those
 * magnitudes to calibrated dB levels and remaps them to channels. It can add a limited bias from a
 * 24-channel level, reads gains from piecewise-linear kneepoint curves, and subtracts a weighted
 * adaptation gain. The Abssqr string picks the path; only "off" and "on" are handled.
 */
using System;
using System.Linq;
using System.Numerics;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspGainPath
{

	internal class CompressorGain
	{
		private readonly CompressorSettings settings;

		public CompressorGain(CompressorSettings settings)
		{
			this.settings = settings;
		}

		/// <summary>
		/// With "off", row col at index len is |Σ wsMapmtx[row][col]·input[row][len]| over all
		/// input rows, so wsMapmtx needs one row per input channel. With "on", the result has one
		/// row per OgleCalibValue entry. Any other Abssqr value returns null.
		/// </summary>
		internal double[][] GetCompressorBands(Complex[][] gainpathMicInputCorrLevel, Complex[][] directionalityFirstbandLevel)
		{
			double[][] compressorBand = null;
			if (settings.Abssqr == "off")
			{
				double[][] wsMapmtx = settings.WsMapmtx;
				int columns = wsMapmtx[0].Length;
				int length = gainpathMicInputCorrLevel[0].Length;
				compressorBand = new double[columns][];
				for (int col = 0; col < columns; col++)
				{
					compressorBand[col] = new double[length];
					for (int len = 0; len < length; len++)
					{
						Complex temp = Complex.Zero;
						for (int row = 0; row < gainpathMicInputCorrLevel.Length; row++)
						{
							temp += wsMapmtx[row][col] * gainpathMicInputCorrLevel[row][len];
						}

						compressorBand[col][len] = Complex.Abs(temp);
					}
				}
			}
			else if (settings.Abssqr == "on")
			{
				int edge = settings.OgleCalibValue.Length;
				double[] temp = new double[directionalityFirstbandLevel[0].Length];

				foreach (Complex[] subcomplex in directionalityFirstbandLevel)
				{
					for (int i = 0; i < subcomplex.Length; i++)
					{
						// Adds |z|² over all directionality bands at each index; the square root
						// below then gives the Euclidean norm, so the values 3 and 4i at one index
						// give 5.
						temp[i] += subcomplex[i].Real * subcomplex[i].Real + subcomplex[i].Imaginary * subcomplex[i].Imaginary;
					}
				}

				for (int i = 0; i < temp.Length; i++)
				{
					temp[i] = Math.Sqrt(temp[i]);
				}

				// Enumerable.Repeat puts the same temp array into every row, so all rows are one
				// array instance and writing through one row changes them all.
				compressorBand = Enumerable.Repeat(temp, edge).ToArray();
			}

			return compressorBand;
		}

		/// <summary>
		/// For acoustical input, the caller's compressorBand array is converted to calibrated dB in
		/// place by GetCompressorLevel. For broadband input with Abssqr "on", inputMean is
		/// converted in place instead.
		/// </summary>
		internal double[] GetCompressorGain(SignalType inputSignalType, 
			double[] compressorBand, double[] inputMean, 
			double[] compressorBand24, double[] inputMean24)
		{
			var compressorLevelDbCalibAud = new double[compressorBand.Length];

			// Di instances handle different le types based on the input signal type.
			switch (inputSignalType)
			{
				case SignalType.Acoustical:
					compressorLevelDbCalibAud = this.GetCompressorLevel(compressorBand, this.settings.OgleCalibValue);
					break;
				case SignalType.Broadband:
					compressorLevelDbCalibAud = this.GetBroadbandCompressorLevel(inputMean, compressorBand.Length);
					break;
				default:
					throw new ArgumentException($"Unknown input signal type: {inputSignalType}", nameof(inputSignalType));
			}

			// DeepCopy makes sure the in-place addition of AudiologicalCalib below writes to a
			// fresh array and not to compressorLevelDbCalibAud.
			double[] mapLevelAudiologicalInput = MathLibrary.DeepCopy(MathLibrary.SelectUsingMap(compressorLevelDbCalibAud, this.settings.Map));
			MathLibrary.AddInPlace(mapLevelAudiologicalInput, this.settings.AudiologicalCalib);

			double[] compressorGain;
			// A null Generation counts as version 0.0 and takes the standard path; for example 2.9
			// is standard, while 3.0 and later take the hybrid path.
			if ((this.settings.Generation ?? new Version()) < new Version(3, 0))
			{
				// Standard dsp. use the mapped di input signal to generate the compressor gain
				compressorGain = GenericGiom(mapLevelAudiologicalInput, this.settings.Gain);
			}
			else
			{
				// Hybrid dsp. use the unmapped and uncalibrated 24 channel signal to create a bias level and then
				// apply the bias level to the mapped di signal to create the compressor gain
				double[] fusedLevelAudiologicalInput =
					this.HybridCompressionBias(inputSignalType, inputMean24, compressorBand24, mapLevelAudiologicalInput);
				compressorGain = GenericGiom(fusedLevelAudiologicalInput, this.settings.Gain);
			}

			// The adaptation gain always uses the mapped level without the hybrid bias, even when
			// the compressor gain came from the fused level.
			double[] aamGain = GenericGiom(mapLevelAudiologicalInput, this.settings.AamGain);
			double[] gain = AutoAdaptationManagerGain(compressorGain, aamGain, this.settings.AamWeight);

			return gain;
		}

		private double[] HybridCompressionBias(
			SignalType inputSignalType,
			double[] inputMean24,
			double[] compressor24Bands,
			double[] compressorLevelDbCalibAud)
		{
			// Select builds a new array, so the in-place dB conversion on the acoustical path
			// leaves the caller's 24-band array unchanged.
			compressor24Bands = compressor24Bands.Select(Math.Abs).ToArray();

			double[] compressorLevelDbCalibCu;
			switch (inputSignalType)
			{
				case SignalType.Acoustical:
					compressorLevelDbCalibCu =
						this.GetCompressorLevel(compressor24Bands, this.settings.HybridCalibration);
					break;
				case SignalType.Broadband:
					compressorLevelDbCalibCu =
						this.GetHybridCompressorLevel(inputMean24, compressor24Bands.Length);
					break;
				default:
					throw new ArgumentException($"Unknown input signal type: {inputSignalType}", nameof(inputSignalType));
			}

			// Each channel's bias is HybridEnable times (24-channel level − mapped level), clamped
			// to the saturation bounds and then added back. For example, 70 and 60 with enable 1
			// and bounds −5 and 5 give a bias of 10, limited to 5, so the result is 65. An enable
			// entry of 0 leaves that channel at the mapped level.
			double[] diff = MathLibrary.MultiplyElements(this.settings.HybridEnable,
				MathLibrary.Subtract(compressorLevelDbCalibCu, compressorLevelDbCalibAud));
			double[] diffLimited =
				MathLibrary.Min(MathLibrary.Max(diff, this.settings.HybridSaturationLower),
					this.settings.HybridSaturationUpper);
			return MathLibrary.Add(compressorLevelDbCalibAud, diffLimited);
		}

		/// <summary>
		/// Returns stationaryGain[i] − adaptationGain[i]·weight for each channel; for example 20 −
		/// 4·0.5 = 18. Both arrays need the same length.
		/// </summary>
		private static double[] AutoAdaptationManagerGain(double[] stationaryGain, double[] adaptationGain, double weight)
		{
			double[] stationaryGainWeighted = new double[stationaryGain.Length];
			for (int i = 0; i < stationaryGain.Length; i++)
			{
				stationaryGainWeighted[i] = stationaryGain[i] - adaptationGain[i] * weight;
			}

			return stationaryGainWeighted;
		}

		/// <summary>
		/// With "off", the level comes from the estimator helpers, which use the attack and release
		/// coefficients and minimum values. With "on", inputMean itself is used, so the dB
		/// conversion below overwrites the caller's array. Only the first compressorLength entries
		/// get OgleCalibValue added, and both arrays need at least that many entries.
		/// </summary>
		private double[] GetBroadbandCompressorLevel(double[] inputMean, int compressorLength)
		{
			double[][] temp;
			double[] compressorLevelDb;
			if (this.settings.Abssqr == "off")
			{
				temp = LevelEstimatorHelper.ComputeLeReyleigh(this.settings.LeAtkCoef, this.settings.LeRelCoef, inputMean);
				compressorLevelDb = LevelEstimatorHelper.ComputeLeNormal(this.settings.OgleAtkMinval, this.settings.OgleRelMinval, temp[0], temp[1]);
			}
			else if (this.settings.Abssqr == "on")
			{
				compressorLevelDb = inputMean;
			}
			else
			{
				throw new InvalidOperationException("Invalid state of \"Abssqr\": " + this.settings.Abssqr);
			}


			MathLibrary.SafeToDbInPlace(compressorLevelDb, 20);
			
			double[] ogleCalibValue = this.settings.OgleCalibValue;
			double[] compressorLevelDbCalibAud = new double[compressorLength];
			for (int i = 0; i < compressorLength; i++)
			{
				compressorLevelDbCalibAud[i] = compressorLevelDb[i] + ogleCalibValue[i];
			}
			
			return compressorLevelDbCalibAud;
		}

		/// <summary>
		/// Unlike the broadband path, this always uses the estimator, whatever Abssqr is set to,
		/// with the hybrid coefficients, minimum values and HybridCalibration.
		/// </summary>
		private double[] GetHybridCompressorLevel(double[] inputMean, int compressorLength)
		{
			double[][] temp = LevelEstimatorHelper.ComputeLeReyleigh(
				this.settings.HybridLeAtkCoef, this.settings.HybridLeRelCoef, inputMean);
			double[] compressorLevelDb = LevelEstimatorHelper.ComputeLeNormal(
				this.settings.HybridOgleAtkMinval, this.settings.HybridOgleRelMinval, temp[0], temp[1]);
			MathLibrary.SafeToDbInPlace(compressorLevelDb, 20);

			double[] ogleCalibValue = this.settings.HybridCalibration;
			double[] compressorLevelDbCalibAud = new double[compressorLength];
			for (int i = 0; i < compressorLength; i++)
			{
				compressorLevelDbCalibAud[i] = compressorLevelDb[i] + ogleCalibValue[i];
			}

			return compressorLevelDbCalibAud;
		}

		/// <summary>
		/// Converts and calibrates in place and returns the same array it received.
		/// </summary>
		private double[] GetCompressorLevel(double[] compressorLevel, double[] calibrationValue)
		{
			MathLibrary.SafeToDbInPlace(compressorLevel, 20);
			MathLibrary.AddInPlace(compressorLevel, calibrationValue);
			return compressorLevel;
		}

		/// <summary>
		/// For each channel, gain is linear interpolation over that channel's kneepoints. Above the
		/// last knee it extrapolates with the last segment's slope; at or below knee[1] it uses the
		/// first segment, which also extrapolates below knee[0]. The result is then clamped to
		/// minval and maxval. With knees 40, 60, 80 and values 20, 15, 10, x = 70 gives 12.5, x =
		/// 90 gives 7.5, and x = 30 gives 22.5.
		/// </summary>
		private static double[] GenericGiom(double[] x, GainSettings gain)
		{
			double[][] knee = gain.Kneepoints;
			double[][] val = gain.Values;
			double[] minval = gain.Minval;
			double[] maxval = gain.Maxval;

			int edge = knee.Length;
			double[] y = new double[x.Length];

			for (int freqIndex = 0; freqIndex < x.Length; freqIndex++)
			{
				if (edge == 1)
				{
					// With a single kneepoint the gain is the single row of values.
					y[freqIndex] = val[0][freqIndex];
				}
				else if (x[freqIndex] > knee[edge - 1][freqIndex])
				{
					y[freqIndex] = val[edge - 1][freqIndex] + (x[freqIndex] - knee[edge - 1][freqIndex]) * (val[edge - 1][freqIndex] - val[edge - 2][freqIndex]) / (knee[edge - 1][freqIndex] - knee[edge - 2][freqIndex]);
				}
				else if (x[freqIndex] <= knee[1][freqIndex])
				{
					y[freqIndex] = val[0][freqIndex] + (x[freqIndex] - knee[0][freqIndex]) * (val[1][freqIndex] - val[0][freqIndex]) / (knee[1][freqIndex] - knee[0][freqIndex]);
				}
				else
				{
					// Only reached for knee[1] < x ≤ last knee. The search needs knees that
					// increase within the channel; if no segment matches, y stays 0 until the
					// clamp below.
					for (int edgeIndex = 0; edgeIndex < edge - 1; edgeIndex++)
					{
						if (x[freqIndex] > knee[edgeIndex][freqIndex] && x[freqIndex] <= knee[edgeIndex + 1][freqIndex])
						{
							y[freqIndex] = val[edgeIndex][freqIndex] + (x[freqIndex] - knee[edgeIndex][freqIndex]) * (val[edgeIndex + 1][freqIndex] - val[edgeIndex][freqIndex]) / (knee[edgeIndex + 1][freqIndex] - knee[edgeIndex][freqIndex]);
						}
					}
				}
				y[freqIndex] = Math.Max(y[freqIndex], minval[freqIndex]);
				y[freqIndex] = Math.Min(y[freqIndex], maxval[freqIndex]);
			}

			return y;
		}
	}
}
