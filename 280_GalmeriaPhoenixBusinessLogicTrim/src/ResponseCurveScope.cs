/*
 * Identifies a response curve by program slot and curve type, gives value equality and a matching
 * hash over both, and serializes both through the data contract.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
	/// <summary>
	/// Properties carry DataMember attributes, like TrimmerInfo.
	/// </summary>
	[DataContract]
	public struct ResponseCurveScope : System.IEquatable<ResponseCurveScope>
	{
		[DataMember]
		public CurveType CurveType { get; set; }
		[DataMember]
		public ProgramSlot Program { get; set; }

		public bool Equals(ResponseCurveScope other)
		{
			return this.Program == other.Program && this.CurveType == other.CurveType;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			return obj is ResponseCurveScope curveScope && this.Equals(curveScope);
		}

		public override int GetHashCode()
		{
			// Scaling Program by 397 before the XOR keeps swapped values apart: Program 1 with
			// CurveType 2 gives 399, while Program 2 with CurveType 1 gives 795.
			return ((int)this.Program * 397) ^ (int)this.CurveType;
		}

		public static bool operator ==(ResponseCurveScope left, ResponseCurveScope right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ResponseCurveScope left, ResponseCurveScope right)
		{
			return !left.Equals(right);
		}
	}
}
