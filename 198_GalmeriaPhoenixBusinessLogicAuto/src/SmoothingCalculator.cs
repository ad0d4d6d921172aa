/*
 * Resamples and smooths spectra held as parallel, ascending Frequencies and Values arrays.
 * InterpolateAndSmooth fills a 1 Hz grid by linear interpolation, then takes a moving average
 * whose window spans a fixed number of steps of a built-in frequency table. It emits one value per
 * table frequency within the data's range and resamples that onto the caller's frequencies.
 * CosineInterpolation instead merges the caller's frequencies with the spectrum's own and
 * evaluates a cosine-weighted interpolation at each. Both return an input with fewer than two
 * points, or with unequal array lengths, unchanged.
 */
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine {
	internal static class SmoothingCalculator {
		private const int CosineInterpolationLengthThresholdForSmoothing = 80;

		// These values are based on the smoothing frequencies table
		private const int NLow = -191;
		/// <summary>
		/// The output loop runs i from NStart to NHigh and reads the table at i - 1 - NLow, that is
		/// indices 30 through 404. Indices past the table's end are skipped by the length checks
		/// there.
		/// </summary>
		private const int NHigh = 214;
		private const int NStart = -160;

		public static int SpectrumLengthThresholdForSmoothing() {
			return CosineInterpolationLengthThresholdForSmoothing;
		}

		/// <summary>
		/// Always smooths with a window of 10 table steps on each side before resampling onto
		/// frequencies.
		/// </summary>
		public static Spectrum InterpolateAndSmooth(Spectrum spectrum, double[] frequencies) {
			return TalvavikSmoothing(10, spectrum).ToFrequencies(frequencies);
		}

		public static Spectrum CosineInterpolation(Spectrum spectrum, double[] providedFrequencies) {
			if (!IsSpectrumValid(spectrum)) {
				return spectrum;
			}

			var x = spectrum.Frequencies;
			var y = spectrum.Values;

			var interpolator = new CosineInterpolator(x, y);

			var xnew = providedFrequencies;
			// lowIndex is the first requested frequency at or above the spectrum's first
			// frequency, and highIndex the first at or above its last. When none reaches the last,
			// highIndex is pulled back to the final requested one.
			var lowIndex = GetIndexForFrequency(xnew, x[0]);
			var highIndex = GetIndexForFrequency(xnew, x[x.Length-1]);

			if (highIndex == xnew.Length) {
				highIndex--;
			}

			var xNewList = new List<double>();
			// Originals are merged only from the first one at or above xnew[lowIndex], so lower
			// originals are left out. Example: x = {100, 200, 400} with requested {50, 150, 200,
			// 300, 500} gives lowIndex 1, highIndex 4 and output {150, 200, 300, 400, 500}. Here
			// 50 and 100 are dropped, 200 appears once, and 400 is slotted in before 500.
			var xOldIndex = GetIndexForFrequency(x, xnew[lowIndex]);
			
			for (var index = lowIndex; index <= highIndex; index++) {
				while (xOldIndex < x.Length && xnew[index] > x[xOldIndex]) {
					xNewList.Add(x[xOldIndex]);
					xOldIndex++;
				}
				// An original equal to the requested frequency is skipped so that point is not
				// listed twice.
				if (xOldIndex < x.Length && xnew[index] == x[xOldIndex]) {
					xOldIndex++;
				}
				xNewList.Add(xnew[index]);
			}
			// Originals beyond the last requested frequency are appended, so the upper end of the
			// spectrum is kept.
			for (; xOldIndex < x.Length; xOldIndex++) {
				xNewList.Add(x[xOldIndex]);
			}

			// The interpolator keeps a cursor, so evaluating the ascending merged list walks the
			// originals once. In the example, 150 gets the plain mean of the values at 100 and
			// 200, and 500 gets the value at 400.
			var ynew = xNewList.Select(v => interpolator.CalculateY(v));
			var result = new Spectrum {
				Frequencies = xNewList.ToArray(),
				Values = ynew.ToArray(),
			};

			return result;
		}

		private static Spectrum TalvavikSmoothing(int smoothingFactor, Spectrum data) {
			if (!IsSpectrumValid(data)) {
				return data;
			}

			var result = new FastSpectrum();

			var frequencies = GetSmoothingFrequenciesTable();

			var yValuesNew = new List<double>();

			var yGotValuesNew = new List<double>();

			var minFrequency = data.Frequencies[0];

			// Both ends are rounded to whole Hz and mapped to the first table index at or above
			// them.
			var lowFreqIndex = GetIndexForFrequency(frequencies, Convert.ToInt32(data.Frequencies[0]));

			var highFreqIndex = GetIndexForFrequency(frequencies, Convert.ToInt32(data.Frequencies[data.Frequencies.Length - 1]));

			// The window is clamped to the end of the table, so it narrows near 20000 Hz.
			var frequenciesLength = Convert.ToInt32(frequencies[Math.Min(highFreqIndex + smoothingFactor, frequencies.Length - 1)]);
			
			// lowFreq is the table frequency smoothingFactor + 1 steps below the start and is the
			// origin of the 1 Hz sample buffer. Despite its name, frequenciesLength is a frequency
			// used as the buffer's end.
			var lowFreq = FindLowFreq(smoothingFactor, lowFreqIndex, frequencies);
			// One slot per whole Hz from lowFreq up to, but not including, frequenciesLength.
			var yValues = new double[frequenciesLength - lowFreq];
			// Fills yValues by linear interpolation and returns the frequency just below the last
			// data point, which later bounds the output.
			var highestFrequency = FindHighestFrequency(data, frequenciesLength, lowFreq, yValues);
			var divisor = 0.0;
			var divisorIndex = 0;
			// Window bounds are clamped to the table and to lowFreq, so the window narrows near
			// 63 Hz.
			var start = TableOffset(frequencies, (lowFreqIndex - smoothingFactor) - 1, lowFreq);
			// The initial sum covers the samples from the start index minus smoothingFactor + 1 up
			// to one step below start + smoothingFactor. divisorIndex counts them, so each mean
			// divides by the actual sample count.
			var stop = TableOffset(frequencies, (lowFreqIndex + smoothingFactor) - 1, lowFreq);

			for (var i = start; i < stop; i++) {
				// Calculates sum for the initial smoothingFrequency range
				divisor += yValues[i];
				divisorIndex++;
			}

			// Sliding window with f = smoothingFactor: each step drops the samples between table[x
			// - f - 1] and table[x - f] and adds those between table[x + f - 1] and table[x + f].
			// The mean for index x thus covers every 1 Hz sample from table[x - f] up to, but not
			// including, table[x + f], clamped at the table ends and at lowFreq. Because table
			// steps widen with frequency, the window spans tens of Hz near 100 Hz but thousands
			// near 10 kHz.
			for (var xIndex = lowFreqIndex; xIndex <= highFreqIndex; xIndex++) {
				var tempStop = 0.0;
				var tempStart = 0.0;
				start = TableOffset(frequencies, (xIndex - smoothingFactor) - 1, lowFreq);
				stop = TableOffset(frequencies, (xIndex - smoothingFactor), lowFreq);
				for (var i = start; i < stop; i++) {
					tempStop += yValues[i];
					divisorIndex--;
				}
				start = TableOffset(frequencies, (xIndex + smoothingFactor) - 1, lowFreq);
				stop = TableOffset(frequencies, (xIndex + smoothingFactor), lowFreq);
				for (var i = start; i < stop; i++) {
					tempStart += yValues[i];
					divisorIndex++;
				}
				divisor -= tempStop;
				divisor += tempStart;
				yValuesNew.Add(divisor / divisorIndex);
			}

			// Builds the output x-axis from table frequencies, starting at index 30. A slot only
			// advances once its frequency reaches the data's first frequency, so lower entries are
			// overwritten. The walk stops at the first frequency above highestFrequency.
			var n = 0;
			for (var i = NStart; i <= NHigh; i++) {
				if (yGotValuesNew.Count <= n) {
					yGotValuesNew.Add(0);
				}

				if (frequencies.Length > (i - 1 -NLow)) {
					yGotValuesNew[n] = frequencies[i - 1 - NLow];
				}

				if (yGotValuesNew[n] > highestFrequency) {
					// InsertData pairs by position, matching the nth table frequency at or above
					// the start with the nth moving average.
					result.InsertData(yGotValuesNew, yValuesNew);
					return result.ToSpectrum();
				}
				
				if (frequencies.Length > (i - 1 - NLow) && frequencies[i - 1 - NLow] >= minFrequency) {
					n++;
				}
			}

			result.InsertData(yGotValuesNew, yValuesNew);
			return result.ToSpectrum();
		}

		/// <summary>
		/// Maps frequency to value; inserting an existing frequency replaces its value.
		/// </summary>
		private class FastSpectrum {
			private readonly Dictionary<double, double> spectrum = new();

			public void InsertData(List<double> newXData, List<double> newYData) {
				for (var i = 0; i < newXData.Count; i++) {
					InsertValue(newXData[i], newYData[i]);
				}
			}

			private void InsertValue(double key, double value) {
				if (spectrum.ContainsKey(key)) {
					spectrum[key] = value;
				} else {
					spectrum.Add(key, value);
				}
			}

			/// <summary>
			/// Dictionary Keys and Values enumerate in matching order, so frequency/value pairs
			/// stay aligned.
			/// </summary>
			public Spectrum ToSpectrum() {
				return new Spectrum {
					Frequencies = spectrum.Keys.ToArray(),
					Values = spectrum.Values.ToArray(),
				};
			}
		}

		private static double[] GetSmoothingFrequenciesTable() {
			return new double[] {
				63, 64, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77,
				78, 80, 81, 82, 83, 84, 85, 87, 88, 89, 90, 92, 93, 94, 95, 97, 98, 100, 101,
				103, 104, 106, 107, 109, 110, 112, 113, 115, 117, 119, 120, 122, 123, 125,
				127, 130, 131, 133, 135, 137, 139, 141, 143, 145, 147, 150, 152, 154, 157,
				160, 161, 163, 165, 168, 170, 173, 175, 178, 180, 183, 185, 188, 191, 194,
				197, 200, 202, 205, 208, 211, 214, 218, 221, 224, 227, 230, 233, 237, 240, 244,
				247, 250, 254, 259, 262, 266, 270, 274, 278, 282, 286, 290, 294, 299, 303, 307, 311,
				315, 320, 325, 330, 335, 340, 345, 350, 355, 360, 365, 370, 376, 381, 387, 393, 400,
				405, 410, 416, 422, 428, 434, 440, 447, 453, 460, 466, 473, 480, 487, 493,
				500, 510, 520, 525, 530, 540, 550, 555, 560, 570, 580, 590,
				600, 605, 610, 620, 630, 640, 650, 660, 670, 680, 690, 700, 710, 720,
				730, 740, 750, 760, 770, 785, 800, 810, 820, 830, 840,
				855, 870, 880, 890, 905, 920, 930, 940, 955, 970, 985,
				1000, 1015, 1030, 1045, 1060, 1075, 1090, 1105, 1120, 1135,
				1150, 1170, 1190, 1205, 1220, 1235, 1250, 1275, 1300, 1315,
				1330, 1350, 1370, 1390, 1410, 1430, 1450, 1475, 1500, 1520,
				1540, 1570, 1600, 1615, 1630, 1655, 1680, 1705, 1730, 1755,
				1780, 1805, 1830, 1855, 1880, 1910, 1940, 1970, 2000,
				2025, 2050, 2080, 2110, 2145, 2180, 2210, 2240,
				2270, 2300, 2335, 2370, 2405, 2440, 2470, 2500, 2545, 2590,
				2625, 2660, 2700, 2740, 2780, 2820, 2860, 2900, 2950, 3000,
				3035, 3070, 3110, 3150, 3200, 3250, 3300, 3350, 3400,
				3450, 3500, 3550, 3600, 3650, 3705, 3760, 3815, 3870, 3934, 4000, 4050,
				4100, 4160, 4220, 4280, 4340, 4405, 4470, 4535, 4600, 4665, 4730, 4799,
				4870, 4935, 5000, 5099, 5200, 5250, 5300, 5399, 5500, 5550, 5600,
				5699, 5800, 5899, 6000, 6050, 6100, 6199, 6300, 6399, 6500, 6599,
				6700, 6799, 6900, 6999, 7100, 7199, 7300, 7399, 7500, 7599, 7700, 7849,
				8000, 8099, 8200, 8299, 8400, 8549, 8700, 8849, 9000, 9099, 9200, 9299,
				9400, 9549, 9700, 9849, 10000, 10149, 10300, 10449, 10600, 10749, 10900,
				11049, 11200, 11349, 11500, 11698, 11900, 12049, 12200, 12349, 12500, 12748,
				13000, 13149, 13300, 13499, 13700, 13849, 14000, 14248, 14500, 14748,
				15000, 15199, 15400, 15697, 16000, 16149, 16300, 16548, 16800, 17048, 17300, 17647,
				18000, 18149, 18300, 18548, 18800, 19098, 19400, 19698, 20000,
			};
		}

		/// <summary>
		/// Linear scan that assumes ascending order. It returns the first index whose value is at
		/// or above freq, or the array length when none is. On the table, 99 and 100 both give 32,
		/// and anything above 20000 gives the length.
		/// </summary>
		private static int GetIndexForFrequency(double[] smoothingFrequenciesTable, double freq) {
			for (var i = 0; i < smoothingFrequenciesTable.Count(); i++) {
				if (smoothingFrequenciesTable[i] >= freq) {
					return i;
				}
			}

			return smoothingFrequenciesTable.Count();
		}

		/// <summary>
		/// For an invalid spectrum nothing is filled, and the first frequency, or 0, is returned.
		/// </summary>
		private static double FindHighestFrequency(Spectrum data, int highFreq, int lowFreq, double[] newy) {
			var result = 0.0;
			var highestFrequencyIndex = 0;
			if (!IsSpectrumValid(data)) {
				data ??= new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() };
				data.Values = data.Values ?? Array.Empty<double>();
				data.Frequencies = data.Frequencies ?? Array.Empty<double>();
				if (data.Frequencies.Any()) {
					return data.Frequencies[0];
				}
			return result;
			}

			var y0 = data.Values[highestFrequencyIndex];
			var y1 = data.Values[highestFrequencyIndex + 1];
			var x0 = data.Frequencies[highestFrequencyIndex];
			var x1 = data.Frequencies[highestFrequencyIndex + 1];

			// For each whole Hz lowFreq + i, interpolates linearly on the current segment [x0,
			// x1], which also extrapolates below the first point. Once the last point is passed,
			// the last value is held. The segment advances after the sample at x1 is written, and
			// result records the Hz just before it. Example: points at 100 and 200 Hz with lowFreq
			// 85 give result 199.
			for (var i = 0; i < highFreq - lowFreq; i++) {
				if (highestFrequencyIndex + 1 >= data.Frequencies.Length) {
					newy[i] = data.Values[data.Frequencies.Length-1];
				} else {
					newy[i] = ((y1 - y0) * (lowFreq + i - x0) / (x1 - x0)) + y0;
				}

				if (highestFrequencyIndex + 1 < data.Frequencies.Length && lowFreq + i >= x1) {
					highestFrequencyIndex++;
					result = lowFreq + i - 1;
					y0 = y1;
					x0 = x1;
					if (highestFrequencyIndex + 1 < data.Frequencies.Length) {
						y1 = data.Values[highestFrequencyIndex + 1];
						x1 = data.Frequencies[highestFrequencyIndex + 1];
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Steps smoothingFactor + 1 entries down from startIndex. When that would go below 0, it
		/// falls back to startIndex itself rather than to 0. Example: startIndex 5 with factor 10
		/// gives table[5] = 68.
		/// </summary>
		private static int FindLowFreq(int smoothingFactor, int startIndex, double[] smoothingFrequenciesTable)
		{
			var lowFreqIndex = (startIndex - smoothingFactor - 1) < 0 ? startIndex : startIndex - smoothingFactor - 1;

			return Convert.ToInt32(smoothingFrequenciesTable[lowFreqIndex]);
		}

		/// <summary>
		/// Converts a table index to an offset into the 1 Hz buffer. The index is clamped to the
		/// table, the frequency floored at lowFreq, and lowFreq subtracted, so the result is never
		/// negative. Example: with lowFreq 85, index -3 reads 63 and gives 0.
		/// </summary>
		private static int TableOffset(double[] table, int index, int lowFreq) {
			return Math.Max(Convert.ToInt32(table[Math.Clamp(index, 0, table.Length - 1)]), lowFreq) - lowFreq;
		}

		/// <summary>
		/// Requires at least two values and two frequencies of equal count. Null arrays or a null
		/// spectrum give false.
		/// </summary>
		private static bool IsSpectrumValid(Spectrum? spectrum) {
			return spectrum is {Values.Length: >= 2} && spectrum is not null && spectrum.Frequencies?.Length >= 2 &&
				   spectrum?.Values.Length == spectrum?.Frequencies.Length;
		}
		
		/// <summary>
		/// Keeps a cursor into x between calls, so ascending queries cost one pass overall. The
		/// cursor resets to the start when a query falls below the current point.
		/// </summary>
		private class CosineInterpolator {
			private readonly double[] x;
			private readonly double[] y;
			private int index;

			public CosineInterpolator(double[] x, double[] y) {
				// Throws for empty or mismatched arrays; x is expected in ascending order.
				if (x.Length != y.Length || x.Length == 0) {
					throw new ArgumentException("CosineInterpolator: invalid input arrays");
				}

				this.x = x;
				this.y = y;
			}

			public double CalculateY(double x) {
				if (x < this.x[index]) {
					index = 0;
				}

				for (; index < this.x.Length && x > this.x[index]; index++) {
				}

				// Queries at or below the first point return the first value, and those beyond the
				// last point return the last value.
				if (index == 0) {
					return y[0];
				}

				if (index >= this.x.Length) {
					return y[y.Length - 1];
				}

				if (x == this.x[index]) {
					return y[index];
				}

				// Cosine weight h = (1 - cos(pi·t)) / 2 for position t between the neighbours. So
				// t = 0.5 gives h = 0.5 and t = 0.25 gives about 0.146, easing in and out of each
				// point instead of following a straight line.
				var factor = (x - this.x[index - 1]) / (this.x[index] - this.x[index - 1]);
				var h = (1 - Math.Cos(factor * Math.PI)) / 2;
				return y[index - 1] * (1 - h) + (y[index] * h);
			}
		}
	}
}
