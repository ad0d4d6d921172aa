/*
 * Base for one named resource set in an assembly that hands out live localized strings and byte
 * arrays. Each handed-out value is remembered, so setting CurrentCultureInfo notifies every one of
 * them and their delegates read the resource again under the new culture. The ResourceManager is
 * created lazily on first lookup.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Syrora.SoundStudio.Localization
{
    public abstract class ResourcesBase
    {
        private readonly Assembly resourceAssembly;

        private readonly string resourcesName;

        /// <summary>
        /// Every value returned by GetLocalizedString or GetLocalizedBytes is kept here and never
        /// removed; asking for the same key twice adds two entries.
        /// </summary>
        private readonly List<RelayLocalized<string>> stringValues = new List<RelayLocalized<string>>();
        private readonly List<RelayLocalized<byte[]>> bytesValues = new List<RelayLocalized<byte[]>>();

        /// <summary>
        /// Null until set; ResourceManager then falls back to the thread's current UI culture.
        /// </summary>
        private CultureInfo currentCultureInfo;

        private ResourceManager resources;

        protected ResourcesBase(string resourcesName, Assembly resourceAssembly)
        {
            this.resourcesName = resourcesName;
            this.resourceAssembly = resourceAssembly;
        }

        public CultureInfo CurrentCultureInfo
        {
            get { return this.currentCultureInfo; }
            set
            {
                // Stored before notifying, since each value's delegate reads this property when it
                // re-fetches.
                this.currentCultureInfo = value;
                foreach (var item in this.stringValues)
                {
                    item.OnCultureChanged();
                }
                foreach (var item in this.bytesValues)
                {
                    item.OnCultureChanged();
                }
            }
        }

        private ResourceManager Resources
        {
            get
            {
                if (this.resources == null)
                {
                    this.resources = new ResourceManager(this.resourcesName, this.resourceAssembly);
                }
                return this.resources;
            }
        }

        public ILocalized<string> GetLocalizedString(string key)
        {
            var value = this.GetResourceStringValue(key);
            // The first value is fetched now; the lambda captures the key so a later culture
            // change can fetch it again.
            var localization = new RelayLocalized<string>(() => this.GetResourceStringValue(key), value);
            this.stringValues.Add(localization);
            return localization;
        }

        public ILocalized<byte[]> GetLocalizedBytes(string key)
        {
            var value = this.GetResourceBytesValue(key);
            var localization = new RelayLocalized<byte[]>(() => this.GetResourceBytesValue(key), value);
            this.bytesValues.Add(localization);
            return localization;
        }

        private string GetResourceStringValue(string key)
        {
            return this.Resources.GetString(key, this.CurrentCultureInfo);
        }

        private byte[] GetResourceBytesValue(string key)
        {
            // GetObject gives null for a missing key, which passes the cast; an entry of another
            // type throws InvalidCastException.
            return (byte[])this.Resources.GetObject(key, this.CurrentCultureInfo);
        }
    }
}
