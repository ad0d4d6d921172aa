/*
 * Stores the curves measured for one ear and renders them as flagged, brace-wrapped values.
 * generate prefixes most flags with the side key, so a side keyed "left" yields " -lefthl { … }".
 * That is followed by any bc, ucl, RECD and nhlehl parts. Each curve is first turned into text by
 * the audiogram adapter and then wrapped by delimit.
 */
using Gallavia.Audiometry;
using System;

namespace Gallavia.Speechmap
{
    /// <summary>
    /// Audiometry data for a side (Either Left or Right). 
    /// </summary>
    public class Audiometry
    {
        ICurve _hl = null;
        ICurve _bc = null;
        ICurve _ucl = null;
        RECD _recd = null;
        ICurve _nhlehl = null;
        ICurve _splthreshold = null;
        ICurve _splucl = null;

        public Audiometry(ICurve hlCurve, ICurve bcCurve = null, ICurve uclCurve = null,RECD recd = null, ICurve nhlehl = null, ICurve splthreshold = null, ICurve splucl = null)
        {
            _hl = hlCurve;
            _bc = bcCurve;
            _ucl = uclCurve;
            _recd = recd;
            _nhlehl = nhlehl;
            _splthreshold = splthreshold;
            _splucl = splucl;
        }

        public string generate(ISide side, IAudiogramAdapter audiogramAdapter)
        {
            string txt = "";

            // The hearing-level curve is written unconditionally; the other parts are added only
            // when non-null, in the fixed order bc, ucl, RECD, nhlehl.
            txt += String.Format(" -{0}hl {1}", side.key, delimit(audiogramAdapter.generate(_hl)));
            txt += _bc == null ? "" : String.Format(" -{0}bc {1}", side.key, delimit(audiogramAdapter.generate(_bc)));
            txt += _ucl == null ? "" : String.Format(" -{0}ucl {1}", side.key, delimit(audiogramAdapter.generate(_ucl)));
            // RECD builds its own side-prefixed flags with leading spaces, so nothing is wrapped
            // or prefixed here.
            txt += _recd == null ? "" : _recd.generate(side, audiogramAdapter);
            // nhlehl carries no side prefix and is formatted with a new Audiogram.Adapter, not
            // with the adapter passed in.
            txt += _nhlehl == null ? "" : String.Format(" -nhlehl {0}", delimit(new Audiogram.Adapter().generate(_nhlehl)));

            return txt;
        }

        public ICurve hl
        {
            get
            {
                return _hl;
            }
        }

        public ICurve bc
        {
            get
            {
                return _bc;
            }
        }

        public ICurve ucl
        {
            get
            {
                return _ucl;
            }
        }

        public RECD recd
        {
            get
            {
                return _recd;
            }
        }

        public ICurve nhlehl
        {
            get
            {
                return _nhlehl;
            }
        }

        public ICurve splthreshold
        {
            get
            {
                return _splthreshold;
            }

        }

        public ICurve splucl
        {
            get
            {
                return _splucl;
            }

        }




        /// <summary>
        /// The doubled braces are escapes for literal braces, so "a b" becomes "{ a b }".
        /// </summary>
        private string delimit(string audiogramString)
        {
            return String.Format("{{ {0} }}", audiogramString);
        }
    }
}
