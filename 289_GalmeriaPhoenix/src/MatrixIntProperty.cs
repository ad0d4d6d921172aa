/*
 * A named jagged int matrix in the PropertyBase family. Copy duplicates both the outer array and
 * every row, so edits to the copy never reach the original. ToString prints one row per line, with
 * nulls shown explicitly.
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
    public class MatrixIntProperty : PropertyBase
    {
        public MatrixIntProperty()
        {
        }

        /// <summary>
        /// The array reference is stored as given, so the caller still shares it until Copy is
        /// used.
        /// </summary>
        public MatrixIntProperty(string name, int[][] value)
            : base(name)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets <see cref="Value"/>.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public int[][] Value { get; set; }

        /// <inheritdoc />
        public override PropertyBase Copy()
        {
            // The copy is two levels deep. A new outer array is made and each row is copied with
            // ToArray. A null Value stays null and null rows stay null.
            return new MatrixIntProperty(this.Name,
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
                    // The "D" format with the invariant culture prints plain integers, so the row
                    // {3, -4} becomes "  [3; -4],".
                    s += "  [" + string.Join("; ", v.Select(v => v.ToString("D", CultureInfo.InvariantCulture))) + "]," + Environment.NewLine;
                }
            }

            // With an empty outer array the output is just the name, "=[", a newline and "]".
            s += "]";

            return s;
        }
    }
}
