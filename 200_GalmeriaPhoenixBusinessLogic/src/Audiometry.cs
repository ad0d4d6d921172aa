using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
	[DataContract]
	[SessionDataContract]
	[DataDictionary(Service = "Godzilla", Type = "Data")]
	public sealed class Audiometry : IEquatable<Audiometry>
	{
		///<summary>
		///Reference on which audiometry, air- or bone conduction, was performed
		///</summary>
		[DataMember(Order = 10)]
		[DataDictionary(ValidFrom = "20.2")]
		public AudiometryMethod AudiometryMethod { get; set; }

		///<summary>
		///Reference on which transducer, headphone or earphone, was used to perform audiometry
		///</summary>
		[DataMember(Order = 20)]
		[DataDictionary(ValidFrom = "20.2")]
		public AudiometryTransducer AudiometryTransducer { get; set; }

		///<summary>
		///Reference on which unit, dBHL or dBSL, was used when performing audiometry
		///</summary>
		[DataMember(Order = 30)]
		[DataDictionary(ValidFrom = "20.2")]
		public AudiometryUnit AudiometryUnit { get; set; }

		/// <summary>
		/// Implements explicit member-wise copy.
		/// </summary>
		public Audiometry Copy()
		{
			// Shallow copy; independent only while all three properties stay value types.
			return (Audiometry) MemberwiseClone();
		}

		public bool Equals(Audiometry other)
		{
			// This == calls the operator below; object.Equals settles a null without calling back
			// here.
			if (other == null) return false;

			return AudiometryMethod == other.AudiometryMethod &&
				   AudiometryTransducer == other.AudiometryTransducer &&
				   AudiometryUnit == other.AudiometryUnit;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;

			return Equals((Audiometry) obj);
		}

		public override int GetHashCode()
		{
			// Hashes exactly the fields Equals compares, so equal instances hash alike. For values
			// 1, 2, 3: 1*397 ^ 2 = 399, 399*397 = 158403, ^ 3 = 158400.
			return (((int) AudiometryMethod * 397) ^ (int) AudiometryTransducer) * 397 ^ (int) AudiometryUnit;
		}

		public static bool operator ==(Audiometry left, Audiometry right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(Audiometry left, Audiometry right)
		{
			return !Equals(left, right);
		}
	}
}
