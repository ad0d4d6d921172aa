/*
 * A mutable pair of a one-byte vendor and a 32-bit address, compared by both fields. Equals and
 * the == and != operators agree, and null equals only null.
 */
using System;

namespace Galmeria.Cosmos
{
   public class NLAddress
   {
       public NLAddress()
       {
       }

       public NLAddress( byte vendor, uint address )
       {
           this.Vendor = vendor;
           this.Address = address;
       }

       public byte Vendor
       {
           get;
           set;
       }

       public uint Address
       {
           get;
           set;
       }

       public override bool Equals( object other )
       {
           NLAddress x = other as NLAddress;

           // Casting to object makes this a reference null test instead of a call into the
           // overloaded ==.
           if ( (object) x == null ) {
               return false;
           }

           return ( this.Vendor == x.Vendor ) && ( this.Address == x.Address );
       }

       public override int GetHashCode()
       {
           // The hash ignores Vendor and clears the sign bit, so 0xFFFFFFFF hashes to 0x7FFFFFFF.
           return (int) ( this.Address ) & 0x7fffffff;
       }

       public static bool operator==( NLAddress x, NLAddress y )
       {
           if ( (object) x == null ) {
               return ( (object) y == null );
           }

           return x.Equals( y );
       }

       public static bool operator!=( NLAddress x, NLAddress y )
       {
           if ( (object) x == null ) {
               return ( (object) y != null );
           }

           return !x.Equals( y );
       }
   }
}
