/*
 * Real-ear-to-coupler difference data for one ear: a type, an earpiece and a list of points. Both
 * generate and recddata turn the points into a curve, using AudiogramWide when the type key is
 * "wrecd" and Audiogram for any other key. generate then writes the earpiece key, the type key and
 * the curve as three side-prefixed flags.
 */
using System;
using System.Collections.Generic;
using Gallavia.Audiometry;

namespace Gallavia.Speechmap
{
    public class RECD
    {
        private IRECDType _type;
        private IRECDEarpiece _earpiece;
        private List<IPoint> _recdcurve;
        public RECD(IRECDType type, IRECDEarpiece earpiece, List<IPoint> recdcurve)
        {
            _type = type;
            _earpiece = earpiece;
            _recdcurve = recdcurve;
        }

        public IRECDType recdtype
        {
            get
            {
                return _type;
            }
        }

        public IRECDEarpiece recdearpiece
        {
            get
            {
                return _earpiece;
            }
        }

        /// <summary>
        /// A new curve is built from the point list on every read, so later changes to that list
        /// show up in the next result.
        /// </summary>
        public ICurve recddata
        {
            get
            {
                return recdCurve();
            }

        }

        internal string generate(ISide side, IAudiogramAdapter audiogramAdapter)
        {
            string txt = "";

            ICurve curve = null;
            // A null type throws here, and a null earpiece throws a few lines on, so both must be
            // set before rendering.
            if (_type.key == "wrecd")
                curve = new AudiogramWide(_recdcurve);
            else
                curve = new Audiogram(_recdcurve);

            // For side key "right" and type "wrecd" the output reads " -rightrecdearpiece <key>
            // -rightrecdtype wrecd -rightrecddata { … }".
            txt += String.Format(" -{0}recdearpiece {1}", side.key, _earpiece.key);
            txt += String.Format(" -{0}recdtype {1}", side.key, _type.key);
            txt += String.Format(" -{0}recddata {1}", side.key, delimit(audiogramAdapter.generate(curve)));

            return txt;
        }

        private ICurve recdCurve()
        {
            ICurve rc = null;
            if (_type.key == "wrecd")
                rc = new AudiogramWide(_recdcurve);
            else
                rc = new Audiogram(_recdcurve);

            return rc;
        }

        private string delimit(string audiogramString)
        {
            return String.Format("{{ {0} }}", audiogramString);
        }
    }
}
