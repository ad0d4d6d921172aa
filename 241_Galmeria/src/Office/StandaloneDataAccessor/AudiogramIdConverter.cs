/*
 * Gives each distinct left/right pair of audiogram ids a small integer id, which is the pair's
 * position in an internal list. It can also turn such an id plus a side back into that side's
 * value. An instance only resolves ids it handed out itself.
 */
using System;
using System.Collections.Generic;
// using Phoenix.BusinessLogicContracts;
// using Phoenix.DataAccess;
// using Phoenix.SharedBinaries;
using Galmeria.Office.DataProvider;
using Galmeria.Office.Standalone;
using System.Linq;
// using Phoenix.BusinessLogic;

namespace Galmeria.Office.StandaloneDataAccessor
{
    class AudiogramIdConverter
    {
        readonly IList<Sideable<int>> idList = new List<Sideable<int>>();

        /// <summary>
        /// A pair equal to a stored one gets its earlier index back; otherwise it is appended. So
        /// the first pair gets 0 and the next new pair gets 1.
        /// </summary>
        public int GetOasAudiogramId(Sideable<int> standaloneDaoAudiogramIds)
        {
            if (idList.Contains(standaloneDaoAudiogramIds))
            {
                return idList.IndexOf(standaloneDaoAudiogramIds);
            }
            
            idList.Add(standaloneDaoAudiogramIds);
            return idList.Count - 1;
        }

        public int GetStandaloneDaoAudiogramId(int oasAudiogramId, StrictSide side)
        {
            // Negative ids are passed back unchanged, with no lookup.
            if (oasAudiogramId < 0)
            {
                return oasAudiogramId;
            }

            if (oasAudiogramId < idList.Count)
            {
                return idList[oasAudiogramId][side];
            }

            throw new ArgumentOutOfRangeException("oasAudiogramId", "Unexpected audiogram id.");
        }
    }
}
