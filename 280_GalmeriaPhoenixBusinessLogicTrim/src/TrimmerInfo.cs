/*
 * Describes a trimmer by name, unit, scope and read-only flag for data-contract serialization;
 * equality and hashing use only Name and Unit, so instances differing just in Scope or IsReadOnly
 * count as equal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
	[DebuggerDisplay("Scope={Scope}, Unit={Unit}, Name={Name}")]
	[DataContract]
	public class TrimmerInfo : IEquatable<TrimmerInfo>
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Unit { get; set; }
		[DataMember]
		public string Scope { get; set; }
		[DataMember]
		public bool IsReadOnly { get; set; }

		public override bool Equals(object obj)
		{
			return Equals(obj as TrimmerInfo);
		}

		public bool Equals(TrimmerInfo other)
		{
			return other != null &&
				Name == other.Name &&
				Unit == other.Unit;
		}

		public override int GetHashCode()
		{
			// A null Name or Unit hashes as zero through the default comparer, so neither throws
			// here.
			var hashCode = -1996304355;
			hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Name);
			return (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Unit);
		}
	}
}
