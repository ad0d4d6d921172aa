using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
    {
    /// <summary>
    /// Specifies the side of the (binocular) instrument.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    public sealed class Side : BaseSide, IXmlSerializable, IEquatable<Side>
        {
        /// <summary>
        /// left side.
        /// </summary>
        private static readonly Side SideLeft = new Side(OfficeSide.Left);

        /// <summary>
        /// right side.
        /// </summary>
        private static readonly Side SideRight = new Side(OfficeSide.Right);

        /// <summary>
        /// both sides.
        /// </summary>
        private static readonly Side SideBoth = new Side(OfficeSide.Both);

        /// <summary>
        /// Initializes a new instance of the <see cref="Side"/> class.
        /// (Needed by XMLSerializer!)
        /// </summary>
        public Side()
            {
            }

        /// <summary>
        /// Initializes a new instance of the <see cref="Side"/> class.
        /// </summary>
        /// <param name="side">The side.</param>
        private Side(OfficeSide side)
            : base(side)
            {
            }

        #region Create Sides

        /// <summary>
        /// Gets the left.
        /// </summary>
        /// <value>The left.</value>
        public static Side Left
            {
            // Each of these properties returns the same shared instance on every call, so repeated
            // reads give the same reference.
            get { return SideLeft; }
            }

        /// <summary>
        /// Gets the right.
        /// </summary>
        /// <value>The right.</value>
        public static Side Right
            {
            get { return SideRight; }
            }

        /// <summary>
        /// Gets the both.
        /// </summary>
        /// <value>The both.</value>
        public static Side Both
            {
            get { return SideBoth; }
            }

        /// <summary>
        /// Creates the side.
        /// </summary>
        /// <param name="isLeft">if set to <c>true</c> [is left].</param>
        /// <param name="isRight">if set to <c>true</c> [is right].</param>
        /// <returns></returns>
        public static Side CreateSide(bool isLeft, bool isRight)
            {
            // Both is tested first; otherwise a call with both flags true would return Left.
            if (isLeft && isRight)
                {
                return Both;
                }

            if (isLeft)
                {
                return Left;
                }

            if (isRight)
                {
                return Right;
                }

            // When neither flag is set the result is null rather than an exception, so callers
            // must check it.
            return null;
            }

        /// <summary>
        /// To the strict side.
        /// if instrument side is both, a invalid operation exception will be thrown.
        /// Only use this when you dont care about Both Sides!
        /// </summary>
        /// <returns>The corresponding StrictSide</returns>
        /// <exception cref="InvalidOperationException">Both StrictSides cannot be converted</exception>
        public StrictSide ToStrictSide()
            {
            // Only Left and Right have a StrictSide counterpart; a Both value throws instead of
            // picking one side.
            switch (InternalSide)
                {
                case OfficeSide.Left:
                    {
                    return StrictSide.Left;
                    }

                case OfficeSide.Right:
                    {
                    return StrictSide.Right;
                    }

                case OfficeSide.Both:
                    {
                    throw new InvalidOperationException("StrictSide cannot be equal to Both");
                    }

                default:
                    // Reached only when InternalSide holds a value other than Left, Right or Both.
                    throw new InvalidOperationException("Is Side extended? Side contains {Left, Right, Both}");
                }
            }

        /// <summary>
        /// Performs an explicit conversion from <see cref="Side"/> to <see cref="StrictSide"/>.
        /// if instrument side is both, a invalid operation exception will be thrown.
        /// Only use this when you dont care about Both Sides!
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static explicit operator StrictSide(Side side)
            {
            // This comparison goes through the overloaded == operator, which uses object.Equals
            // and so does not recurse. A null argument throws ArgumentNullException; a Both value
            // throws InvalidOperationException from ToStrictSide.
            if (side == null)
                {
                throw new ArgumentNullException("side");
                }

            return side.ToStrictSide();
            }

        /// <summary>
        /// Gets the strict sides for the current value of the side.
        /// </summary>
        /// <value>The strict sides.</value>
        public IEnumerable StrictSides
            {
            get
                {
                // Left is always yielded before Right. The iterator runs lazily, so Contains is
                // evaluated on each enumeration, not when the property is read.
                if (Contains(SideLeft))
                    {
                    yield return StrictSide.Left;
                    }

                if (Contains(SideRight))
                    {
                    yield return StrictSide.Right;
                    }
                }
            }

        /// <summary>
        /// Gets the sides.
        /// </summary>
        /// <value>The sides.</value>
        public static IEnumerable Sides
            {
            get
                {
                // Fixed order Left, Right, Both, always using the shared instances.
                yield return Left;
                yield return Right;
                yield return Both;
                }
            }

        #endregion // Create Sides

        #region IXmlSerializable Members

        /// <summary>
        /// This method is reserved and should not be used.
        /// When implementing the <see cref="System.Xml.Serialization.IXmlSerializable"/> interface, you should return a <see cref="System.Xml.Schema.XmlSchema"/> object.
        /// </summary>
        /// <returns>An <see cref="System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is serialized and deserialized using the <see cref="M:System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)"/> and <see cref="M:System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)"/> methods.</returns>
        public XmlSchema GetSchema()
            {
            // IXmlSerializable.GetSchema is expected to return null.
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

            // The element text must exactly name an OfficeSide member, as WriteXml writes it.
            // Enum.Parse is case-sensitive here and throws ArgumentException for any other text.
            // It also accepts a numeric string.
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

            // Writes the enum member name, e.g. "Both", which ReadXml parses back into the same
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
        public static bool operator ==(Side leftSide, Side rightSide)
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
        public static bool operator !=(Side leftSide, Side rightSide)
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
        public bool Equals(Side other)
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

            // The as operator ignores user-defined conversions, so a StrictSide argument arrives
            // here as null rather than being converted to Side.
            return Equals(obj as Side);
            }

        /// <summary>
        /// serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
            {
            // Must stay consistent with base.Equals, which Equals(Side) relies on; change both
            // together.
            return base.GetHashCode();
            }

        #endregion
        }
    }
