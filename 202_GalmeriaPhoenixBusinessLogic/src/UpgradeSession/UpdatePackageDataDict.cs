/*
 * Stores update packages in a serializable list while offering dictionary-style access keyed by
 * each package's internal instrument model number, which the Key extension reads through Package
 * and its identification data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.UpgradeSession
{
    public static class UpdatePackageDataExtensions
    {
        /// <summary>
        /// The key is the InternalInstrumentModel number
        /// </summary>
        /// <param name="packageData"></param>
        public static int Key(this UpdatePackageData packageData)
        {
            return packageData.Package.UpdatePackageIdentificationData.InternalInstrumentModel;
        }
    }

    /// <summary>
    /// Wraps a dictionary added to the sideable to work with the DataContract serializer
    /// </summary>
    [DataContract]
    public class UpdatePackageDataDict
    {
        [DataMember(Order = 10)]
        public List<UpdatePackageData> Entries { get; set; } = new List<UpdatePackageData>();
        
        public Dictionary<int, UpdatePackageData> ToDictionary()
        {
            // Throws ArgumentException if two entries share a key.
            return this.Entries.ToDictionary(x => x.Key(), x => x);
        }

        #region DictionaryMethods
        
        public UpdatePackageData this[int iim]
        {
            get
            {
                // Single throws when no entry or more than one entry has this key.
                return this.Entries.Single(x => x.Key() == iim);
            }
            set
            {
                // Replaces an entry with the same key in place, keeping its list position, and
                // appends otherwise; like the getter, it throws if the list already holds
                // duplicates.
                var update = this.Entries.SingleOrDefault(x => x.Key() == value.Key());
                if (update != null)
                {
                    var idx = this.Entries.IndexOf(update);
                    this.Entries[idx] = value;
                }
                else
                {
                    this.Entries.Add(value);
                }
            }
        }
        
        #endregion
    }
}
