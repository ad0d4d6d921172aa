/*
 * Defines ModuleId values and the INoahAction record carrying one stored action with its module,
 * user, description, hidden and removed markers, dates, data format and type codes, public and
 * private payloads, and ids of actions it depends on.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Each value packs a group number in the upper 16 bits and a sub-number in the lower 16; for
    /// example (3 &lt;&lt; 16) + 17 is 3 * 65536 + 17 = 196625.
    /// </summary>
    public enum ModuleId
    {
        None = 0,

        Himsa2 = (1 << 16) + 2,
        Himsa7 = (1 << 16) + 7,

        LegacyGenieNet = (3 << 16) + 1,
        GenesisGenie = (3 << 16) + 9,
        PhoenixGenie = (3 << 16) + 17,

        SapphireOasis = (12 << 16) + 1,
        PhoenixOasis = (12 << 16) + 17,

        LegacyEXPRESSfit4 = (49 << 16) + 49,
        LegacyEXPRESSfit6 = (49 << 16) + 107,

        EXPRESSfit = (49 << 16) + 108,
        PhoenixEXPRESSfit = (49 << 16) + 117,

        LegacyGenieMedical = (163 << 16) + 1,
        PhoenixGenieMedical = (163 << 16) + 2,

        PhoenixLanmeRix = (212 << 16) + 17,
    }

    public interface INoahAction
    {
        int Id { get; set; }

        ModuleId ModuleId { get; set; }

        string UserId { get; set; }

        string Description { get; set; }

        /// <summary>
        /// Hidden and Removed are typed as strings, not bools.
        /// </summary>
        string Hidden { get; set; }

        string Removed { get; set; }

        DateTime DateCreated { get; set; }

        /// <summary>
        /// ActionGroup is typed DateTime.
        /// </summary>
        DateTime ActionGroup { get; set; }

        DateTime LastModifiedDate { get; set; }

        string DataFormatCodePrivate { get; set; }

        string DataFormatCodeStandard { get; set; }

        short DataTypeCode { get; set; }

        string DevTypeCode { get; set; }

        string PublicData { get; set; }

        string PrivateData { get; set; }

        /// <summary>
        /// No setter, so the list itself can't be replaced through this interface.
        /// </summary>
        IList<int> Dependencies { get; }
    }
}
