using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Print template serializable.
    /// </summary>
    public class PrintTemplateDto
    {
        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);

        /// <summary>
        /// Gets or sets the serialized template image.
        /// </summary>
        public byte[] ImageSerialized { get; set; }

        /// <summary>
        /// Gets or sets the template name.
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// Gets or sets the template department name.
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// Gets or sets the HCP name.
        /// </summary>
        public string HcpName { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the template has table of contents.
        /// </summary>
        public bool HasTableOfContents { get; set; }

        /// <summary>
        /// Gets or sets the logo alignment.
        /// </summary>
        public int LogoAlignment { get; set; }

        /// <summary>
        /// Check if compare dto content is the same.
        /// </summary>
        /// <param name="otherDto">The dto to compare with.</param>
        /// <returns>True if all of the dto content is the same, otherwise false.</returns>
        public bool AreValuesTheSame(PrintTemplateDto otherDto)
        {
            // Id is left out, so two templates with different ids but equal content count as the
            // same; strings use the current culture, so the result can vary with the UI culture.
            return string.Compare(this.TemplateName, otherDto.TemplateName, StringComparison.CurrentCulture) == 0
                && string.Compare(this.DepartmentName, otherDto.DepartmentName, StringComparison.CurrentCulture) == 0
                && string.Compare(this.HcpName, otherDto.HcpName, StringComparison.CurrentCulture) == 0
                && string.Compare(this.Address, otherDto.Address, StringComparison.CurrentCulture) == 0
                && this.HasTableOfContents == otherDto.HasTableOfContents
                && this.LogoAlignment == otherDto.LogoAlignment
                && this.Compare(this.ImageSerialized, otherDto.ImageSerialized);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Name fields are logged only as empty or not and the image only as present or not, so
            // the log shows no personal text or image bytes; TemplateName is not logged.
            return string.Join(" | ",
                FormattableString.Invariant($"{nameof(Id)} = {Id}"),
                FormattableString.Invariant($"{nameof(DepartmentName)} = {IsValueEmptyLogInfo(DepartmentName)}"),
                FormattableString.Invariant($"{nameof(HcpName)} = {IsValueEmptyLogInfo(HcpName)}"),
                FormattableString.Invariant($"{nameof(Address)} = {IsValueEmptyLogInfo(Address)}"),
                FormattableString.Invariant($"{nameof(HasTableOfContents)} = {HasTableOfContents}"),
                FormattableString.Invariant($"LogoChosen = {this.ImageSerialized != null}"),
                FormattableString.Invariant($"{nameof(LogoAlignment)} = {LogoAlignment}"));
        }

        private static string IsValueEmptyLogInfo(string value)
        {
            return string.IsNullOrEmpty(value) ? "<EMPTY>" : "<NOT EMPTY>";
        }

        /// <summary>
        /// Two null images count as equal, one null as different; the lengths must match before
        /// memcmp reads b1.Length bytes from both arrays.
        /// </summary>
        private bool Compare(byte[] b1, byte[] b2)
        {
            if (b1 == null && b2 == null)
            {
                return true;
            }

            if (b1 == null || b2 == null)
            {
                return false;
            }

            return b1.Length == b2.Length && memcmp(b1, b2, b1.Length) == 0;
        }

        /// <summary>
        /// Binds the C runtime memcmp, which returns 0 when the bytes are equal; this ties the
        /// class to Windows.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int memcmp(byte[] b1, byte[] b2, long count);
    }
}
