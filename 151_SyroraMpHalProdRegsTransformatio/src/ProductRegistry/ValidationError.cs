using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;
using System.Globalization;
using System.Text;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    /// <summary>
    /// A error found in when validating a <see cref="IProdRegs"/>. This contains necessary information in order to
    /// identify the invalid property and similar.
    /// </summary>
    public class ValidationError
    {
        /// <summary>
        /// Holds where a failed property lives and why it failed; it is only created inside this
        /// assembly.
        /// </summary>
        private readonly ScopeType scopeType;
        private readonly string unitName;
        private readonly string propertyName;
        private readonly string message;

        internal ValidationError(ScopeType scopeType, string unitName, string propertyName, string message)
        {
            this.scopeType = scopeType;
            this.unitName = unitName;
            this.propertyName = propertyName;
            this.message = message;
        }

        /// <summary>
        /// Gets the full error description of the this error, which contains the <see cref="ScopeType"/>,
        /// <see cref="unitName"/> and <see cref="propertyName"/> as well as the <see cref="message"/> which identifies
        /// the error.
        /// </summary>
        /// <value>A <see cref="string"/>.</value>
        internal string Description
        {
            get
            {
                var stringBuilder = new StringBuilder();
                WriteError(stringBuilder, this);
                return stringBuilder.ToString();
            }
        }

        private static void WriteError(StringBuilder writer, ValidationError validationError)
        {
            // Uses the installed UI culture rather than the invariant one, so the scope name may
            // be formatted for the machine. The header ends in CRLF, so the message follows on its
            // own line.
            writer.AppendFormat(
                CultureInfo.InstalledUICulture,
                "The validation of property identified by Scope: {0}, Unit: {1}, Property: {2}\r\n",
                validationError.scopeType,
                validationError.unitName,
                validationError.propertyName);
            writer.AppendFormat(
                CultureInfo.InstalledUICulture,
                "Failed with following message: {0}",
                validationError.message);
        }
    }
}
