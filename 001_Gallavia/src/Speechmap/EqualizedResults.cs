/*
 * Read-only record of three equalization flags, one each for left, right and binaural. The values
 * are fixed by the internal constructor, so only code in this assembly can create one. The false
 * field initializers are always overwritten there.
 */
using Gallavia.Audiometry;

namespace Gallavia.Speechmap
{
    class EqualizedResults : IEqualizedResults
    {
        public bool left 
        {
            get
            {
                return _left_equalized;
            }   
        }
        public bool right
        {
            get
            {
                return _right_equalized;
            }
        }
        public bool binaural 
        {
            get
            {
                return _binaural_equalized;
            }
        }


        #region private fields
        bool _left_equalized = false;
        bool _right_equalized = false;
        bool _binaural_equalized = false;
        #endregion

        #region constructors
        internal EqualizedResults(
        bool left,
        bool right,
        bool binaural)
        {
            _left_equalized = left;
            _right_equalized = right;
            _binaural_equalized = binaural;
        }
        #endregion

    }
}
