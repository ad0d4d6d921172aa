using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Sideable changed event arguments
    /// </summary>
    /// <typeparam name="T">type of the item</typeparam>
    [DebuggerStepThrough]
    public class SideableChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// side member.
        /// </summary>
        private readonly StrictSide side;

        /// <summary>
        /// item member
        /// </summary>
        private readonly T item;

        /// <summary>
        /// Initializes a new instance of the <see cref="SideableChangedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="side">typed side</param>
        /// <param name="item">typed item</param>
        public SideableChangedEventArgs(StrictSide side, T item)
        {
            this.item = item;
            this.side = side;
        }

        /// <summary>
        /// Gets the side
        /// </summary>
        public StrictSide Side { get => this.side; }

        /// <summary>
        /// Gets the item
        /// </summary>
        public T Item { get => this.item; }
    }

    /// <summary>
    /// A convenient set of objects that has one for the left side and one for the right side
    /// </summary>
    /// <typeparam name="T">The type to use for both side objects</typeparam>
    [Serializable]
    [DebuggerStepThrough]
    public class Sideable<T> : ISideable<T>, ISideableReadOnly<T>, IEnumerable<T>, IEnumerable, IXmlSerializable
    {
        /// <summary>
        /// Reference changed event
        /// </summary>
        public event EventHandler<SideableChangedEventArgs<T>> ReferenceChanged;

        /// <summary>
        /// The reference for the left ear.
        /// </summary>
        private T left;

        /// <summary>
        /// The reference for the right ear.
        /// </summary>
        private T right;

        /// <summary>
        /// On reference changed handle
        /// </summary>
        /// <param name="side">typed side</param>
        protected void OnReferenceChanged(StrictSide side)
        {
            // Handlers get the value now stored on the changed side, which may be default(T).
            if (this.ReferenceChanged != null)
            {
                if (side == StrictSide.Right)
                {
                    this.ReferenceChanged(this, new SideableChangedEventArgs<T>(side, this.Right));
                }
                else
                {
                    this.ReferenceChanged(this, new SideableChangedEventArgs<T>(side, this.Left));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Sideable{T}"/> class.
        /// </summary>
        public Sideable()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Sideable{T}"/> class.
        /// </summary>
        /// <param name="left">The object for the left side</param>
        /// <param name="right">The object for the right side</param>
        public Sideable(T left, T right)
        {
            this.left = left;
            this.right = right;
        }

        /// <summary>
        /// Clears this object
        /// </summary>
        public void Clear()
        {
            // Clearing writes the fields directly, so no ReferenceChanged event is raised.
            this.left = default(T);
            this.right = default(T);
        }

        /// <summary>
        /// Clears the specified side
        /// </summary>
        /// <param name="side">side to clear</param>
        public void Clear(StrictSide side)
        {
            // Unlike Clear(), this goes through the indexer and raises ReferenceChanged if the
            // side was not already default.
            this[side] = default(T);
        }

        /// <summary>
        /// Gets or sets the object for the left side
        /// </summary>
        public T Left
        {
            get
            {
                return this.left;
            }

            set
            {
                // Reference comparison means an equal but distinct value still raises the event;
                // for value types boxing makes every assignment count as a change.
                if (!object.ReferenceEquals(this.left, value))
                {
                    this.left = value;
                    this.OnReferenceChanged(StrictSide.Left);
                }
            }
        }

        /// <summary>
        /// Gets or sets the object for the Right side
        /// </summary>
        public T Right
        {
            get
            {
                return this.right;
            }

            set
            {
                if (!object.ReferenceEquals(this.right, value))
                {
                    this.right = value;
                    this.OnReferenceChanged(StrictSide.Right);
                }
            }
        }

        /// <summary>
        /// Gets or sets the object for a side
        /// </summary>
        /// <param name="side">side to get an object for</param>
        /// <returns>object for that side</returns>
        public T this[StrictSide side]
        {
            get
            {
                switch (side)
                {
                    case var _ when side == StrictSide.Left: return this.Left;
                    // Any side other than Left, including an out-of-range enum value, maps to
                    // Right.
                    default: return this.Right;
                }
            }

            set
            {
                // Same reference-based change rule as the Left and Right setters.
                if (!object.ReferenceEquals(this[side], value))
                {
                    if (side == StrictSide.Left)
                    {
                        this.left = value;
                    }
                    else
                    {
                        this.right = value;
                    }

                    this.OnReferenceChanged(side);
                }
            }
        }

        /// <summary>
        /// Flips the left and right objects
        /// </summary>
        public void Flip()
        {
            // Swapping the fields raises no ReferenceChanged event for either side.
            T temporary = this.left;
            this.left = this.right;
            this.right = temporary;
        }

        /// <summary>
        /// Does the Sideable<T> contain the specified value object
        /// </summary>
        /// <param name="value">the value object</param>
        /// <returns>true if object is contained, otherwise false</returns>
        public bool Contains(T value)
        {
            using (IEnumerator<T> enumerator = this.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (object.Equals(enumerator.Current, value))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Does the Sideable<T> have the specified side
        /// </summary>
        /// <param name="side">the strict side</param>
        /// <returns>true if side is present, otherwise false</returns>
        public bool HasSide(StrictSide side)
        {
            // For non-nullable value types this is always true.
            return this[side] != null;
        }

        /// <summary>
        /// Gets the value object from the specified side
        /// </summary>
        /// <param name="side">the strict side</param>
        /// <returns>the object</returns>
        public T GetSide(StrictSide side)
        {
            return this[side];
        }

        /// <summary>
        /// Gets the left value object else the right value object
        /// </summary>
        public T GetAny
        {
            get
            {
                // Left is preferred; default is returned only when both sides are null.
                return this.Left != null ? this.Left : this.Right;
            }
        }

        /// <summary>
        /// Does the Sideable<T> have a left value object
        /// </summary>
        public bool HasLeft
        {
            get
            {
                return this.Left != null;
            }
        }

        /// <summary>
        /// Does the Sideable<T> have a right value object
        /// </summary>
        public bool HasRight
        {
            get
            {
                return this.Right != null;
            }
        }

        /// <summary>
        /// Does the Sideable<T> have both value objects
        /// </summary>
        public bool HasBoth
        {
            get
            {
                return this.HasRight && this.HasLeft;
            }
        }

        /// <summary>
        /// Does the Sideable<T> have any value objects
        /// </summary>
        public bool HasAny
        {
            get
            {
                return this.HasRight || this.HasLeft;
            }
        }

        /// <summary>
        /// Does the Sideable<T> have no value objects
        /// </summary>
        public bool HasNone
        {
            get
            {
                return !this.HasRight && !this.HasLeft;
            }
        }

        /// <summary>
        /// Does the Sideable<T> have only one value object
        /// </summary>
        public bool HasOne
        {
            get
            {
                return this.HasAny && !this.HasBoth;
            }
        }

        /// <summary>
        /// Gets the number of strict sides
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                if (this.HasLeft)
                {
                    count++;
                }

                if (this.HasRight)
                {
                    count++;
                }

                return count;
            }
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current System.Object</param>
        /// <returns>true if the specified System.Object is equal to the current System.Object; otherwise, false</returns>
        public override bool Equals(object obj)
        {
            // This is a reference comparison, since Sideable does not overload the == operator.
            if (this == obj)
            {
                return true;
            }

            Sideable<T> side = obj as Sideable<T>;
            if (side == null)
            {
                return false;
            }

            // Ensure they have the same side(s)
            if (this.HasLeft ^ side.HasLeft)
            {
                return false;
            }

            if (this.HasRight ^ side.HasRight)
            {
                return false;
            }

            // Ensure they have the same objects
            if (this.HasLeft && side.HasLeft)
            {
                // Both sides are non-null here, so T.Equals is called safely on this instance's
                // values.
                if (!this.Left.Equals(side.Left))
                {
                    return false;
                }
            }

            if (this.HasRight && side.HasRight)
            {
                if (!this.Right.Equals(side.Right))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Serves as a hash function for a particular type
        /// </summary>
        /// <returns>The hash code for this object</returns>
        public override int GetHashCode()
        {
            // Equal objects get equal hashes, but AND-combining tends toward few bits, so many
            // unequal pairs share a hash.
            return (this.left != null ? this.left.GetHashCode() : 0) & (this.right != null ? this.right.GetHashCode() : 0);
        }

        /// <summary>
        /// Clones a Sideable
        /// </summary>
        /// <returns>clone of a Sideable</returns>
        public Sideable<T> Clone()
        {
            Sideable<T> clone = new Sideable<T>();

            // Only sides that have a value are copied, so a null side stays null in the clone.
            foreach (StrictSide c in this.StrictSides)
            {
                if (this[c] is ICloneable)
                {
                    clone[c] = (T)((ICloneable)this[c]).Clone();
                }
                else
                {
                    // A single non-cloneable value aborts the whole clone.
                    throw new ArgumentException("Object is not Cloneable");
                }
            }

            return clone;
        }

        /// <summary>
        /// Trims the ellipsis off if needed
        /// </summary>
        /// <param name="value">the raw text</param>
        /// <param name="maxCharCount">maximum characters allowed</param>
        /// <returns>the value, with an ellipsis if trimmed</returns>
        private static string TrimEllipsis(string value, int maxCharCount)
        {
            // The result is at most maxCharCount characters including the ellipsis; with 50, a
            // 60-character text keeps 47 characters plus "...".
            if (value.Length > maxCharCount - "...".Length)
            {
                return value.Remove(maxCharCount - "...".Length) + "...";
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object
        /// </summary>
        /// <returns>A string that represents the current object</returns>
        public override string ToString()
        {
            string leftValue = this.HasLeft ? TrimEllipsis(this.Left.ToString(), 50) : "null";
            string rightValue = this.HasRight ? TrimEllipsis(this.Right.ToString(), 50) : "null";
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}  |  {2}: {3}", StrictSide.Left.ToString(), leftValue, StrictSide.Right.ToString(), rightValue);
        }

        /// <summary>
        /// Gets an enumerator of strict sides
        /// </summary>
        /// <remarks>
        /// First the Left sides enumerated then the Right sides
        /// </remarks>
        public IEnumerable<StrictSide> StrictSides
        {
            get
            {
                if (this.HasLeft)
                {
                    yield return StrictSide.Left;
                }

                if (this.HasRight)
                {
                    yield return StrictSide.Right;
                }
            }
        }

        /// <summary>
        /// Gets an enumerator of strict sides
        /// </summary>
        /// <remarks>
        /// First the Right sides enumerated then the Left sides
        /// </remarks>
        public IEnumerable<StrictSide> StrictSidesReverse
        {
            get
            {
                if (this.HasRight)
                {
                    yield return StrictSide.Right;
                }

                if (this.HasLeft)
                {
                    yield return StrictSide.Left;
                }
            }
        }

        /// <summary>
        /// Gets an enumerator of typed objects
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // The list snapshot skips null sides and fixes the order Left then Right, so changes
            // during enumeration are not seen.
            return this.ToList().GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator of objects
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.ToList().GetEnumerator();
        }

        /// <summary>
        /// List of objects.
        /// </summary>
        /// <returns>List of type T.</returns>
        private IList<T> ToList()
        {
            List<T> list = new List<T>();
            if (this.HasLeft)
            {
                list.Add(this.Left);
            }

            if (this.HasRight)
            {
                list.Add(this.Right);
            }

            return list;
        }

        /// <summary>
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null from this method, and instead, if specifying a custom schema is required, apply the XmlSchemaProviderAttribute to the class
        /// </summary>
        /// <returns>An XmlSchema that describes the XML representation of the object that is produced by the System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter) method and consumed by the System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader) method.</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">The System.Xml.XmlReader stream from which the object is deserialized</param>
        public void ReadXml(XmlReader reader)
        {
            // An empty element such as <Sideable/> leaves both sides unchanged; only the final
            // Read below runs.
            if (!reader.IsEmptyElement)
            {
                reader.Read();

                // Children may come in any order; a repeated Left or Right overwrites the earlier
                // value.
                while (reader.IsStartElement())
                {
                    string element = reader.LocalName;

                    if (element == "Left" || element == "Right")
                    {
                        // Steps past the <Left> or <Right> start tag so the serializer sees the
                        // element for T itself.
                        reader.Read();
                        XmlSerializer ser = new XmlSerializer(typeof(T));

                        T o = (T)ser.Deserialize(reader);
                        if (element == "Left")
                        {
                            this.left = o;
                        }
                        else
                        {
                            this.right = o;
                        }

                        // Consumes the </Left> or </Right> end tag after the inner element.
                        reader.Read();
                    }
                    else
                    {
                        throw new InvalidOperationException("Illegal child node - expected <Left> or <Right>");
                    }
                }
            }

            // Consumes the end tag of this element (or the empty element) so the caller's reader
            // continues after it.
            reader.Read();
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The System.Xml.XmlWriter stream to which the object is serialized.</param>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // An empty prefix and namespace keep the default xsi and xsd declarations out of each
            // child.
            ns.Add(string.Empty, string.Empty);

            // Right is written before Left; ReadXml accepts either order, so this order only
            // affects the output text.
            if (this.HasRight)
            {
                writer.WriteStartElement("Right");
                XmlSerializer serRight = new XmlSerializer(typeof(T));
                serRight.Serialize(writer, this.Right, ns);
                writer.WriteEndElement();
            }

            if (this.HasLeft)
            {
                writer.WriteStartElement("Left");
                XmlSerializer serLeft = new XmlSerializer(typeof(T));
                serLeft.Serialize(writer, this.Left, ns);
                writer.WriteEndElement();
            }
        }
    }
}
