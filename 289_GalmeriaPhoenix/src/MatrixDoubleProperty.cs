/*
 * A named jagged double matrix in the PropertyBase family. Copy duplicates both the outer array
 * and every row, so edits to the copy never reach the original. ToString prints one row per line,
 * with nulls shown explicitly.
 */
namespace Galmeria.Phoenix
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using Galmeria.Phoenix.DataDictionary;

   /// <summary>
    /// Contains property objects.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.NonPersonalData)]
    public class MatrixDoubleProperty : PropertyBase
    {
        public MatrixDoubleProperty()
        {
        }

        /// <summary>
        /// The array reference is stored as given, so the caller still shares it until Copy is
        /// used.
        /// </summary>
        public MatrixDoubleProperty(string name, double[][] value)
            : base(name)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets <see cref="Value"/>.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public double[][] Value { get; set; }

        /// <inheritdoc />
        public override PropertyBase Copy()
        {
            // The copy is two levels deep. A new outer array is made and each row is copied with
            // ToArray. A null Value stays null and null rows stay null, so [[1,2],null] copies to
            // a new [[1,2],null].
            return new MatrixDoubleProperty(this.Name,
                this.Value?.Select(a => a?.ToArray()).ToArray());
        }

        /// <inheritdoc />
        public override string ToString()
        {
            if (this.Value == null)
            {
                // A null matrix prints on a single line, as Name=null.
                return FormattableString.Invariant($"{this.Name}=null");
            }

            // Each row goes on its own line, indented by two spaces and followed by a comma, and
            // the last row keeps its trailing comma.
            var s = this.Name + "=[" + Environment.NewLine;
            foreach (var v in this.Value)
            {
                if (v == null)
                {
                    s += "  null," + Environment.NewLine;
                }
                else
                {
                    // "R" with the invariant culture gives round-trip text, so the row {1.5, 2}
                    // prints as "  [1.5; 2],".
                    s += "  [" + string.Join("; ", v.Select(v => v.ToString("R", CultureInfo.InvariantCulture))) + "]," + Environment.NewLine;
                }
            }

            // With an empty outer array the output is just the name, "=[", a newline and "]".
            s += "]";

            return s;
        }
    }
}
