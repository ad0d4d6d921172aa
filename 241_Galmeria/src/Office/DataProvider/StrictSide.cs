using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
    {
    /// <summary>
    /// Specifies the side of the (binocular) instrument.
    /// </summary>
    [Serializable]
    [System.Diagnostics.DebuggerStepThrough()]
    public sealed class StrictSide : BaseSide, IXmlSerializable, IEquatable<StrictSide>
        {
        /// <summary>
        /// left side.
        /// </summary>
        private static readonly StrictSide SideLeft = new StrictSide(OfficeSide.Left);

        /// <summary>
        /// right side.
        /// </summary>
        private static readonly StrictSide SideRight = new StrictSide(OfficeSide.Right);

        /// <summary>
        /// Initializes a new instance of the <see cref="StrictSide"/> class.
        /// (Needed by XMLSerializer!)
        /// </summary>
        public StrictSide() : base(OfficeSide.Left)
            {
            }

        /// <summary>
        /// Initializes a new instance of the <see cref="StrictSide"/> class.
        /// </summary>
        /// <param name="side">The side.</param>
        private StrictSide(OfficeSide side)
            : base(side)
            {
            }

        #region Side stuff

        /// <summary>
        /// Gets the left.
        /// </summary>
        /// <value>The left.</value>
        public static StrictSide Left
            {
            // Left and Right each return one shared instance, so repeated reads give the same
            // reference.
            get { return SideLeft; }
            }

        /// <summary>
        /// Gets the right.
        /// </summary>
        /// <value>The right.</value>
        public static StrictSide Right
            {
            get { return SideRight; }
            }

        /// <summary>
        /// Parse string side to StrictSide
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns></returns>
        public static StrictSide Parse(string side)
            {
            // Ordinal and case-insensitive: "LEFT", "Left" and "left" all match. Null, empty,
            // "both" and any other text fall through to the ArgumentException below.
            if (string.Compare(side, "left", StringComparison.OrdinalIgnoreCase) == 0)
                {
                return Left;
                }
            if (string.Compare(side, "right", StringComparison.OrdinalIgnoreCase) == 0)
                {
                return Right;
                }

            throw new ArgumentException(
                string.Format(CultureInfo.InvariantCulture, "Could not create side :{0}", side));
            }

        /// <summary>
        /// To the side.
        /// </summary>
        /// <returns></returns>
        public Side ToSide()
            {
            // Returns the shared Side instances, so the result compares equal to Side.Left or
            // Side.Right.
            switch (InternalSide)
                {
                case OfficeSide.Left:
                    {
                    return Side.Left;
                    }

                case OfficeSide.Right:
                    {
                    return Side.Right;
                    }

                default:
                    // Reached for any InternalSide value other than Left or Right.
                    throw new InvalidOperationException("Is Side extended? Side contains {Left, Right, Both}");
                }
            }

        /// <summary>
        /// To the value. Left = 0, Right = 1. Else exception
        /// </summary>
        /// <returns></returns>
        public int ToValue()
            {
            // Fixed mapping Left = 0, Right = 1. For either side, ToValue() of Flip() equals 1
            // minus ToValue(), e.g. Left gives 0 and its flip gives 1.
            switch (InternalSide)
                {
                case OfficeSide.Left:
                    {
                    return 0;
                    }

                case OfficeSide.Right:
                    {
                    return 1;
                    }

                default:
                    throw new InvalidOperationException("Is Side extended? Side contains {Left, Right, Both}");
                }
            }


        /// <summary>
        /// Gets the office side.
        /// </summary>
        /// <value>The office side.</value>
        public OfficeSide OfficeSide
            {
            get { return InternalSide; }
            }

        /// <summary>
        /// Flip left to right, right to left
        /// </summary>
        /// <returns></returns>
        public StrictSide Flip()
            {
            // Returns the shared instances, so Left.Flip().Flip() is the same reference as Left.
            switch (InternalSide)
                {
                case OfficeSide.Left:
                    {
                    return SideRight;
                    }

                case OfficeSide.Right:
                    {
                    return SideLeft;
                    }

                default:
                    throw new InvalidOperationException("Is Side extended? Side contains {Left, Right, Both}");
                }
            }

        /// <summary>
        /// Performs an implicit conversion from <see cref="StrictSide"/> to <see cref="Side"/>.
        /// </summary>
        /// <param name="side">The strict side.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator Side(StrictSide side)
            {
            if (side == null)
                {
                // return null, since implicit conversion and cannot throw exception
                // (ArgumentException(side) if we are casting an null-object)
                return null;
                }

            // Uses ToSide, so a non-null StrictSide always converts to one of the shared Side
            // instances.
            return side.ToSide();
            }


        /// <summary>
        /// Gets the sides.
        /// </summary>
        /// <value>The sides.</value>
        public static IEnumerable<StrictSide> Sides
            {
            get
                {
                // Left then Right; SidesReverse yields the same two instances in the opposite
                // order.
                yield return Left;
                yield return Right;
                }
            }

        /// <summary>
        /// Gets the sides opposite order.
        /// </summary>
        /// <value>The sides reverse.</value>
        public static IEnumerable<StrictSide> SidesReverse
            {
            get
                {
                yield return Right;
                yield return Left;
                }
            }

        /// <summary>
        /// Performs an explicit conversion from <see cref="InstrumentSide"/> to <see cref="StrictSide"/>.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static explicit operator StrictSide(InstrumentSide side)
            {
            // Only InstrumentSide.Left maps to Left. Every other value, including numeric values
            // not defined in the enum, maps to Right.
            if (side == InstrumentSide.Left)
                {
                return SideLeft;
                }

            return SideRight;
            }


        /// <summary>
        /// Performs an explicit conversion from <see cref="StrictSide"/> to <see cref="InstrumentSide"/>.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static explicit operator InstrumentSide(StrictSide side)
            {
            // Unlike the Side-to-StrictSide conversion, a null argument here throws
            // InvalidOperationException, not ArgumentNullException.
            if (side == null)
                {
                throw new InvalidOperationException(
                    "Conversion to Instrument Side not possible. Can only convert Left and Right Strict Side");
                }

            switch (side.InternalSide)
                {
                case OfficeSide.Left:
                    {
                    return InstrumentSide.Left;
                    }

                case OfficeSide.Right:
                    {
                    return InstrumentSide.Right;
                    }

                default:
                    throw new InvalidOperationException("Conversion to Instrument Side not possible. Can only convert Left and Right Strict Side");
                }
            }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// This method is reserved and should not be used.
        /// When implementing the <see cref="System.Xml.Serialization.IXmlSerializable"/> interface, you should return a <see cref="System.Xml.Schema.XmlSchema"/> object.
        /// </summary>
        /// <returns>An <see cref="System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is serialized and deserialized using the <see cref="M:System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)"/> and <see cref="M:System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)"/> methods.</returns>
        public XmlSchema GetSchema()
            {
            return null;
            }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">The <see cref="System.Xml.XmlReader"/> stream from which the object is deserialized.</param>
        public void ReadXml(XmlReader reader)
            {
            if (reader == null)
                {
                throw new ArgumentNullException("reader");
                }

            // The element text must exactly name an OfficeSide member, because Enum.Parse is
            // case-sensitive here. Any other text throws ArgumentException. Numeric strings are
            // also accepted.
            InternalSide = (OfficeSide)Enum.Parse(InternalSide.GetType(), reader.ReadElementContentAsString());
            }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The <see cref="System.Xml.XmlWriter"/> stream to which the object is serialized.</param>
        public void WriteXml(XmlWriter writer)
            {
            if (writer == null)
                {
                throw new ArgumentNullException("writer");
                }

            // Writes the enum member name, e.g. "Right", which ReadXml parses back into the same
            // value.
            writer.WriteString(InternalSide.ToString());
            }

        #endregion

        #region Equality comparer

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="leftSide">The left side.</param>
        /// <param name="rightSide">The right side.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator ==(StrictSide leftSide, StrictSide rightSide)
            {
            // Static object.Equals: two nulls are equal and one null is unequal. Otherwise the
            // Equals(object) override decides.
            return Equals(leftSide, rightSide);
            }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="leftSide">The left side.</param>
        /// <param name="rightSide">The right side.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator !=(StrictSide leftSide, StrictSide rightSide)
            {
            // Defined through == so the two operators always agree.
            return !(leftSide == rightSide);
            }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(StrictSide other)
            {
            // override same behavior as Enum: direct compare
            return base.Equals(other);
            }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
            {
            if (obj == null)
                {
                return false;
                }

            if (ReferenceEquals(this, obj))
                {
                return true;
                }

            // A Side argument arrives here as null, because as ignores the implicit
            // StrictSide-to-Side conversion.
            return Equals(obj as StrictSide);
            }

        /// <summary>
        /// serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
            {
            // Must stay consistent with base.Equals, which Equals(StrictSide) relies on; change
            // both together.
            return base.GetHashCode();
            }

        #endregion
        }
    }
