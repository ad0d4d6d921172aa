/*
 * Describes one selectable UI resource, such as a style, locale, market, customer or brand, by id,
 * display name and file name.
 */
namespace Galmeria.Phoenix.CommonUI.Core
{
    public class UiResourceInfo
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public string FileName { get; set; }

        public bool IsDefault { get; set; }

        public string Description { get; set; }

        public UiResourceInfo()
        {
        }

        public UiResourceInfo(string id, string displayName, string fileName, bool isDefault = false)
        {
            this.Id = id;
            this.DisplayName = displayName;
            this.FileName = fileName;
            this.IsDefault = isDefault;
        }

        public UiResourceInfo(string id, string displayName, string fileName, string description,
            bool isDefault = false) : this(id, displayName, fileName, isDefault)
        {
            this.Description = description;
        }

        /// <summary>
        /// Equality uses Id alone, ordinal and case-sensitive, so entries with the same Id but
        /// different file names are equal; two null Ids also compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is UiResourceInfo other && this.Id == other.Id;
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, consistent with null Ids comparing equal.
            return this.Id?.GetHashCode() ?? 0;
        }
    }
}
