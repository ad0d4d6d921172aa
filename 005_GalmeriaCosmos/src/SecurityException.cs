/*
 * An exception that carries a SecurityCause code beside its message, set only in the constructor
 * and read through Cause. GetObjectData passes straight to the base class without adding the
 * cause.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Cosmos
{
   [Serializable]
   public class SecurityException : Exception
   {
       #region SecurityCause

       public SecurityException(string message, SecurityCause cause) : base(message)
       {
           this.cause = cause;
       }

       /// <summary>
       /// Each member has an explicit number from 0 to 6, so its integer value stays fixed if names
       /// are reordered.
       /// </summary>
       public enum SecurityCause
       {
           LinkKeyMissing = 0,
           Failed = 1,
           HiBondingStateUnknown = 2,
           // Names the callers use.
           SSP_LOW_IO_CAP = 3, SSP_MITM_ON_WITH_LOW_IO_CAP = 4,
           // Names the callers use.
           PAIRING_NOT_SUPPORTED = 5, CRYPTOGRAPHIC_MISMATCH = 6,
       }

       #endregion // SecurityCause

       private SecurityCause cause;

       #region Properties

       public SecurityCause Cause
       {
           get
           {
               return cause;
           }
       }

       #endregion // Properties

       #region ISerializable Members

       public override void GetObjectData(SerializationInfo info, StreamingContext context)
       {
           base.GetObjectData(info, context);
       }

       #endregion ISerializable Members
   }
}
