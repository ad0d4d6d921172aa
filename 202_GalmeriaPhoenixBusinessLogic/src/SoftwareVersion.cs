namespace Galmeria.Phoenix.BusinessLogic
{
	using System;
	using System.Runtime.Serialization;
	using Galmeria.Phoenix;
	using Galmeria.Phoenix.DataDictionary;

	/// <summary>
	/// A single Seal Software Version
	/// </summary>
	[DataContract]
	[SessionDataContract]
	[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
	public sealed class SoftwareVersion : IEquatable<SoftwareVersion>
	{
		/// <summary>
		/// The Major Version
		/// </summary>
		[DataMember(Order = 10)]
		[DataDictionary(ValidFrom = "20.2")]
		public int MajorVersion
		{
			get;
			set;
		}

		/// <summary>
		/// The Minor Version
		/// </summary>
		[DataMember(Order = 20)]
		[DataDictionary(ValidFrom = "20.2")]
		public int MinorVersion
		{
			get;
			set;
		}

		/// <summary>
		/// The Patch Version
		/// </summary>
		[DataMember(Order = 30)]
		[DataDictionary(ValidFrom = "20.2")]
		public int PatchVersion
		{
			get;
			set;
		}

		/// <summary>
		/// The Pre-release string, if any
		/// </summary>
		[DataMember(Order = 40)]
		[DataDictionary(ValidFrom = "20.2")]
		public string? Prerelease
		{
			get;
			set;
		}

		/// <returns>a copy of this SoftwareVersion</returns>
		public SoftwareVersion Copy()
		{
			return new SoftwareVersion
			{
				MajorVersion = this.MajorVersion,
				MinorVersion = this.MinorVersion,
				PatchVersion = this.PatchVersion,
				Prerelease = this.Prerelease
			};
		}

		/// <inheritdoc/>
		public bool Equals(SoftwareVersion? other)
		{
			// Cast to object so this is a reference null check rather than a call to the
			// overloaded == operator.
			if ((object?)other == null)
			{
				return false;
			}

			// Prerelease compares ordinally and case-sensitively, so "beta" differs from "Beta";
			// two nulls are equal.
			return object.Equals(this.MajorVersion, other.MajorVersion) &&
				object.Equals(this.MinorVersion, other.MinorVersion) &&
				object.Equals(this.PatchVersion, other.PatchVersion) &&
				string.Equals(this.Prerelease, other.Prerelease);
		}

		/// <inheritdoc/>
		public override bool Equals(object? obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != this.GetType())
			{
				return false;
			}
			return this.Equals((SoftwareVersion)obj);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			// Unchecked so the multiply by 397 wraps on overflow instead of throwing in a checked
			// build.
			unchecked
			{
				// Hash depends on the settable properties, so changing one after the instance is
				// stored in a hashed set or dictionary key makes it unfindable. Example for 1.2:
				// 1*397 ^ 2 = 399.
				var hashCode = this.MajorVersion.GetHashCode();
				hashCode = (hashCode * 397) ^ this.MinorVersion.GetHashCode();
				hashCode = (hashCode * 397) ^ this.PatchVersion.GetHashCode();
				// Null Prerelease hashes as 0, matching Equals where two nulls are equal.
				hashCode = (hashCode * 397) ^ (this.Prerelease != null ? this.Prerelease.GetHashCode() : 0);
				return hashCode;
			}
		}

		/// <summary>
		/// Equality operator for SoftwareVersion
		/// </summary>
		/// <param name="left">first sample</param>
		/// <param name="right">second sample</param>
		/// <returns>Equals result</returns>
		public static bool operator ==(SoftwareVersion left, SoftwareVersion right)
		{
			// Both null gives true; one null gives false.
			return object.Equals(left, right);
		}

		/// <summary>
		/// Inequality operator for SoftwareVersion
		/// </summary>
		/// <param name="left">first sample</param>
		/// <param name="right">second sample</param>
		/// <returns>Equals result</returns>
		public static bool operator !=(SoftwareVersion left, SoftwareVersion right)
		{
			return !object.Equals(left, right);
		}
	}
}
