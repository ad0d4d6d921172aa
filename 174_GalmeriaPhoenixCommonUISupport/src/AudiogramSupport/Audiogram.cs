/*
 * Keeps an audiogram as a list of frequency/level points and finds, changes, inserts and removes
 * points by frequency. Frequencies match only when exactly equal, since the tolerance is
 * double.Epsilon, and the lookups built on First throw when no point matches.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

using System;
using System.Collections.Generic;
using System.Linq;

public class Audiogram : UICollection<AudiogramPoint>
{
	/// <summary>
	/// The copies are made lazily, only when the result is enumerated.
	/// </summary>
	public IEnumerable<AudiogramPoint> Clone()
	{
		return this.Select(point => new AudiogramPoint { Frequency = point.Frequency, Value = point.Value, MeasurementPointTag = point.MeasurementPointTag });
	}

	public bool EqualsTo(IEnumerable<AudiogramPoint> other)
	{
		if (other is null)
		{
			return false;
		}

		if (ReferenceEquals(this, other))
		{
			return true;
		}

		// Only an object of this exact runtime type can be equal, so a plain list of the same
		// points returns false.
		if (this.GetType() != other.GetType())
		{
			return false;
		}

		// Sorting copies by frequency makes point order irrelevant before the pairwise compare.
		var audiogram1 = this.ToList();
		audiogram1.Sort((point1, point2) => point1.Frequency.CompareTo(point2.Frequency));
		var audiogram2 = other.ToList();
		audiogram2.Sort((point1, point2) => point1.Frequency.CompareTo(point2.Frequency));

		return audiogram1.SequenceEqual(audiogram2);
	}

	public AudiogramPoint GetPoint(double frequency)
	{
		return this.First(point => Math.Abs(point.Frequency - frequency) < double.Epsilon);
	}

	public bool ContainsPoint(double frequency)
	{
		return this.Any(point => Math.Abs(point.Frequency - frequency) < double.Epsilon);
	}

	public bool ContainsPointLevel(double frequency, double level)
	{
		// Checking presence first keeps GetPoint from throwing on a missing frequency.
		return this.ContainsPoint(frequency) && Math.Abs(this.GetPoint(frequency).Value - level) < double.Epsilon;
	}

	public void UpdatePoint(double frequency, double value)
	{
		var point = this.First(point => Math.Abs(point.Frequency - frequency) < double.Epsilon);
		point.Value = value;
	}

	public void UpdatePoint(double frequency, string? measurementPointTag)
	{
		var point = this.First(point => Math.Abs(point.Frequency - frequency) < double.Epsilon);
		point.MeasurementPointTag = measurementPointTag;
	}

	public void AddPoint(double frequency, double value)
	{
		// Inserts after the last lower frequency: with 250, 500 and 1000, adding 750 goes to index
		// 2 and adding 100 goes to index 0.
		int index = 0;
		AudiogramPoint leftPoint = this.LastOrDefault(point => point.Frequency < frequency);

		if (leftPoint != null)
		{
			index = this.IndexOf(leftPoint) + 1;
		}

		this.Insert(
			index,
			new AudiogramPoint { Frequency = frequency, Value = value, MeasurementPointTag = "Unmasked" });
	}

	public void RemovePoint(double frequency)
	{
		var point = this.First(point => Math.Abs(point.Frequency - frequency) < double.Epsilon);
		this.Remove(point);
	}
}
