namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public struct PersistentDataVersion : IEquatable<PersistentDataVersion>
    {
        /// <summary>
        /// Gets or sets the minor version number of the data contract.
        /// </summary>
        [DataMember(Order = 10)]
        public int MinorVersion { get; set; }

        /// <summary>
        /// Gets or sets the major version number of the data contract.
        /// </summary>
        [DataMember(Order = 20)]
        public int MajorVersion { get; set; }

        #region Override comparers
        /// <summary>
        /// Both numbers must match; neither outranks the other here.
        /// </summary>
        public bool Equals( PersistentDataVersion other ) =>
            MinorVersion == other.MinorVersion && MajorVersion == other.MajorVersion;

        public override bool Equals(object obj)
        {
            // A null object never equals a struct value.
            if ( obj is null ) return false;
            return obj is PersistentDataVersion userDefined && Equals( userDefined );
        }

        /// <summary>
        /// Multiplying MinorVersion by 397 before XOR keeps swapped pairs apart: minor 1, major 2
        /// gives 399, minor 2, major 1 gives 795. Equal versions always hash alike.
        /// </summary>
        public override int GetHashCode() =>
            this.MinorVersion * 397 ^ this.MajorVersion;

        public static bool operator ==( PersistentDataVersion left, PersistentDataVersion right ) => left.Equals( right );

        public static bool operator !=( PersistentDataVersion left, PersistentDataVersion right ) => !left.Equals( right );
        #endregion
    }
}
